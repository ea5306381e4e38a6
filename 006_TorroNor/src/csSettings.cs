/*
 * Resolves install and resource folders, picks solution images by installed release, expands
 * %NAME% tokens in paths, reads localized strings and forwards customer feedback. Path lookups
 * chain: getMainAppPath falls back to getAppPath, which falls back to a Program Files folder.
 * setTranslationFiles must run before getResourceTranslation, because it stores the chosen XML
 * document in Application.Properties under HPSF_Loc. Several helpers catch every exception and
 * return a default instead of throwing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using HP.SupportFramework.Common.AppProperties;
using TorroNor.Properties;
using System.Windows.Controls.Primitives;
using HP.SupportFramework.Utilities;
using HP.SupportFramework.HPSFReporting;
using System.Windows.Data;
using System.Collections;
using System.Security.Permissions;
using System.Windows.Controls;
using HP.SupportFramework.Utilities.CustomerExperience;
using HelpPane;

namespace TorroNor
{
    internal class csSettings
    {
        
        #region Member Variables
        /// <summary>
        /// Static, so one flag is shared by all instances; it starts true and this class touches it
        /// only through FileFound.
        /// </summary>
        private static bool filefound = true;
        #endregion

        #region Getters/Setters
        internal static bool FileFound
        {
            get { return csSettings.filefound; }
            set { csSettings.filefound = value; }
        }
        #endregion

        #region Constructor

        #endregion


        #region Helper Functions
        /// <summary>
        /// Returns Solution Center path
        /// </summary>
        /// <returns></returns>
        internal string getMainAppPath()
        {
            // Any exception from the property, not only the uninitialised case, leads to the
            // registry lookup.
            try
            {
                return HP.SupportFramework.Common.AppProperties.SupportAssistantCommon.MainAppPath;
            }
            catch
            {
                // Means 'SupportAssistantCommon' is not inited (with 'Init()'), use 'AppProperties' instead.
                return this.getAppPath();
            }
        }

        internal string getAppPath()
        {
            try
            {
                // OpenSubKey returns null for a missing key, so GetValue throws and the catch
                // supplies the default folder; if the key exists but HPSFPath does not, null is
                // returned instead.
                using (RegistryKey hpsfKey = Registry.LocalMachine.OpenSubKey(@"Software\" +
                    SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\HPSF\Diags"))
                    return (string)(hpsfKey.GetValue("HPSFPath"));
            }
            catch
            {
                // Example: on a 64-bit system with ProgramFiles(x86) set to C:\Program Files
                // (x86), the result is C:\Program Files (x86)\MellaDor\HP Support
                // Framework\Resources.
                string programfilesx86 = System.Environment.GetEnvironmentVariable("programfiles");
                // Are we on a 64-bit system (and not running in-process in a WOW context in a 64-bit CLR)
                if (SharedCommon.Is64BitSystem)
                {
                    programfilesx86 = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                }
                string appsPath = programfilesx86 + @"\MellaDor\HP Support Framework\Resources";
                return appsPath;
            }
        }

        /// <summary>
        /// Uses the same registry value and the same Program Files fallback as getAppPath.
        /// </summary>
        internal string getDiagsAppPath()
        {
            try
            {
                using (RegistryKey hpsfKey = Registry.LocalMachine.OpenSubKey(@"Software\" +
                    SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport\HPSF\Diags"))
                    return (string)(hpsfKey.GetValue("HPSFPath"));
            }
            catch
            {
                string programfilesx86 = System.Environment.GetEnvironmentVariable("programfiles");
                // Are we on a 64-bit system (and not running in-process in a WOW context in a 64-bit CLR)
                if (SharedCommon.Is64BitSystem)
                {
                    programfilesx86 = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                }
                string appsPath = programfilesx86 + @"\MellaDor\HP Support Framework\Resources";
                return appsPath;
            }

        }

        /// <summary>
        /// Replaces every %NAME% token whose NAME matches an environment variable, ignoring case;
        /// tokens with no matching variable stay as written.
        /// </summary>
        internal string getVariableFromPath(string path)
        {
            try
            {
                System.Collections.IDictionary environmentVariables = System.Environment.GetEnvironmentVariables();

                foreach (string key in environmentVariables.Keys)
                {
                    while (path.ToLower().Contains("%" + key.ToLower() + "%"))
                    {
                        int startIndex = path.ToLower().IndexOf("%" + key.ToLower() + "%");
                        // The + 2 skips both percent signs. Example: with windir = C:\Windows,
                        // "%WINDIR%\Temp" becomes "C:\Windows\Temp".
                        path = path.Substring(0, startIndex) + environmentVariables[key] + path.Substring(startIndex + (key.Length + 2));
                    }
                }
            }
            catch
            {
                // On failure, such as a null path, the path is returned as far as it had been
                // expanded.
                return path;
            }
            return path;
        }

        public string getHPSFRelease()
        {
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\" +
                SharedCommon.Set64BitPath() + @"MellaDor\HPActiveSupport"))
            {
                // Returns an empty string when the key or the Version value is missing.
                object v = rk == null ? string.Empty : rk.GetValue("Version", string.Empty);
                return (string)v;
            }
        }
        public string getImagePath(string sImage)
        {
            // The prefix is removed after lowercasing, so it matches in any case, and the returned
            // id is lowercase.
            sImage = sImage.ToLower().Replace("mshelp://oem/?id=", "");
            string ver = getHPSFRelease();
            // Versions are compared by number; an empty version is no version, so that path is
            // skipped.
            Version version;
            if (Version.TryParse(ver, out version) && version >= new Version(7, 0))
            {
                string v7imgpath = getImagePath7(sImage);
                // getImagePath7 returns its input unchanged when no _HPSA7 file exists, so
                // inequality means a file was found.
                if (!sImage.Equals(v7imgpath))
                {
                    return v7imgpath;
                }
            }
            if (File.Exists(getMainAppPath() + @"Solutions\" + sImage + ".png"))
            {
                return getMainAppPath() + @"Solutions\" + sImage + ".png";
            }
            else if (File.Exists(getMainAppPath() + @"Solutions\" + sImage + ".gif"))
            {
                return getMainAppPath() + @"Solutions\" + sImage + ".gif";
            }
            else if (File.Exists(getMainAppPath() + @"Solutions\" + sImage + ".jpg"))
            {
                return getMainAppPath() + @"Solutions\" + sImage + ".jpg";
            }
            // When no file matches, the stripped, lowercased id is returned rather than a path.
            return sImage;
        }
        /// <summary>
        /// Looks for release-7 variants named id + "_HPSA7" in the same png, gif, jpg order.
        /// </summary>
        public string getImagePath7(string sImage)
        {
            sImage = sImage.ToLower().Replace("mshelp://oem/?id=", "");
            if (File.Exists(getMainAppPath() + @"Solutions\" + sImage + "_HPSA7.png"))
            {
                return getMainAppPath() + @"Solutions\" + sImage + "_HPSA7.png";
            }
            else if (File.Exists(getMainAppPath() + @"Solutions\" + sImage + "_HPSA7.gif"))
            {
                return getMainAppPath() + @"Solutions\" + sImage + "_HPSA7.gif";
            }
            else if (File.Exists(getMainAppPath() + @"Solutions\" + sImage + "_HPSA7.jpg"))
            {
                return getMainAppPath() + @"Solutions\" + sImage + "_HPSA7.jpg";
            }
            return sImage;
        }
        internal static bool isCFAvailable()
        {
            try
            {
                string subPath = @"\MellaDor\HP Customer Feedback\HPCF.exe";
                string x86path = System.Environment.GetEnvironmentVariable("ProgramFiles");
                string path64 = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                // The ProgramFiles(x86) location is checked first; if that variable is unset, null
                // concatenates as empty and the check targets a path rooted at the current drive.
                if (File.Exists(path64 + subPath))
                {
                    return true;
                }
                else if (File.Exists(x86path + subPath))
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Narrows the App_Trans provider to the current UI language and caches its document under
        /// HPSF_Loc; FindResource throws if App_Trans is not defined.
        /// </summary>
        internal void setTranslationFiles()
        {
            XmlDataProvider hpsfTransFile = Application.Current.FindResource("App_Trans") as XmlDataProvider;
            hpsfTransFile.XPath = @"HPSF_LOCALIZE/" + SupportAssistantCommon.UILanguage;
            Application.Current.Properties["HPSF_Loc"] = hpsfTransFile.Document;
        }

        internal string getResourceTranslation(string strKey)
        {
            try
            {
                XmlDocument localeDoc = (XmlDocument)Application.Current.Properties["HPSF_Loc"];
                // The query is relative to the root element. Example: language "en" and key
                // "Title" select en/Title.
                return localeDoc.DocumentElement.SelectSingleNode(SupportAssistantCommon.UILanguage + @"/" + strKey).InnerText;
            }
            catch
            {
                // A missing document, language node or key all yield an empty string.
                return "";
            }
        }





        /// <summary>
        /// Sends the feedback type as its integer value and the launch point as its enum name; any
        /// failure is swallowed.
        /// </summary>
        internal void loadHPCustomerFeedback(CustomerFeedback.CustomerFeedbackType type, CustomerFeedback.CustomerFeedbackLaunchPoint launch, string context)
        {
            try
            {
                Reporting report = new Reporting();
                report.sendCustomerFeedback((int)type, launch.ToString(), context);
                return;
            }
            catch
            {
                return;
            }
        }

        #endregion
    }
}
