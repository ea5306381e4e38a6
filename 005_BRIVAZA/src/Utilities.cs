/*
 * Gathers the machine's identity and warranty data and keeps it in static fields that all the
 * methods share. getSysInformation fills serialNumber and pNumber from WMI, and later calls read
 * those fields: the ES queries, the manufacture-date derivation and the per-serial entitlement
 * file names. So getSysInformation must run first. Warranty values go through a dynamically loaded
 * service interface when it can be created, and otherwise under a Warranty registry key whose path
 * depends on process bitness and serialRegKey. Dates move between yyyymmdd strings, hyphenated
 * reply dates and DateTime values built on the en-US calendar, and most failures return sentinels
 * such as "00000000", null, "0" or 10000 instead of throwing.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using System.Management;
using System.Xml;
using HP.SupportFramework.Shared;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using System.Security.Cryptography;

namespace BRIVAZA
{
    /// <summary>
    /// Every member is static, so the class acts as one process-wide store, and no method resets
    /// these fields between uses.
    /// </summary>
    class Utilities
    {

        /// <summary>
        /// When true, writeKeyASL passes serialNumber as an extra argument, and the entitlement XML
        /// file is named after serialNumber instead of Entitlement.xml.
        /// </summary>
        public static bool isExternalSN = false;
        /// <summary>
        /// Appended directly after "\HPSF\Warranty" with no separator, so it must start with a
        /// backslash to name a subkey. An empty value addresses the Warranty key itself.
        /// </summary>
        public static string serialRegKey = "";
        /// <summary>
        /// The value "hpwc" selects the HPWC identity in getUser and its matching credential in
        /// getWord; any other value uses HPSF.
        /// </summary>
        public static string user = "hpsf";
        /// <summary>
        /// Assembly and type names handed to DynamicInvoke; whether this type can be created is
        /// what isASLInstalled reports.
        /// </summary>
        public static string HPSupportFrameworkServiceManagerDll = "HP.SupportFramework.ServiceManager";
        public static string ServiceInterfaceClass = "HP.SupportFramework.ServiceManager.Interfaces.ServiceInterface";
        public static bool CASLDoesNotExist = false;

        /// <summary>
        /// An empty string marks the location as not yet resolved, so the lookup below runs again
        /// while it stays empty.
        /// </summary>
        private static string _currentLocation = string.Empty;
        private static string CurrentLocation
        {
            // "US" is assigned before any attempt, so it survives if both the invoked call and the
            // registry read fail.
            get
            {
                if (_currentLocation == string.Empty)
                {
                    _currentLocation = "US";
                    try
                    {
                        // A null result makes ToString throw a NullReferenceException, which lands
                        // in the catch and triggers the registry fallback.
                        _currentLocation = DynamicInvoke.Invoke("HP.SupportFramework.Utilities", "HP.SupportFramework.Utilities.HPSARuntime.Configuration+Helper", "GetCurrentLocation", null, null, true).ToString();
                    }
                    catch (Exception e)
                    {
                        if (DebugLog.isDebug)
                            DebugLog.debugMessage("Exception calling GetCurrentLocation: " + e.Message + " Attempting to read it from HPSF/Country", DebugLog.IndentType.None);
                        try
                        {
                            RegistryKey hpsfKey = Registry.LocalMachine.OpenSubKey(getHPActiveSupportRegPath() + "\\HPSF");
                            // A missing key leaves "US". An empty Country value sets the field
                            // back to "", so the next read repeats the whole lookup.
                            if (hpsfKey != null)
                                _currentLocation = (string)hpsfKey.GetValue("Country", string.Empty);
                        }
                        catch (Exception e1)
                        {
                        }
                    }
                }
                // Logged on every read, including reads served from the cached value.
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("CurrentLocation: " + _currentLocation, DebugLog.IndentType.None);
                return _currentLocation;
            }
        }

        public static string serialNumber;    //this is our SN
        public static string pNumber;        // this is our product number
        /// <summary>
        /// Filled and truncated by getSysInformation; no other method here reads it.
        /// </summary>
        private static string systemFamily;
        /// <summary>
        /// Set to 1 by getSNManufactureDate when the serial cannot be turned into a date.
        /// </summary>
        public static int exitCode = 0;
        /// <summary>
        /// Its Calendar is the Gregorian calendar, which SystemTimeToDateTime, convertToDate and
        /// convertDateFromHPES pass to the DateTime constructor.
        /// </summary>
        public static DateTimeFormatInfo normDate = new System.Globalization.CultureInfo("en-US").DateTimeFormat;

        /// <summary>
        /// Day offset added to the serial-derived manufacture date; it is 0 until something assigns
        /// SNDays.
        /// </summary>
        private static int snDays;

        public static int SNDays
        {
            get { return snDays; }
            set { snDays = value; }
        }


        //Method queries the WMI to find the SN and product number of the machine we are running on
        public static void getSysInformation()
        {
            if (DebugLog.isDebug)
                DebugLog.debugMessage("++++++++++++Getting system information+++++++++++", DebugLog.IndentType.None);

            // Any exception stops the process: a null collection from wmiCall fails in foreach,
            // and a missing property fails on ToString.
            try
            {
                ManagementObjectCollection moc = wmiCall("wmi", "Select * from MS_SystemInformation");
                // If several instances come back, each overwrites the fields, so the last one
                // wins.
                foreach (ManagementObject Instance in moc)
                {
                    pNumber = Instance["SystemSKU"].ToString();
                    if (DebugLog.isDebug)
                        DebugLog.debugMessage("product: " + pNumber, DebugLog.IndentType.None);
                    // Only the first 11 characters are kept; a shorter SystemFamily is kept whole.
                    systemFamily = Instance["SystemFamily"].ToString();
                    if (systemFamily.Length > 11)
                        systemFamily = systemFamily.Substring(0, 11);
                    if (DebugLog.isDebug)
                        DebugLog.debugMessage("SystemFamily: " + systemFamily, DebugLog.IndentType.None);
                }
                // The product data comes from the root\wmi namespace, while the BIOS serial comes
                // from root\cimv2.
                moc = wmiCall("cimv2", "Select * from Win32_BIOS");
                foreach (ManagementObject Instance in moc)
                {
                    serialNumber = Instance["SerialNumber"].ToString();
                    if (DebugLog.isDebug)
                        DebugLog.debugMessage("serial: " + serialNumber, DebugLog.IndentType.None);
                }
            }
            catch
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("Serial number or Product number do not exist in Bios...exiting", DebugLog.IndentType.None);
                // Ends the process with exit code 0 even though the lookup failed, so callers
                // never see this failure.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Builds a scope such as \\localhost\root\wmi for nSpace "wmi" and runs the WQL query in
        /// it; any exception while building or running the query returns null.
        /// </summary>
        private static ManagementObjectCollection wmiCall(string nSpace, string query)
        {
            try
            {
                ManagementScope scope = new ManagementScope(@"\\localhost\root\" + nSpace);
                ObjectQuery oq = new ObjectQuery(query);
                ManagementObjectSearcher mos = new ManagementObjectSearcher(scope, oq);
                ManagementObjectCollection moc = mos.Get();
                return moc;
            }
            catch
            {
                return null;
            }
        }


        public static void setCASLdate(DateTime setDate)
        {
            if (DebugLog.isDebug)
                DebugLog.debugMessage("++++++++++setCASLdate()++++++++++", DebugLog.IndentType.None);

            if (DebugLog.isDebug)
                DebugLog.debugMessage("Setting CASL Date: " + setDate.ToString(), DebugLog.IndentType.None);

            try
            {
                // The returned code is only logged; nothing here acts on it.
                object retcode = DynamicInvoke.Invoke("hpCasl", "hpCasl.Command", "Set", new object[] { "Diags.Warranty", setDate }, null, true);
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("Set CASL return code = " + retcode.ToString(), DebugLog.IndentType.None);
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage(e.Message, DebugLog.IndentType.None);
            }
        }


        /// <summary>
        /// Reads back the "Diags.Warranty" value that setCASLdate stores, and returns a default
        /// HPSFDate whenever no usable date arrives.
        /// </summary>
        public static HPSFDate getCASLdate()
        {
            if (DebugLog.isDebug)
                DebugLog.debugMessage("++++++++++getCASLdate()++++++++++", DebugLog.IndentType.None);
            // Passed as the second argument so the call has a slot to fill; the value actually
            // returned is read from DynamicInvoke.LastParameterSet at the same index 1.
            object outVal = null;

            try
            {
                object retcode = DynamicInvoke.Invoke("hpCasl", "hpCasl.Command", "Get", new object[] { "Diags.Warranty", outVal }, null, true);
                if (retcode != null)
                {
                    outVal = DynamicInvoke.LastParameterSet[1];

                    // Only "e_OK" together with a non-null value yields a date. A value that is
                    // not a DateTime throws on the cast and ends in the catch.
                    if (retcode.ToString() == "e_OK" && outVal != null)
                    {
                        if (DebugLog.isDebug)
                            DebugLog.debugMessage("Get CASL returned data = " + outVal.ToString(), DebugLog.IndentType.None);
                        return new HPSFDate((DateTime)outVal);
                    }
                    else
                        if (DebugLog.isDebug)
                            DebugLog.debugMessage("Get CASL returned code = " + retcode, DebugLog.IndentType.None);
                }

            }
            catch (Exception e)
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("Exception in getCASLdate():" + e.Message, DebugLog.IndentType.None);
                return new HPSFDate();
            }

            // Reached when the call returns null or a code other than "e_OK".
            return new HPSFDate();
        }

        public static string getMainAppPath()
        {
            try
            {
                // A missing key makes rkey null and GetValue throw, which falls to the catch.
                RegistryKey rkey = Registry.LocalMachine.OpenSubKey(Utilities.getHPActiveSupportRegPath());
                object path = rkey.GetValue("Path");

                // Falls back to the executable's folder with a trailing backslash; for example,
                // C:\Apps\tool.exe gives "C:\Apps\". A registry value is returned as stored.
                if (path == null)
                    return Application.ExecutablePath.Substring(0, Application.ExecutablePath.LastIndexOf(@"\")) + @"\";
                return (string)path;
            }
            catch
            {
                return Application.ExecutablePath.Substring(0, Application.ExecutablePath.LastIndexOf(@"\")) + @"\";
            }
        }




        public static string GetChecksum(string file)
        {
            try
            {
                // The name is resolved against the root of drive C:, so "x.bin" opens C:\x.bin.
                using (FileStream stream = File.OpenRead(@"C:\" + file))
                {
                    if (DebugLog.isDebug)
                        DebugLog.debugMessage("Found reset file", DebugLog.IndentType.None);
                    SHA256Managed sha = new SHA256Managed();
                    byte[] checksum = sha.ComputeHash(stream);
                    // SHA-256 yields 32 bytes. BitConverter writes them as uppercase hex pairs
                    // joined by dashes, and removing the dashes leaves 64 characters. A missing
                    // file or any other error returns "".
                    return BitConverter.ToString(checksum).Replace("-", String.Empty);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("Exception in CheckSum: " + e.Message, DebugLog.IndentType.None);
                return "";
            }
        }


        public static string getOptin()
        {
            try
            {
                // A missing per-user key makes HPSFKey null and GetValue throw, which gives "0". A
                // value that is not a string also throws on the cast and gives "0".
                RegistryKey HPSFKey = Registry.CurrentUser.OpenSubKey(@"software\MellaDor\HPSF\Warranty");
                object objValue = HPSFKey.GetValue("Optin");
                if (objValue == null)
                    return "0";
                return (string)objValue;
            }
            catch
            {
                return "0";
            }
        }

        public static string getOptinOnce()
        {
            try
            {
                // Same rules as getOptin, but for the OptinOnce value.
                RegistryKey HPSFKey = Registry.CurrentUser.OpenSubKey(@"software\MellaDor\HPSF\Warranty");
                object objValue = HPSFKey.GetValue("OptinOnce");
                if (objValue == null)
                    return "0";
                return (string)objValue;
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        ///  Method reads the WSD value from the warranty registry key
        /// </summary>
        /// <returns>WSD value as a string in form yyyymmdd, or "00000000" if not set</returns>
        public static string getRegWSD()
        {
            // Reads from the serialRegKey subkey. Both a missing key or value (null) and an empty
            // value come back as "00000000".
            string value = readRegistryValueHKLM(getHPActiveSupportRegPath() + @"\HPSF\Warranty" + serialRegKey, "WSD");
            if (value != null)
            {
                if (value == "")
                    value = "00000000";
                return value;
            }
            return "00000000";
        }

        public static string getRegBoD()
        {
            // Reads from the Warranty key itself and ignores serialRegKey; createRegKeySN never
            // creates Born_On_Date in a serial subkey.
            string value = readRegistryValueHKLM(getHPActiveSupportRegPath() + @"\HPSF\Warranty", "Born_On_Date");
            if (value != null)
            {
                if (value == "")
                    value = "00000000";
                return value;
            }
            return "00000000";
        }

        public static string getWin8BoD()
        {
            string value = "00000000";
            try
            {
                // The method is invoked with no arguments; a null result skips straight to the
                // "00000000" return.
                object outvalue = DynamicInvoke.Invoke("HP.SupportFramework.Common", "HP.SupportFramework.Common.AppProperties.SupportAssistantCommon", "GetMSBornOnDate", null, null, true);
                if (outvalue != null)
                {
                    value = outvalue.ToString();
                    if (DebugLog.isDebug)
                        DebugLog.debugMessage("Win8BoD from Common = " + value, DebugLog.IndentType.None);
                    // A value that fails validation is logged, and "00000000" is returned instead.
                    if (value != "" && (new HPSFDate().isValidDate(value)))
                        return value;
                }

            }
            catch (Exception e)
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("Exception in getWin8BoD: " + e.Message, DebugLog.IndentType.None);
            }

            // Also reached after an exception or a null result from the call.
            return "00000000";
        }

        /// <summary>
        /// Method converts an array of SYSTEMTIME bytes into a date
        /// </summary>
        /// <param name="sysTime"></param>
        /// <returns>DateTime holding the year, month and day</returns>
        public static System.DateTime SystemTimeToDateTime(byte[] sysTime)
        {
            // SYSTEMTIME stores 16-bit words in the order year, month, day of week, day. Bytes 4-5
            // hold the day of week and are skipped, and any time fields are ignored. For example,
            // bytes E4 07, 03 00, xx xx, 0F 00 give 2020-03-15 on a little-endian machine.
            byte[] year = { sysTime[0], sysTime[1] };
            byte[] month = { sysTime[2], sysTime[3] };
            byte[] day = { sysTime[6], sysTime[7] };

            ushort iDay = BitConverter.ToUInt16(day, 0);
            ushort iMonth = BitConverter.ToUInt16(month, 0);
            ushort iYear = BitConverter.ToUInt16(year, 0);

            // Fewer than 8 bytes throws on indexing, and out-of-range parts such as month 0 make
            // the constructor throw; neither is caught here.
            DateTime output = new DateTime(iYear, iMonth, iDay, normDate.Calendar);

            return output;
        }

        /// <summary>
        /// method converts a string in form yyyymmdd to date type
        /// </summary>
        /// <param name="dateStr">string in form yyyymmdd</param>
        /// <returns>DateTime</returns>
        public static System.DateTime convertToDate(string dateStr)
        {
            // "20210315" splits into "2021", "03" and "15". A string shorter than 8 characters
            // throws ArgumentOutOfRangeException and non-digits throw FormatException, and both
            // reach the caller.
            string year = dateStr.Substring(0, 4);
            string month = dateStr.Substring(4, 2);
            string day = dateStr.Substring(6, 2);

            if (DebugLog.isDebug)
                DebugLog.debugMessage("Year: " + year + " Month: " + month + " Day: " + day, DebugLog.IndentType.None);

            return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day), normDate.Calendar);
        }

        /// <summary>
        /// Method writes a string to a file location given
        /// </summary>
        /// <param name="fileLocation"></param>
        /// <param name="text"></param>
        public static void write(string fileLocation, string text)
        {
            StreamWriter sw = null;
            try
            {
                // Creates the file or overwrites it with the whole text.
                sw = new StreamWriter(fileLocation);
                sw.Write(text);
                // Closed inside the try so the data is flushed before the wait below. The second
                // Close in finally then has no effect.
                sw.Close();
                DateTime Now = Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US"));
                // Spins without sleeping until the file is visible or the Seconds part of the
                // elapsed time exceeds 5.
                while (!File.Exists(fileLocation))
                {
                    if (Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US")).Subtract(Now).Seconds > 5)
                        break;
                }
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("Exceptoion in Write(): " + e.Message, DebugLog.IndentType.None);
            }
            finally
            {
                if (sw != null)
                    sw.Close();
            }
        }


        /// <summary>
        /// Method checks the registry for the last date that will contains the last date the user was prompted 
        /// </summary>
        /// <returns></returns>
        public static int getLastCheck()
        {
            // Reads from the serialRegKey subkey. A missing key or value gives null and the 10000
            // result below.
            string text = readRegistryValueHKLM(getHPActiveSupportRegPath() + @"\HPSF\Warranty" + serialRegKey, "User_Check_Date");
            if (text != null)
            {
                //parse the date from the value earch from the registry
                HPSFDate date = new HPSFDate();
                date.setDate(text);
                //calcualte the difference between today and the last check.
                return Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US")).Subtract(date.getDate()).Days;
            }

            return 10000;
        }

        /// <summary>
        /// This method makes sure the warranty registry key and its values exist
        /// </summary>
        public static void InitializeRegistry()
        {
            // Exceptions are logged and swallowed, so any steps after a failed one are skipped
            // silently.
            try
            {
                //write the HPSF key
                writeHPSF_Registry("", "");
                //open the HPSFMainKey
                RegistryKey HPSFkey = Registry.LocalMachine.OpenSubKey(getHPActiveSupportRegPath() + @"\HPSF\Warranty");
                // Only absent values are written, as empty strings; existing values are kept, so
                // repeated calls change nothing.
                if (HPSFkey.GetValue("User_Check_Date") == null)
                    writeHPSF_Registry("User_Check_Date", "");
                if (HPSFkey.GetValue("WSD") == null)
                    writeHPSF_Registry("WSD", "");
                if (HPSFkey.GetValue("WSD_Source") == null)
                    writeHPSF_Registry("WSD_Source", "");
                if (HPSFkey.GetValue("WSD_Check") == null)
                    writeHPSF_Registry("WSD_Check", "");
                if (HPSFkey.GetValue("HPEWS_Status") == null)
                    writeHPSF_Registry("HPEWS_Status", "");
                if (HPSFkey.GetValue("Born_On_Date") == null)
                    writeHPSF_Registry("Born_On_Date", "");
                if (HPSFkey.GetValue("WED") == null)
                    writeHPSF_Registry("WED", "");
                if (HPSFkey.GetValue("CED") == null)
                    writeHPSF_Registry("CED", "");
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("Exception in InitializeRegistry(): " + e.Message + "\r\n" + e.StackTrace, DebugLog.IndentType.None);
            }//eatit.
        }

        /// <summary>
        /// Method writes a warranty value, in the secure ASL store when ASL is installed and otherwise in the registry
        /// </summary>
        /// <param name="value"></param>
        /// <param name="text"></param>
        public static void writeHPSF_Registry(string value, string text)
        {
            // Re-checked on every write, which loads the service interface each time.
            if (isASLInstalled())
                writeKeyASL(value, text);
            else
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("ASL not installed...", DebugLog.IndentType.None);
                try
                {
                    // CreateSubKey opens the key or creates it writable. An empty value name sets
                    // the key's default value, and the text is stored as a string.
                    using (RegistryKey HPSFkey = Registry.LocalMachine.CreateSubKey(getHPActiveSupportRegPath() + @"\HPSF\Warranty" + serialRegKey))
                        HPSFkey.SetValue(value, text);
                }
                catch (Exception e)
                {
                    if (DebugLog.isDebug)
                        DebugLog.debugMessage("Exception in writeHPSF_Registry(): " + e.Message, DebugLog.IndentType.None);
                }
            }
        }

        /// <summary>
        /// Method will delete the warranty registry key found in local machine
        /// </summary>
        public static void deleteWarrantyFolder()
        {
            try
            {
                // Removes the Warranty key with every subkey, including per-serial subkeys. A
                // missing key throws, and that is only logged.
                Registry.LocalMachine.DeleteSubKeyTree(getHPActiveSupportRegPath() + @"\HPSF\Warranty");
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("Exception deleting warranty regkey: " + e.Message, DebugLog.IndentType.None);
            }
        }

        public static bool isASLInstalled()
        {
            // Called with a null method name; a non-null result is taken to mean the service
            // interface is present.
            object _interface = DynamicInvoke.Invoke(HPSupportFrameworkServiceManagerDll, ServiceInterfaceClass, null, null, null, true);
            return _interface != null;
        }

        /// <summary>
        /// Method is used to write a key to the main encrypted area when ASL is installed
        /// </summary>
        /// <param name="value">registry value to be set</param>
        /// <param name="text">value the key will have</param>
        public static void writeKeyASL(string value, string text)
        {
            try
            {
                // The external-serial case adds serialNumber as a third argument. In both cases
                // failures are only logged, so a lost write is silent.
                if (isExternalSN)
                {
                    DynamicInvoke.Invoke(HPSupportFrameworkServiceManagerDll, ServiceInterfaceClass, "saveWarrantyKey", new object[] { value, text, serialNumber }, null, true);
                }
                else
                {
                    DynamicInvoke.Invoke(HPSupportFrameworkServiceManagerDll, ServiceInterfaceClass, "saveWarrantyKey", new object[] { value, text }, null, true);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("Exception in writeKeyASL: " + e.Message, DebugLog.IndentType.None);
            }
        }

        public static string readRegistryValueHKLM(string key, string value)
        {
            try
            {
                // Opened with write access, so a key that can be read but not written also returns
                // null. A missing key or value throws on GetValue or ToString and returns null.
                // Non-string values come back as text, for example a DWORD 5 as "5".
                using (RegistryKey tempKey = Registry.LocalMachine.OpenSubKey(key, true))
                    return tempKey.GetValue(value).ToString();

            }
            catch
            {
                return null;
            }
        }

        public static void createRegKeySN(string serialNum)
        {
            try
            {
                // The values are checked under Warranty\serialNum but written under Warranty plus
                // serialRegKey, so the two match only when serialRegKey is a backslash followed by
                // serialNum. Unlike InitializeRegistry, Born_On_Date is not created here.
                writeHPSF_Registry("", "");
                RegistryKey HPSFkey = Registry.LocalMachine.OpenSubKey(getHPActiveSupportRegPath() + @"\HPSF\Warranty\" + serialNum);
                if (HPSFkey.GetValue("User_Check_Date") == null)
                    writeHPSF_Registry("User_Check_Date", "");
                if (HPSFkey.GetValue("WSD") == null)
                    writeHPSF_Registry("WSD", "");
                if (HPSFkey.GetValue("WSD_Source") == null)
                    writeHPSF_Registry("WSD_Source", "");
                if (HPSFkey.GetValue("WSD_Check") == null)
                    writeHPSF_Registry("WSD_Check", "");
                if (HPSFkey.GetValue("HPEWS_Status") == null)
                    writeHPSF_Registry("HPEWS_Status", "");
                if (HPSFkey.GetValue("WED") == null)
                    writeHPSF_Registry("WED", "");
                if (HPSFkey.GetValue("CED") == null)
                    writeHPSF_Registry("CED", "");
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("Exception in createRegKeySN(): " + e.Message, DebugLog.IndentType.None);
            }
        }

        /// <summary>
        /// Method will write the unencrypted Registry value to the specified key under local machine
        /// </summary>
        /// <param name="subkey">subkey under local machine that is created or opened</param>
        /// <param name="key">name of the value to be set</param>
        /// <param name="value">Value to be set</param>
        public static void writeRegistryValueHKLM(string subkey, string key, string value)
        {
            try
            {
                // Every error, including denied access, is swallowed without logging.
                using (RegistryKey tempKey = Registry.LocalMachine.CreateSubKey(subkey, RegistryKeyPermissionCheck.ReadWriteSubTree))
                    tempKey.SetValue(key, value);
            }
            catch { };
        }

        public static string entitlementCED()
        {
            try
            {
                string LocalXMLFile = "";
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                // The cached reply file is named after the serial for an external SN, and is
                // Entitlement.xml otherwise.
                if (isExternalSN)
                {
                    LocalXMLFile = appDataPath + @"\MellaDor\HP Support Framework\Warranty\" + serialNumber + ".xml";
                }
                else
                {
                    LocalXMLFile = appDataPath + @"\MellaDor\HP Support Framework\Warranty\" + "Entitlement.xml";
                }
                if (File.Exists(LocalXMLFile))
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        // A null resolver stops external resources such as DTDs from being fetched
                        // while the file loads.
                        doc.XmlResolver = null;
                        doc.Load(LocalXMLFile);
                        XmlElement root = doc.DocumentElement;
                        // The paths are absolute, so they search from the document root whatever
                        // node they are called on. node3 matches a care-pack serial on any
                        // Contract, not only the HS one.
                        XmlNode node1 = root.SelectSingleNode("/EsReply/CombinedUnitEntitlement/ActiveContractEntitlement");
                        XmlNode node2 = root.SelectSingleNode("/EsReply/CombinedUnitEntitlement/Contract[SvcProductType='HS']");
                        XmlNode node3 = root.SelectSingleNode("/EsReply/CombinedUnitEntitlement/Contract/HPCarePackSerialNumber");
                        XmlNode warrantyComment = root.SelectSingleNode("/EsReply/CombinedUnitEntitlement/Warranty/WarrantyComment");

                        // A date is returned when one of three cases holds. Either
                        // ActiveContractEntitlement is "true" (any case) and an HS contract
                        // exists, or a care-pack serial and an HS contract both exist, or a
                        // WarrantyComment exists without "refurbish". For example, "Refurbished
                        // unit" with no contracts returns null.
                        if ((node1 != null && String.Compare(node1.InnerText.Trim(), "true", true) == 0 && node2 != null) ||
                            ((node3 != null && node2 != null) || (warrantyComment != null && !warrantyComment.InnerText.ToLower().Contains("refurbish"))))
                        {
                            // The contract end date takes precedence over the warranty end date.
                            // Dashes are removed, so "2024-05-31" becomes "20240531".
                            XmlNode node = doc.SelectSingleNode(@"/EsReply/CombinedUnitEntitlement/OverallContractEndDate");
                            if (node!=null)
                                return node.InnerText.Replace("-", "");
                            else
                            {
                                XmlNode node5 = doc.SelectSingleNode(@"/EsReply/CombinedUnitEntitlement/OverallWarrantyEndDate");
                                if (node5 != null)
                                    return node5.InnerText.Replace("-", "");
                            }
                        }
                    }
                    catch
                    {
                        return null;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("Exception in EntitlementCED(): " + e.Message, DebugLog.IndentType.None);
                return null;
            }

        }

        public static string entitlementDate()
        {
            try
            {
                string LocalXMLFile = "";
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                if (isExternalSN)
                {
                    LocalXMLFile = appDataPath + @"\MellaDor\HP Support Framework\Warranty\" + serialNumber + ".xml";
                }
                else
                {
                    LocalXMLFile = appDataPath + @"\MellaDor\HP Support Framework\Warranty\" + "Entitlement.xml";
                }
                if (File.Exists(LocalXMLFile))
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(LocalXMLFile);
                        // A missing node throws on InnerText and returns null; "2021-03-15"
                        // becomes "20210315".
                        XmlNode node1 = doc.SelectSingleNode(@"/EsReply/CombinedUnitEntitlement/OverallWarrantyStartDate");
                        return node1.InnerText.Replace("-", "");
                    }
                    catch
                    {
                        return null;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("Exception in EntitlementDate(): " + e.Message, DebugLog.IndentType.None);
                return null;
            }

        }



        public static string performESQuery()
        {
            // Uses the static serialNumber and pNumber, so getSysInformation must have run.
            // Reading CurrentLocation may trigger its lazy lookup here.
            ESQuery query = new ESQuery(serialNumber, pNumber, CurrentLocation, getUser(), getWord());
            if (DebugLog.isDebug)
                DebugLog.debugMessage(serialNumber + " " + pNumber + " " + CurrentLocation + " " + getUser(), DebugLog.IndentType.None);
            return query.Reply;
        }

        public static string performESQuery(string testSN, string testPN)
        {
            // Same query with a caller-supplied serial and product; the location and credentials
            // are resolved as in the other overload.
            ESQuery query = new ESQuery(testSN, testPN, CurrentLocation, getUser(), getWord());
            return query.Reply;
        }

        public static string extractDate(string xmlData)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                // Parses the reply text from memory, applying the start-date rule entitlementDate
                // uses on the cached file; a missing node or malformed XML returns null.
                doc.Load(new StringReader(xmlData));
                XmlNode node1 = doc.SelectSingleNode(@"/EsReply/CombinedUnitEntitlement/OverallWarrantyStartDate");
                String date1 = node1.InnerText.Replace("-", "");

                return date1;
            }
            catch
            {
                return null;
            }
        }

        public static string extractCED(string xmlData)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(new StringReader(xmlData));
                XmlElement root = doc.DocumentElement;
                XmlNode node1 = root.SelectSingleNode("/EsReply/CombinedUnitEntitlement/ActiveContractEntitlement");
                XmlNode node2 = root.SelectSingleNode("/EsReply/CombinedUnitEntitlement/Contract[SvcProductType='HS']");
                XmlNode node3 = root.SelectSingleNode("/EsReply/CombinedUnitEntitlement/Contract/HPCarePackSerialNumber");
                XmlNode warrantyComment = root.SelectSingleNode("/EsReply/CombinedUnitEntitlement/Warranty/WarrantyComment");

                // Same rule as entitlementCED, but applied to reply text in memory; the two must
                // change together to stay consistent.
                if ((node1 != null && String.Compare(node1.InnerText.Trim(), "true", true) == 0 && node2 != null) ||
                    ((node3 != null && node2 != null) || (warrantyComment != null && !warrantyComment.InnerText.ToLower().Contains("refurbish"))))
                {
                    XmlNode node = doc.SelectSingleNode(@"/EsReply/CombinedUnitEntitlement/OverallContractEndDate");
                    if (node != null)
                        return node.InnerText.Replace("-", "");
                    else
                    {
                        XmlNode node5 = doc.SelectSingleNode(@"/EsReply/CombinedUnitEntitlement/OverallWarrantyEndDate");
                        if (node5 != null)
                            return node5.InnerText.Replace("-", "");
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Both branches remove every '1', '3', '5', '7' and '9' from their literal. Each is
        /// replaced with a space, the text is split on spaces and the pieces are joined, so spaces
        /// already in the literal vanish too. For example, "a1b3c" gives "abc".
        /// </summary>
        private static string getWord()
        {
            string word;
            if (Utilities.user == "hpwc")
            {
                string temp = "ES_PASSWORD_PLACEHOLDER_WC";
                temp = temp.Replace('1', ' ');
                temp = temp.Replace('3', ' ');
                temp = temp.Replace('5', ' ');
                temp = temp.Replace('7', ' ');
                temp = temp.Replace('9', ' ');
                string[] tempArr = temp.Split(' ');
                word = "";
                for (int i = 0; i < tempArr.Length; i++)
                    word += tempArr[i];
                return word;
            }
            else
            {
                string temp = "ES_PASSWORD_PLACEHOLDER_SF";
                temp = temp.Replace('1', ' ');
                temp = temp.Replace('3', ' ');
                temp = temp.Replace('5', ' ');
                temp = temp.Replace('7', ' ');
                temp = temp.Replace('9', ' ');
                string[] tempArr = temp.Split(' ');
                word = "";
                for (int i = 0; i < tempArr.Length; i++)
                    word += tempArr[i];
                return word;
            }
        }

        private static string getUser()
        {
            // Must pick the same branch as getWord so the identity and the credential match.
            if (Utilities.user == "hpwc")
                return "HPWC";
            return "HPSF";
        }


        public static bool isValidDate(string text)
        {
            // Delegates to a fresh HPSFDate; the rules for a valid date live in that class.
            return new HPSFDate().isValidDate(text);
        }


        public static string getSNManufactureDate()
        {
            try
            {
                // A null serial skips the derivation and returns "00000000" without touching
                // exitCode.
                if (serialNumber != null)
                {
                    HPSFDate date = new HPSFDate();
                    // The year comes from the 4th character and the week from the 5th and 6th. A
                    // serial with '5' and "12" there gives week 12 of 2005, then SNDays is added.
                    date.setDate(HPSFDate.weeksToDate(extractYear(serialNumber), extractWeeks(serialNumber)));
                    date.addDays(SNDays); //number of days that are added apear to be a settable string, since it may differ per SN
                    return date.ToString();
                }
            }
            catch
            {
                // Any parse or date failure sets exitCode to 1 and returns "00000000".
                exitCode = 1;
            }
            return "00000000";
        }

        public static int extractYear(string sn)
        {
            // A digit d gives 2000+d, and digits 0-2 are moved up ten years. So '1' gives 2011,
            // '7' gives 2007, and results span 2003-2012. A non-digit throws FormatException.
            int year = Convert.ToInt32(sn.Substring(3, 1));
            year += 2000;
            if (year < 2003)
                year += 10;
            return year;
        }

        public static int extractWeeks(string sn)
        {
            // Two digits with no range check, so "09" gives 9 and "99" gives 99. Non-digits throw
            // FormatException.
            int week = Convert.ToInt32(sn.Substring(4, 2));
            return week;
        }

        internal static string getHPActiveSupportRegPath()
        {
            // A 32-bit process gets Software\<vendor>\HPActiveSupport. A 64-bit process gets the
            // same path with Wow6432Node\ inserted after Software\.
            return @"Software\" + set64BitPath() + @"MellaDor\HPActiveSupport";
        }

        internal static string set64BitPath()
        {
            try
            {
                // IntPtr.Size reflects the process, not the OS. A 32-bit process on 64-bit Windows
                // gets "", and WOW64 redirection then maps it to the same Wow6432Node key.
                if (IntPtr.Size == 8)
                    return @"Wow6432Node\";
                else
                    return "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Method returns a formatted date as a string of today's date
        /// </summary>
        /// <returns>string representing today's date</returns>
        public static string getCurrentDate()
        {
            // Converting a DateTime returns it unchanged; only the en-US format below shapes the
            // text, for example "20210315".
            DateTime now = Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US"));
            String date = now.ToString("yyyyMMdd", new CultureInfo("en-US"));
            return date;
        }

        public static string getExpiration()
        {
            string LocalXMLFile = "";
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            if (isExternalSN)
            {
                LocalXMLFile = appDataPath + @"\MellaDor\HP Support Framework\Warranty\" + serialNumber + ".xml";
            }
            else
            {
                LocalXMLFile = appDataPath + @"\MellaDor\HP Support Framework\Warranty\" + "Entitlement.xml";
            }
            if (File.Exists(LocalXMLFile))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(LocalXMLFile);
                    // Unlike the entitlement methods, the dashes are kept, because
                    // getDaysPastExpiration splits on them. A missing node or unreadable file
                    // returns null.
                    XmlNode node = doc.SelectSingleNode(@"/EsReply/CombinedUnitEntitlement/OverallWarrantyEndDate");
                    return node.InnerText;
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

        public static int getDaysPastExpiration(string expiration)
        {
            // A null expiration counts as 0 days past.
            if (expiration == null)
                return 0;
            DateTime expirationDate = convertDateFromHPES(expiration);
            // An expiration 10 days ago gives 10, and a future one gives a negative number. A
            // badly formed string throws from convertDateFromHPES, uncaught.
            return Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US")).Subtract(expirationDate).Days;
        }

        private static DateTime convertDateFromHPES(string date)
        {
            // "2024-05-31" gives 2024, 5 and 31. Fewer than three parts, such as "20240531",
            // throws on indexing; extra parts are ignored.
            char[] separator = { '-' };
            string[] temp = date.Split(separator);
            int year, month, day;
            year = Convert.ToInt32(temp[0]);
            month = Convert.ToInt32(temp[1]);
            day = Convert.ToInt32(temp[2]);
            return new DateTime(year, month, day, normDate.Calendar);
        }

        /// <summary>
        /// Determines if HPSF service is started
        /// </summary>
        /// <returns>HPSF service started status</returns>
        public static bool IsServiceStarted()
        {
            try
            {
                // A null result throws when unboxed to bool, and that case, like any other
                // exception, returns false.
                return (bool)DynamicInvoke.Invoke(HPSupportFrameworkServiceManagerDll, ServiceInterfaceClass, "IsServiceStarted", null, null, true);
            }
            catch (Exception e)
            {
                if (DebugLog.isDebug)
                    DebugLog.debugMessage("Exception calling IsServiceStarted: " + e.Message, DebugLog.IndentType.None);
            }

            return false;
        }
    }
}
