/*
 * Implements ITwitterWrapper for iPhone with no effect: isLoggedIn always returns false, and
 * posting, login, init and performRequest do nothing.
 */
using System.Collections.Generic;

public class iPhoneTwitterWrapper : ITwitterWrapper
{

    public iPhoneTwitterWrapper()
    {
    }

    public bool isLoggedIn()
    {
        return false;
    }

    public void postUpdate(string update)
    {
    }

    public void showLoginDialog()
    {
    }

    public void init(string consumerKey, string consumerSecret)
    {
    }

    public void performRequest(string methodType, string path, Dictionary<string, string> parameters)
    {
    }

}
