// Stand-in for the host framework's application properties
// (HP.SupportFramework.Common.AppProperties.SupportAssistantCommon).
using System;
using Microsoft.Win32;

namespace HP.SupportFramework.Common.AppProperties
{
    public static class SupportAssistantCommon
    {
        /// <summary>
        /// The day Windows was installed, as yyyyMMdd, read where Windows keeps it (InstallDate, in
        /// seconds since 1970); "00000000" when it is not there.
        /// </summary>
        public static string GetMSBornOnDate()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion"))
            {
                object seconds = key == null ? null : key.GetValue("InstallDate");
                if (seconds == null)
                    return "00000000";
                return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Convert.ToInt64(seconds)).ToLocalTime().ToString("yyyyMMdd");
            }
        }
    }
}
