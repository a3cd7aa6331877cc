/*
 * Declares Twitter client calls for credential setup, login state and dialog, posting, and raw
 * parameterized requests.
 */
using System.Collections.Generic;

public interface		ITwitterWrapper
{
	bool				isLoggedIn();
	void				postUpdate(string update);
	void				showLoginDialog();
	void				init(string consumerKey, string consumerSecret);
	void				performRequest(string methodType, string path, Dictionary<string, string> parameters);
}
