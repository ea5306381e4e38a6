using System;
using System.IO;
using Microsoft.Win32;

namespace BRIVAZA
{
    /// <summary>
    /// Debug log of one program. It is on only where the registry key named in Initialize says so
    /// (HKLM, value "Debug" of "1" or "true"), and then appends each message to PRODUCT.log in the
    /// folder named.
    /// </summary>
    static class DebugLog
    {
        public enum IndentType
        {
            None
        }

        public static bool isDebug = false;
        private static string logFile;

        /// <summary>
        /// Reads the debug switch from regKey; debugDefault is used when the key holds no switch.
        /// </summary>
        public static void Initialize(string regKey, string folder, string productName, bool debugDefault)
        {
            isDebug = debugDefault;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(regKey);
                if (key != null && key.GetValue("Debug") != null)
                {
                    string value = key.GetValue("Debug").ToString().ToLower();
                    isDebug = (value == "1" || value == "true");
                }
                if (isDebug)
                {
                    Directory.CreateDirectory(folder);
                    logFile = Path.Combine(folder, productName + ".log");
                }
            }
            catch
            {
                isDebug = false;
            }
        }

        public static void debugMessage(string text, IndentType indent)
        {
            try
            {
                File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
            }
            catch { }
        }
    }
}
