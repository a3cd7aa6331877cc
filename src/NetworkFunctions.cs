/*
 * Finds the local IPv4 address and searches the local network for a server. It pings candidate
 * addresses, then tries a TCP connection to port 5335 on each address whose ping has finished.
 * StartSearchForServerIP must run first to fill the ping table. GetServerIP is then polled
 * repeatedly: it moves finished pings into pending connections and returns the first address that
 * connected. The string "?" marks an unknown address throughout, and length checks against it
 * decide whether a result exists.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

public static class NetworkFunctions
{
    #region Functions

    /// <summary>
    /// Walks every address in the host's own DNS entry and keeps the last IPv4 one, so with several
    /// adapters the result depends on list order; returns "?" when there is none.
    /// </summary>
    public static string GetLocalIP()
    {
        string strLocalIP = "?";
        IPHostEntry host;
        host = Dns.GetHostEntry(Dns.GetHostName());
        foreach (IPAddress ip in host.AddressList)
        {
            if (ip.AddressFamily == AddressFamily.InterNetwork)
            {
                strLocalIP = ip.ToString();
            }
        }
        return strLocalIP;
    }

    #endregion

    public class LocalAreaNetworkScanner
    {
        #region Private variables

        /// <summary>
        /// Stays "?" until a connection succeeds; GetServerIP treats any value of length one or
        /// less as not yet found.
        /// </summary>
        private string strServerIP = "?";

        /// <summary>
        /// Pending pings keyed by target address; an entry is removed once its ping reports done.
        /// </summary>
        private readonly Dictionary<string, UnityEngine.Ping> allPings = new Dictionary<string, UnityEngine.Ping>();

        /// <summary>
        /// TCP attempts keyed by address, kept until a server is found and then all closed
        /// together.
        /// </summary>
        private readonly Dictionary<string, TcpClient> allConnections = new Dictionary<string, TcpClient>();

        #endregion

        #region Methods

        public LocalAreaNetworkScanner()
        {
        }

        public void StartSearchForServerIP()
        {
            string strIP = NetworkFunctions.GetLocalIP();
            String[] strIPparts = strIP.Split('.');
            // A "?" result splits into a single part, so the search stops here without pinging
            // anything.
            if (strIPparts.Length < 4)
                return;

            String strIPbase = strIPparts[0] + "." + strIPparts[1] + ".";

            for (Int32 i = 1; i <= 1; i++)
            {
                for (Int32 j = 100; j <= 100; j++)
                {
                    String strNewIP = strIPbase + i.ToString() + "." + j.ToString();
                    UnityEngine.Debug.Log("Ping: " + strNewIP);
                    UnityEngine.Ping aPing = new UnityEngine.Ping(strNewIP);
                    // Dictionary.Add throws if this address is already pending.
                    allPings.Add(strNewIP, aPing);
                }
            }
        }

        public string GetServerIP()
        {
            var toRemove = new List<string>();
            foreach (var kvpPing in allPings)
            {
                // Only finished pings move on; unfinished ones stay in the table for a later call.
                if (kvpPing.Value.isDone)
                {
                    String strThisIP = kvpPing.Key;
                    toRemove.Add(strThisIP);
                    
                    UnityEngine.Debug.Log("Ping done at " + kvpPing.Value.time + "ms. Test connection to IP: " + strThisIP);
                    
                    TcpClient client = new TcpClient();
                    // The connect runs asynchronously; the callback only completes it and swallows
                    // socket and disposal errors, so success is seen only through Connected on a
                    // later poll.
                    client.BeginConnect(strThisIP,
                        5335,
                        (asyncResult) =>
                        {
                            try
                            {
                                client.EndConnect(asyncResult);
                                UnityEngine.Debug.Log("One was successful!");
                            }
                            catch (SocketException)
                            {
                            }
                            catch (ObjectDisposedException)
                            {
                            }
                        },
                        client);

                    // Add throws if this address already has a connection entry.
                    allConnections.Add(strThisIP, client);
                }
            }

            // Removal is deferred because a dictionary can't be changed while it is being
            // enumerated.
            foreach(var remove in toRemove)
            {
                allPings.Remove(remove);
            }

            if (strServerIP.Length <= 1)
            {
                foreach (var newConnection in allConnections)
                {
                    if (newConnection.Value.Connected)
                    {
                        strServerIP = newConnection.Key;
                        break;
                    }
                }
            }

            // Once an address is found, every attempt, including the one that connected, is
            // closed, so only the address is returned and no socket stays open.
            if (strServerIP.Length > 1)
            {
                foreach (var newConnection in allConnections)
                {
                    newConnection.Value.Close();
                }
                allConnections.Clear();
            }
            return strServerIP;
        }
        #endregion
    }
}
