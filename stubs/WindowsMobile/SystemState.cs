// Stand-in for the Windows Mobile device API (Microsoft.WindowsMobile.Status), which a desktop
// does not have. Only what the program calls.
using System;

namespace Microsoft.WindowsMobile.Status
{
    public static class SystemState
    {
        /// <summary>
        /// A desktop has no radio: connected, unless the environment variable WIFI_STATE is
        /// "disconnected".
        /// </summary>
        public static bool WiFiStateConnected
        {
            get { return Environment.GetEnvironmentVariable("WIFI_STATE") != "disconnected"; }
        }
    }
}
