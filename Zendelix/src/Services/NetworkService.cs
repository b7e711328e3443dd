/*
 * Reports connectivity on Android: one check asks the system connectivity service for an active
 * network, the other tries to resolve a host name.
 */
using System;
using Android.App;
using Android.Net;
using Java.Net;

namespace Zendelix.Services
{
    public class NetworkService : INetworkService
    {
        public bool IsNetworkConnected
        {
            get
            {
                return ((ConnectivityManager)Application.Context.GetSystemService(Android.Content.Context.ConnectivityService)).ActiveNetworkInfo != null;
            }
        }

        public bool IsInternetAvailable
        {
            get
            {
                // Any exception thrown during name resolution makes the result false.
                try
                {
                    InetAddress ipAddr = InetAddress.GetByName("google.com");
                    return !ipAddr.Equals("");
                }
                catch (Exception e)
                {
                    return false;
                }

            }
        }
    }
}
