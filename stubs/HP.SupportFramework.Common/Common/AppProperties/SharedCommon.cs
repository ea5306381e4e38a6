// Stand-in for the host framework's shared machine properties
// (HP.SupportFramework.Common.AppProperties.SharedCommon).
using System;
using System.Net.NetworkInformation;

namespace HP.SupportFramework.Common.AppProperties
{
    public static class SharedCommon
    {
        /// <summary>
        /// Whether any network connection is up.
        /// </summary>
        public static bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// "Wow6432Node\" in a 64-bit process, where the framework's 32-bit keys are seen under it; else "".
        /// </summary>
        public static string Set64BitPath()
        {
            return Environment.Is64BitProcess ? @"Wow6432Node\" : "";
        }

        /// <summary>
        /// Whether Windows itself is 64-bit, whatever this process is.
        /// </summary>
        public static bool Is64BitSystem
        {
            get { return Environment.Is64BitOperatingSystem; }
        }
    }
}
