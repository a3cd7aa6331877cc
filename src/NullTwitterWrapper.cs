/*
 * Implements ITwitterWrapper with no effect: isLoggedIn always reports false, and every other
 * call, including init and performRequest, returns without doing anything.
 */
using System.Collections.Generic;

public class NullTwitterWrapper : ITwitterWrapper
{

    public NullTwitterWrapper()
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
