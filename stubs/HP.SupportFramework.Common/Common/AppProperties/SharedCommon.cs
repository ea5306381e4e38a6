// Stand-in for the host framework's shared machine properties
// (HP.SupportFramework.Common.AppProperties.SharedCommon).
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
    }
}
