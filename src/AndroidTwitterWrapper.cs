/*
 * Implements ITwitterWrapper on Android by passing each call straight to the Prime31
 * TwitterAndroid plugin. The login dialog is always opened with false, and init adds the fixed
 * name "twitterplugin" after the two keys.
 */
using System.Collections.Generic;
using Prime31;

public class AndroidTwitterWrapper : ITwitterWrapper
{

    public AndroidTwitterWrapper()
    {
    }

    public bool isLoggedIn()
    {
        return TwitterAndroid.isLoggedIn();
    }

    public void postUpdate(string update)
    {
        TwitterAndroid.postStatusUpdate(update);
    }

    public void showLoginDialog()
    {
        TwitterAndroid.showLoginDialog(false);
    }

    public void init(string consumerKey, string consumerSecret)
    {
        TwitterAndroid.init(consumerKey, consumerSecret, "twitterplugin");
    }

    public void performRequest(string methodType, string path, Dictionary<string, string> parameters)
    {
         TwitterAndroid.performRequest(methodType, path, parameters);
    }

}
