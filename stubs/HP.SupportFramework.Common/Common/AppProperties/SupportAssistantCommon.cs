// Stand-in for the host framework's application properties
// (HP.SupportFramework.Common.AppProperties.SupportAssistantCommon).
using System;
using Microsoft.Win32;

namespace HP.SupportFramework.Common.AppProperties
{
    public static class SupportAssistantCommon
    {
        /// <summary>
        /// The host's UI language: HKLM ...\MellaDor\HPActiveSupport\HPHC value Lang when set, else the thread's.
        /// </summary>
        public static string UILanguage
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\HPHC"))
                {
                    string lang = key == null ? null : key.GetValue("Lang") as string;
                    return String.IsNullOrEmpty(lang) ? UILanguageFromThread : lang;
                }
            }
        }

        /// <summary>
        /// The framework's install folder with a trailing separator (HKLM ...\MellaDor\HPActiveSupport
        /// value Path); throws where the framework is not installed.
        /// </summary>
        public static string MainAppPath
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport"))
                {
                    string path = key == null ? null : key.GetValue("Path") as string;
                    if (String.IsNullOrEmpty(path))
                        throw new InvalidOperationException("The framework's install folder is not set.");
                    return path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? path : path + System.IO.Path.DirectorySeparatorChar;
                }
            }
        }

        /// <summary>
        /// The UI culture of the calling thread, as en-US.
        /// </summary>
        public static string UILanguageFromThread
        {
            get { return System.Threading.Thread.CurrentThread.CurrentUICulture.Name; }
        }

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
