/*
 * Wraps Unity's internet reachability check in a three-second cache and offers a guard that shows
 * a toast with the 'ErrorNoInternet' text when no connection is available.
 */
using System;
using UnityEngine;

public static class Network
{
    static NetworkReachability gReachability;
    static float gLastCheckedReachability = -100;

    public static bool IsReachable()
    {
        return (Network.GetReachability() != NetworkReachability.NotReachable);
    }

    static NetworkReachability GetReachability()
    {
        // The -100 start forces a query on the first call; after that,
        // Application.internetReachability is read again only after more than 3 seconds of real
        // time.
        if ((Time.realtimeSinceStartup - gLastCheckedReachability) > 3f) {
            gReachability = Application.internetReachability;
            gLastCheckedReachability = Time.realtimeSinceStartup;
        }

        return gReachability;
    }

    public static Boolean EnsureIsReachable(Game game)
    {
        if (!Network.IsReachable())
        {
            Game.Wrappers.OnShowToast(game.SharedState.Texts.GetText("ErrorNoInternet"));
            return false;
        }
        return true;
    }
}
