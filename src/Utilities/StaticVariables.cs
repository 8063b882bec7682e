/*
 * Static fields that any part of the app can read or replace: server endpoints, start-up and timer
 * state, the last known position, and cached rates, forex items and branch selections.
 */
using System.Collections.Generic;
using QuanoVio.Modals;
using Xamarin.Essentials;

namespace QuanoVio.Utilities
{
    /// <summary>
    /// App-wide settings and state. The server addresses point at the server on this machine.
    /// </summary>
    public static class StaticVariables
    {
        public static string ServerAddress = "127.0.0.1";
        public static int port = 5080;
        /// <summary>
        /// These links write out the address and port as literals, so changing ServerAddress or
        /// port alone does not move them.
        /// </summary>
        public static string APILinkXPRT = "http://127.0.0.1:5080";
        public static string ServerAddressR = "127.0.0.1";
        public static string APILink = "http://127.0.0.1:80";
        public static string DirectionsAPILink = "http://127.0.0.1:5080/maps/api/directions";
        public static bool ApplicationStarted;
        public static int TimmerValue;
        /// <summary>
        /// This starts as a new Location rather than null. The host's gps command replaces it
        /// together with the location fix.
        /// </summary>
        public static Location CurrentPosition = new Location();
        public static List<Rate> LstRates = new List<Rate>();
        public static List<ForexItem> LstSelectedForexITems = new List<ForexItem>();
        public static BranchLocatorVM SelectedBranchItem;
        public static BranchLocatorVM PrevSelectedBranchItem = new BranchLocatorVM();
    }
}
