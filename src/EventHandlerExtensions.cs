/*
 * Extension methods that invoke an EventHandler, EventHandler<T> or Action delegate with zero to
 * two arguments only when it has subscribers.
 */
using System;

public static class EventHandlerExtensions
{
    #region methods

    public static void SafeRaise(this EventHandler handler, object sender)
    {
        SafeRaise(handler, sender, EventArgs.Empty);
    }

    public static void SafeRaise(this EventHandler handler, object sender, EventArgs e)
    {
        // The handler arrives as a parameter, so unsubscribing elsewhere between this check and
        // the call cannot turn it null. With no subscribers the call is skipped instead of
        // throwing.
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public static void SafeRaise<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, TEventArgs e) where TEventArgs : EventArgs
    {
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    #endregion

    #region methods

    public static void SafeRaise(this Action handler)
    {
        if (handler != null)
        {
            handler();
        }
    }

    public static void SafeRaise<T>(this Action<T> handler, T arg)
    {
        if (handler != null)
        {
            handler(arg);
        }
    }

    public static void SafeRaise<T1, T2>(this Action<T1, T2> handler, T1 arg1, T2 arg2)
    {
        if (handler != null)
        {
            handler(arg1, arg2);
        }
    }

    #endregion
}
