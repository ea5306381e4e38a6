/*
 * Collects the machine, path, locale and warranty facts that the battery check needs, and turns
 * stored battery test results into report, log and XML outputs. loadTestResultsXml fills the
 * two-slot bcresults array from a results file. The data-object builders, logAndReport, logOnly
 * and GetInWarrantyData read BCResults entries from the array published in
 * Application.Current.Properties under "results". Warranty status comes from inWarranty, which
 * combines the battery manufacture date parsed from the battery serial string, the system warranty
 * start date from the warranty library and an optional entitlement XML end date; it also stores
 * its chosen start date in wsd, which writeLegacyFile then reads through WarrantyStartDate. Most
 * methods swallow exceptions and return fallbacks such as empty strings, false or DateTime(1,1,1).
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Data;
using System.IO;
using System.Diagnostics;
using System.Management;
using Microsoft.Win32;
using System.Xml;
using System.Reflection;
using System.Threading;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;
using HP.SupportFramework.HPSFReporting;
using HP.SupportFramework.HPSFWarranty;
using HP.SupportFramework;
namespace PRITEVEL
{
    /// <summary>
    /// Holds no cached registry, WMI or file data: each path, language, country or warranty query
    /// is read again on every call, and only the system identity fields and wsd keep state between
    /// calls.
    /// </summary>
    class csSettings
    {
        /// <summary>
        /// Result codes come in bands: OK 0-4, CALIBRATE 32-36, WEAK 48-52 and VERY_WEAK 112-116.
        /// Within a band the offset adds a qualifier: 1 NO_AC, 2 MULTI_BATTERY, 3 TEMP, 4
        /// DEEP_DISCHARGE. mapResult and getAPIMessage both switch on these values, so renumbering
        /// one changes both mappings.
        /// </summary>
        internal const int OK = 0;
        internal const int OK_NO_AC = 1;
        internal const int OK_MULTI_BATTERY = 2;
        internal const int OK_TEMP = 3;
        internal const int OK_DEEP_DISCHARGE = 4;
        internal const int CALIBRATE = 32;
        internal const int CALIBRATE_NO_AC = 33;
        internal const int CALIBRATE_MULTI_BATTERY = 34;
        internal const int CALIBRATE_TEMP = 35;
        internal const int CALIBRATE_DEEP_DISCHARGE = 36;
        internal const int WEAK = 48;
        internal const int WEAK_NO_AC = 49;
        internal const int WEAK_MULTI_BATTERY = 50;
        internal const int WEAK_TEMP = 51;
        internal const int WEAK_DEEP_DISCHARGE = 52;
        /// <summary>
        /// Failure codes 64-71 each name one condition and have no qualifier variants;
        /// getAPIMessage sends all of them to the replace messages, while mapResult lists every one
        /// except BLOWN_FUSE, which falls to its default.
        /// </summary>
        internal const int BAD_CELL = 64;
        internal const int TEMPERATURE_ALARM = 65;
        internal const int BLOWN_FUSE = 66;
        internal const int OVERCHARGE_ALARM = 67;
        internal const int BAD_DESIGN_VOLTAGE = 68;
        internal const int NOT_CHARGING = 69;
        internal const int VOLTAGE_OUT_OF_SPEC = 70;
        internal const int CORRUPT_CAPACITY = 71;
        internal const int VERY_WEAK = 112;
        internal const int VERY_WEAK_NO_AC = 113;
        internal const int VERY_WEAK_MULTI_BATTERY = 114;
        internal const int VERY_WEAK_TEMP = 115;
        internal const int VERY_WEAK_DEEP_DISCHARGE = 116;
        /// <summary>
        /// NO_BATTERY sits outside the banded ranges; getAPIMessage gives it its own message, while
        /// mapResult has no case for it.
        /// </summary>
        internal const int NO_BATTERY = 96;
        /// <summary>
        /// Codes 0x90-0x95 mark runs without a health verdict; getAPIMessage gives all of them the
        /// unknown message, and mapResult falls to its default for them.
        /// </summary>
        internal const int INVALID_DATA = 0x90;
        internal const int BATTERY_NOT_COMMUNICATING = 0x91;
        internal const int BATTERY_BUSY = 0x92;
        internal const int BATTERY_TEST_FAIL = 0x93;
        internal const int BATTERY_UI_FAIL = 0x94;
        internal const int NO_CHARGE = 0x95;
        /// <summary>
        /// Warranty type values as stored in BCResults.warrantyType; GetBatteryWarranty multiplies
        /// the type by 365 days, so ONE_YEAR gives 365 and LONG_LIFE gives 1095.
        /// </summary>
        internal const int ONE_YEAR = 1;
        internal const int LONG_LIFE = 3;
        /// <summary>
        /// Holds at most two parsed results; loadTestResultsXml fills slots in file order, and
        /// slots it does not reach stay null.
        /// </summary>
        private BCResults[] bcresults = new BCResults[2];
        private ArrayList debugProperties = new ArrayList();
        /// <summary>
        /// System identity filled by getSysInformation or getSysInformationXP; these stay null
        /// until one of those methods runs.
        /// </summary>
        internal string pNumber;
        internal string serialNumber;
        internal string pName;
        /// <summary>
        /// Warranty start date last chosen by inWarranty; it stays at the DateTime default until
        /// inWarranty has run at least once.
        /// </summary>
        private DateTime wsd;

        public BCResults[] Results
        {
            get
            {
                return this.bcresults;
            }
        }

        public DateTime WarrantyStartDate
        {
            get
            {
                return this.wsd;
            }
        }

        /// <summary>
        /// Reads the diagnostics install path from HKLM. When the key is missing, OpenSubKey
        /// returns null and the GetValue call throws, so the catch builds a default path under
        /// Program Files. A key that exists but lacks the value returns null rather than the
        /// default.
        /// </summary>
        internal string getAppPath()
        {
            string absPath;
            try
            {
                string reg_hkey = @"Software\" + set64BitPath() + "MellaDor\\HPActiveSupport\\HPSF\\Diags";
                return (string)Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_hkey).GetValue("HPSFPath");
            }
            catch
            {
                absPath = System.Environment.GetEnvironmentVariable("programfiles");
                // In a 64-bit process the ProgramFiles variable points at the native folder, so
                // the x86 folder is chosen instead.
                if (is64Bit())
                {
                    absPath = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                }
                return absPath + "\\MellaDor\\HP Support Framework\\Resources\\HPBatteryCheck";
            }
        }

        /// <summary>
        /// Returns the framework Resources folder, which launchSolutionViewer uses to locate the
        /// viewer executable; unlike getAppPath it never consults the registry.
        /// </summary>
        internal string getBatteryCheckContent()
        {
            try
            {
                string absPath = System.Environment.GetEnvironmentVariable("programfiles");
                if (is64Bit())
                {
                    absPath = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                }
                return absPath + "\\MellaDor\\HP Support Framework\\Resources";
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns the install path stored under the support key's Path value, or an empty string
        /// when the key is missing; writeToHPSALogs appends Logs\\ with no separator of its own.
        /// </summary>
        internal string getHPSAPath()
        {
            try
            {
                string reg_hkey = @"Software\" + set64BitPath() + "MellaDor\\HPActiveSupport";
                return (string)Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_hkey).GetValue("Path");
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Per-machine data folder for battery check files; it ends in a backslash so a file name
        /// can be appended directly.
        /// </summary>
        internal string getProgDataPath()
        {
            return System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\MellaDor\\HP Support Framework\\resources\\batterycheck\\";
        }

        /// <summary>
        /// Returns the segment to splice between Software\\ and the vendor key: Wow6432Node\\ in a
        /// 64-bit process and empty in a 32-bit one. Because registry redirection already maps a
        /// 32-bit process to that view, every lookup built with this prefix reaches the same 32-bit
        /// view in either case.
        /// </summary>
        internal string set64BitPath()
        {
            try
            {
                string path64 = "";
                if (is64Bit())
                {
                    path64 = "Wow6432Node\\";
                }
                return path64;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Pointer size is 8 bytes only in a 64-bit process, so this reports the process bitness,
        /// not the OS; a 32-bit process on 64-bit Windows gets false.
        /// </summary>
        private static bool is64Bit()
        {
            return IntPtr.Size == 8;
        }
        /// <summary>
        /// Scripts folder under the Windows directory, ending in a backslash; redirect builds the
        /// same folder itself rather than calling this.
        /// </summary>
        internal string getScriptsDir()
        {
            return System.Environment.GetEnvironmentVariable("windir") + "\\help\\oem\\scripts\\";
        }

        /// <summary>
        /// Returns a two-element array {SKU, product name}. The SKU comes from the root\\wmi class
        /// filtered by manufacturer, and the name comes from Win32_ComputerSystemProduct. When
        /// several objects match, the last one wins, and a slot with no match stays empty. Any
        /// exception, including a null collection from wmiCall, gives two empty strings.
        /// </summary>
        internal string[] getProductInfo()
        {
            string sysDrive = System.Environment.ExpandEnvironmentVariables("%SystemDrive%");
            try
            {
                string skuNum = "";
                string prodInfo = "";
                ManagementObjectCollection mgmtColl;
                mgmtColl = wmiCall("wmi", "Select * from MS_SystemInformation WHERE SystemManufacturer='MellaDor'");
                foreach (ManagementObject obj in mgmtColl)
                {
                    skuNum = obj["SystemSKU"].ToString();
                }
                mgmtColl = wmiCall("cimv2", "Select * from Win32_ComputerSystemProduct");
                foreach (ManagementObject obj in mgmtColl)
                {
                    prodInfo = obj["Name"].ToString();
                }
                return new string[] { skuNum, prodInfo };
            }
            catch (Exception we)
            {
                return new string[] { "", "" };
            }
        }

        /// <summary>
        /// Runs a WQL query against root\\&lt;nSpace&gt; on the local machine and returns the
        /// result collection. Any failure returns null, which makes a caller's foreach throw and
        /// land in that caller's own catch.
        /// </summary>
        internal ManagementObjectCollection wmiCall(string nSpace, string query)
        {
            try
            {
                // Example: nSpace "cimv2" gives the scope \\\\localhost\\root\\cimv2.
                ManagementScope myScope = new ManagementScope("\\\\localhost\\root\\" + nSpace);	//assign the scope of the current using directory
                ObjectQuery myObjectQuery = new ObjectQuery(query);				//assign query string which is passed as argument
                ManagementObjectSearcher
                    myObjectSearcher = new ManagementObjectSearcher(myScope, myObjectQuery);
                ManagementObjectCollection
                    myCollection = myObjectSearcher.Get();
                return myCollection;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Fills pNumber, pName and serialNumber. Windows versions with a major version below 6
        /// take the XP path, which reads the SKU from Win32_ComputerSystemProduct instead of the
        /// root\\wmi class. On failure pNumber and serialNumber are reset to empty, but pName keeps
        /// any value already set.
        /// </summary>
        internal void getSysInformation()
        {
            if (isXP())
            {
                getSysInformationXP();
                return;
            }
            try
            {
                ManagementObjectCollection mgmtColl;

                mgmtColl = wmiCall("wmi", "Select * from MS_SystemInformation");
                foreach (ManagementObject obj in mgmtColl)
                {
                    pNumber = obj["SystemSKU"].ToString();
                    pName = obj["SystemProductName"].ToString();
                }
                mgmtColl = wmiCall("cimv2", "Select * from Win32_BIOS");
                foreach (ManagementObject obj in mgmtColl)
                {
                    serialNumber = obj["SerialNumber"].ToString();
                }
            }
            catch
            {
                serialNumber = "";
                pNumber = "";
            }
        }

        /// <summary>
        /// Uses SKUNumber when it is present and non-empty; otherwise it splits Name at its first
        /// "(". Example: Name "Model 12 (AB3C)" gives pNumber "AB3C" and pName "Model 12 " with the
        /// trailing space kept. A Name without "(" makes the final Substring throw, and all three
        /// fields are reset to empty.
        /// </summary>
        internal void getSysInformationXP()
        {
            try
            {
                ManagementObjectCollection mgmtColl;

                mgmtColl = wmiCall("cimv2", "Select * from Win32_ComputerSystemProduct");
                string tempName;
                string subString;
                foreach (ManagementObject obj in mgmtColl)
                {
                    pNumber = obj["SKUNumber"] != null ? obj["SKUNumber"].ToString() : "";
                    if (pNumber == "")
                    {
                        tempName = obj["Name"].ToString();
                        int len1 = tempName.IndexOf("(");
                        // Takes everything after the first "(" and then drops the last character,
                        // which removes the closing parenthesis only when it is the final
                        // character of Name.
                        subString = tempName.Substring(len1 + 1);
                        pNumber = subString.Substring(0, subString.Length - 1);
                        pName = tempName.Substring(0, tempName.IndexOf("("));
                    }
                    else
                    {
                        pName = obj["Name"].ToString();
                    }
                }
                // The BIOS serial is read in a separate query; if several BIOS objects are
                // returned, the last one's serial is kept.
                mgmtColl = wmiCall("cimv2", "Select * from Win32_BIOS");
                foreach (ManagementObject obj in mgmtColl)
                {
                    serialNumber = obj["SerialNumber"].ToString();
                }
            }
            catch
            {
                serialNumber = "";
                pNumber = "";
                pName = "";
            }
        }

        /// <summary>
        /// Vista and later report a major version of 6 or higher, so true here means an XP-era
        /// system that takes the XP code paths.
        /// </summary>
        internal bool isXP()
        {
            int winVer = Environment.OSVersion.Version.Major;
            if (winVer < 6)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses a RedirectServer override under the test key when that value exists; a missing
        /// value returns the built-in default, and so does a missing key, because GetValue on the
        /// null key throws.
        /// </summary>
        internal string getRedirectorURL()
        {
            try
            {
                string regkey = @"Software\" + set64BitPath() + "MellaDor\\HPActiveSupport\\HPSFTest";
                RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regkey);
                object val = rKey.GetValue("RedirectServer");
                if (val == null)
                    return @"http://redirector.example/helpandsupport/npc/npcRedirectorPage.asp";

                return (string)val;
            }
            catch
            {
                return @"http://redirector.example/helpandsupport/npc/npcRedirectorPage.asp";
            }
        }


        /// <summary>
        /// The BuyReplacementBattery context goes to the local launcher with the /accessoriespage
        /// switch, but only when that executable exists. Every other context, or a missing
        /// launcher, opens a query URL through the shell's default handler.
        /// </summary>
        internal void redirect(string PNumber, string PName, string Country, string Lang, string Context)
        {
            string windir = System.Environment.GetEnvironmentVariable("windir");
            string launcherPath = windir + "\\Help\\OEM\\scripts\\HPSARedirectorLauncher.exe";
            if ((Context == "BuyReplacementBattery") && File.Exists(launcherPath))
            {
                ProcessStartInfo launcherPInfo = new ProcessStartInfo();
                launcherPInfo.FileName = launcherPath;
                launcherPInfo.Arguments = "/accessoriespage";
                Process launcherProcess = new Process();
                launcherProcess.StartInfo = launcherPInfo;
                launcherProcess.Start();
                return;
            }
            string url = getRedirectorURL();

            // Parameters are concatenated as given, with no URL encoding; convert is the helper in
            // this class that escapes spaces and # for such values.
            string key = url + "?PNumber=" + PNumber + "&PName=" + PName + "&Country=" + Country + "&Lang=" + Lang + "&Context=" + Context;
            Process.Start(key);
        }

        /// <summary>
        /// Cuts the string at the first "(" and escapes spaces and #; null or empty input gives an
        /// empty string. Example: "Model 9#2 (ABC)" is cut to "Model 9#2 " and becomes
        /// "Model%209%232%20", with the space before the parenthesis kept as %20.
        /// </summary>
        internal string convert(string str)
        {
            if ((str != null) && (!str.Equals("")))
            {
                int index = str.IndexOf("(");
                if (index >= 0)
                {
                    str = str.Substring(0, index);
                }
                // Only space and # are escaped; other reserved characters such as & or ? pass
                // through unchanged into the URL.
                str = str.Replace(" ", "%20");
                str = str.Replace("#", "%23");
            }
            else
                str = "";
            return str;
        }

        /// <summary>
        /// Parses a file whose root holds &lt;result&gt; elements. Each one has ordered &lt;r&gt;
        /// children (date, device name, supported count, device count, instance, result code,
        /// duration), optional &lt;p&gt; debug properties and optional &lt;v&gt; test variables.
        /// The &lt;r&gt; fields are read by position, so their order matters, not their names. Any
        /// exception, such as a missing file or a non-numeric field, ends the load silently and
        /// keeps the results stored so far.
        /// </summary>
        internal void loadTestResultsXml(string filename)
        {
            XmlDocument doc = new XmlDocument();
            // With a null resolver, external entities or DTDs referenced by the file are not
            // fetched during Load.
            doc.XmlResolver = null;
            try
            {
                doc.Load(filename);

                XmlNode root = doc.DocumentElement;

                XmlNodeList results = root.SelectNodes("result");

                int i = 0;

                foreach (XmlNode n in results)
                {
                    BCResults res = new BCResults();

                    XmlNodeList l = n.SelectNodes("r");

                    // The XmlNodeList indexer returns null past the end, so a <result> with fewer
                    // than seven <r> children fails this check and is not stored. Its <p> and <v>
                    // children are still applied to the unstored object.
                    if (getValue(l[0]) != null && getValue(l[1]) != null && getValue(l[2]) != null && getValue(l[3]) != null && getValue(l[4]) != null && getValue(l[5]) != null && getValue(l[6]) != null)
                    {
                        res.testDate = getValue(l[0]);
                        res.deviceName = getValue(l[1]);
                        // Convert.ToInt32 throws on non-numeric text, which aborts the rest of the
                        // load through the outer catch; empty text converts to 0 only when null,
                        // so "" also throws.
                        res.devicesSupported = System.Convert.ToInt32(getValue(l[2]));
                        res.deviceCount = System.Convert.ToInt32(getValue(l[3]));
                        res.deviceInstance = System.Convert.ToInt32(getValue(l[4]));
                        res.testResultCode = System.Convert.ToInt32(getValue(l[5]));
                        res.testDuration = getValue(l[6]);
                        // i advances only for accepted results, so the array fills without gaps;
                        // with two slots, a third accepted result throws IndexOutOfRangeException,
                        // which the outer catch absorbs, ending the load.
                        bcresults[(i++)] = res;
                    }

                    // Non-null debug values are all collected before updateProperties runs, and it
                    // runs only when at least one <p> exists.
                    XmlNodeList debugLst = n.SelectNodes("p");
                    if (debugLst.Count != 0)
                    {
                        foreach (XmlNode m in debugLst)
                            if (getValue(m) != null)
                                res.debugProperties.Add(getValue(m));
                        res.updateProperties();
                    }

                    // Same pattern for test variables: all <v> values are collected, then
                    // updateTestVariables runs once, and only if there was at least one.
                    l = n.SelectNodes("v");
                    if (l.Count != 0)
                    {
                        foreach (XmlNode m in l)
                        {
                            if (getValue(m) != null)
                            {
                                res.testVariables.Add(getValue(m));
                            }
                        }
                        res.updateTestVariables();
                    }


                }
            }
            catch (System.Exception e)
            {
            }
        }

        /// <summary>
        /// Returns the attribute's value, or null for a missing attribute, so presence can be
        /// tested with a null check.
        /// </summary>
        private string getValue(System.Xml.XmlAttribute att)
        {
            if (att != null)
                return att.Value;
            else
                return null;
        }

        /// <summary>
        /// Null-safe text read used for loadTestResultsXml's presence checks; InnerText joins all
        /// descendant text, so an empty element gives an empty string, not null.
        /// </summary>
        private string getValue(System.Xml.XmlNode node)
        {
            if (node != null)
            {
                return node.InnerText;
            }
            return null;
        }

        /// <summary>
        /// Copies a BCResults into the reporting library's BatteryData, converting numeric fields
        /// to strings. It calls inWarranty, which also updates wsd. Any exception, such as a null
        /// serialNumber reaching Substring, returns null instead of a partial object.
        /// </summary>
        internal BatteryData getBatteryDataObject(BCResults res)
        {
            try
            {
                BatteryData bData = new BatteryData();
                bData.BatteryACPower = res.acPowerOn;
                bData.BatteryManufactureName = res.manufacturerName;
                bData.BatterySupportedCount = res.systemBatterySupport.ToString();
                bData.CellVoltage1 = res.cellVoltage1;
                bData.CellVoltage2 = res.cellVoltage2;
                bData.CellVoltage3 = res.cellVoltage3;
                bData.CellVoltage4 = res.cellVoltage4;
                bData.CTNumber = res.batteryCTNumber;
                bData.Current = res.current.ToString();
                bData.CycleCount = res.cycleCount.ToString();
                bData.DesignCapacity = res.designCapacity;
                bData.DesignVoltage = res.designVoltage;
                bData.FullChargeCapicity = res.fullChargeCapacity;
                bData.Instance = res.deviceInstance.ToString();
                bData.InWarranty = inWarranty(res).ToString();
                // The serial string holds an identifier and a date separated by the first space.
                // Example: "ABC123 X" gives ManufactureDate "X" and SatId "ABC123". With no space,
                // IndexOf gives -1, so both fields receive the whole string.
                if (res.serialNumber == "")
                {
                    bData.ManufactureDate = "NA";
                }
                else
                {
                    bData.ManufactureDate = res.serialNumber.Substring(res.serialNumber.IndexOf(" ") + 1);
                }
                bData.MaxError = res.maxError;
                bData.RemainingCapacity = res.remainingCapacity;
                if (res.serialNumber == "")
                {
                    bData.SatId = "NA";
                }
                else
                {
                    bData.SatId = res.serialNumber.Split(' ')[0];
                }
                bData.SerialNumber = res.serialNumber;
                // Format "X" gives uppercase hex with no prefix, so a status of 192 becomes "C0"
                // and a result code of 48 becomes "30".
                bData.Status = res.batteryStatus.ToString("X");
                bData.StorageCapacity = res.chargeCapacity.ToString();
                bData.SubTable = res.deviceInstance.ToString();
                bData.Temperature = res.temperature;
                bData.TerminalVoltage = res.voltage;
                bData.TestResult = res.testResultCode.ToString("X");
                return bData;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Applies the same field mapping as getBatteryDataObject, but into internalBatteryData for
        /// BCLogging; the two mappings are separate code, so a field change has to be made in both.
        /// </summary>
        internal internalBatteryData getInternalBatteryDataObject(BCResults res)
        {
            try
            {
                internalBatteryData intBattConfig = new internalBatteryData();
                intBattConfig.BatteryACPower = res.acPowerOn;
                intBattConfig.BatteryManufactureName = res.manufacturerName;
                intBattConfig.BatterySupportedCount = res.systemBatterySupport.ToString();
                intBattConfig.CellVoltage1 = res.cellVoltage1;
                intBattConfig.CellVoltage2 = res.cellVoltage2;
                intBattConfig.CellVoltage3 = res.cellVoltage3;
                intBattConfig.CellVoltage4 = res.cellVoltage4;
                intBattConfig.CTNumber = res.batteryCTNumber;
                intBattConfig.Current = res.current.ToString();
                intBattConfig.CycleCount = res.cycleCount.ToString();
                intBattConfig.DesignCapacity = res.designCapacity;
                intBattConfig.DesignVoltage = res.designVoltage;
                intBattConfig.FullChargeCapicity = res.fullChargeCapacity;
                intBattConfig.Instance = res.deviceInstance.ToString();
                intBattConfig.InWarranty = inWarranty(res).ToString();
                if (res.serialNumber == "")
                {
                    intBattConfig.ManufactureDate = "NA";
                }
                else
                {
                    intBattConfig.ManufactureDate = res.serialNumber.Substring(res.serialNumber.IndexOf(" ") + 1);
                }
                intBattConfig.MaxError = res.maxError;
                intBattConfig.RemainingCapacity = res.remainingCapacity;
                if (res.serialNumber == "")
                {
                    intBattConfig.SatId = "NA";
                }
                else
                {
                    intBattConfig.SatId = res.serialNumber.Split(' ')[0];
                }
                intBattConfig.SerialNumber = res.serialNumber;
                intBattConfig.Status = res.batteryStatus.ToString("X");
                intBattConfig.StorageCapacity = res.chargeCapacity.ToString();
                intBattConfig.SubTable = res.deviceInstance.ToString();
                intBattConfig.Temperature = res.temperature;
                intBattConfig.TerminalVoltage = res.voltage;
                intBattConfig.TestResult = res.testResultCode.ToString("X");
                return intBattConfig;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sends a feedback request through the reporting library with the fixed arguments shown
        /// and the BatteryCheck name; unlike most methods here, exceptions reach the caller.
        /// </summary>
        public void launchFeedback()
        {
            HP.SupportFramework.HPSFReporting.Reporting reporting = new HP.SupportFramework.HPSFReporting.Reporting();
            reporting.sendCustomerFeedback(2, "BatteryCheck", 0);
        }

        internal void launchSolutionViewer(string topicID, string path)
        {
            try
            {
                // An empty translation still yields ": " before the version number, because the
                // separator is appended regardless.
                string version = getResourceTranslation("TS_Version") + ": ";
                string quotedVersion = "\"version=" + version + Assembly.GetEntryAssembly().GetName().Version.ToString() + "\"";

                string iFrameLang = getAslLanguage();
                path = path + "\\" + iFrameLang;
                Process p = new Process();
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = getBatteryCheckContent() + "\\TorraVel.exe",
                    Arguments = topicID + " \"" + path + "\" " + quotedVersion,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                p.StartInfo = psi;
                p.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reports whether the feedback executable exists, checking the ProgramFiles(x86) location
        /// first and then the ProgramFiles one; any exception gives false.
        /// </summary>
        static internal bool isCFAvailable()
        {
            try
            {
                string subPath = "\\MellaDor\\HP Customer Feedback\\HPCF.exe";
                string x86path = System.Environment.GetEnvironmentVariable("ProgramFiles");
                string path64 = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                if (File.Exists(path64 + subPath))
                {
                    return true;
                }
                if (File.Exists(x86path + subPath))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The ProgramFiles location is checked in any process; the ProgramFiles(x86) location is
        /// checked only in a 64-bit process, where the two variables differ.
        /// </summary>
        internal static bool isPowerAssistantAvailable()
        {
            string x86path = System.Environment.GetEnvironmentVariable("ProgramFiles");
            string path64 = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)");

            string subPath = "\\MellaDor\\HP Power Assistant\\HPPA_Main.exe";

            if (File.Exists(x86path + subPath) || (is64Bit() && File.Exists(path64 + subPath)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resolves the executable in the same order as isPowerAssistantAvailable and returns
        /// silently when neither location has it; start failures are ignored.
        /// </summary>
        internal static void launchPowerAssistant()
        {
            string x86path = System.Environment.GetEnvironmentVariable("ProgramFiles");
            string path64 = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)");

            string subPath = "\\MellaDor\\HP Power Assistant\\HPPA_Main.exe";
            if (File.Exists(x86path + subPath))
            {
                subPath = x86path + subPath;
            }
            else if (is64Bit() && File.Exists(path64 + subPath))
            {
                subPath = path64 + subPath;
            }
            else
            {
                return;
            }
            try
            {
                Process p = new Process();
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = subPath
                };
                p.StartInfo = psi;
                p.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Parses the date part of the battery serial (the text after the first space) with en-US
        /// rules, choosing the pattern by where the first slash falls: index 4 means yyyy/MM/dd and
        /// index 2 means MM/dd/yyyy. Any other shape, a parse failure or a null serial returns
        /// DateTime(1,1,1). getBatteryAge, canBeSpare and chooseWarrantyStartDate test for that
        /// value as the unknown marker.
        /// </summary>
        internal DateTime getBatteryManufactureDate(BCResults res)
        {
            try
            {
                CultureInfo provider = new CultureInfo("en-US", true);
                DateTime resultDate;
                string unParsedDate = res.serialNumber.Substring(res.serialNumber.IndexOf(" ") + 1);
                // Example: date text "AB/CD" has its slash at index 2, so MM/dd/yyyy is tried; the
                // parse fails and the catch returns DateTime(1,1,1).
                if (unParsedDate.IndexOf("/") == 4)
                    resultDate = DateTime.ParseExact(unParsedDate, "yyyy/MM/dd", provider);
                else if (unParsedDate.IndexOf("/") == 2)
                    resultDate = DateTime.ParseExact(unParsedDate, "MM/dd/yyyy", provider);
                else
                    resultDate = new DateTime(1, 1, 1, new CultureInfo("en-US").Calendar);

                return resultDate;
            }
            catch
            {
                return new DateTime(1, 1, 1, new CultureInfo("en-US").Calendar);
            }
        }

        /// <summary>
        /// Days since manufacture, or -1 when the date is unknown. It differs from GetBatteryAge,
        /// which counts from manufacture plus 90 days and clamps at 0; Convert.ToDateTime on a
        /// DateTime returns it unchanged.
        /// </summary>
        internal int getBatteryAge(BCResults res)
        {
            CultureInfo provider = new CultureInfo("en-US");
            DateTime resultDate = getBatteryManufactureDate(res);
            if (resultDate.CompareTo(new DateTime(1, 1, 1, provider.Calendar)) == 0)
                return -1;
            return Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US")).Subtract(resultDate).Days;
        }

        /// <summary>
        /// True only when the manufacture date is known and lies within 730 days of now, the cycle
        /// count is at most 50 and the charge capacity is above 80. Example: 700 days old, 30
        /// cycles and capacity 85 give true; 731 days old fails the date test.
        /// </summary>
        internal bool canBeSpare(BCResults res)
        {
            CultureInfo provider = new CultureInfo("en-US");
            DateTime mfgDate = getBatteryManufactureDate(res);
            DateTime currentDate = Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US"));
            if (mfgDate.CompareTo(new DateTime(1, 1, 1, provider.Calendar)) == 0)
                return false;
            if (currentDate.AddDays(-730).CompareTo(mfgDate) <= 0 && res.cycleCount <= 50 && res.chargeCapacity > 80)
                return true;
            return false;
        }


        /// <summary>
        /// Chooses between the battery manufacture date (OEMDate) and the system warranty start
        /// date from the warranty library (ASMDate). A system date on or before manufacture gives
        /// manufacture plus 90 days. An unknown manufacture date gives the system date plus 90
        /// days. Otherwise the system date is returned. Example: manufacture day D with system date
        /// D-10 gives D+90; system date D+30 gives D+30.
        /// </summary>
        internal DateTime chooseWarrantyStartDate(BCResults res)
        {
            try
            {
                CultureInfo provider = new CultureInfo("en-US");
                DateTime OEMDate = getBatteryManufactureDate(res);
                // In service mode an unknown manufacture date is returned as is, so inWarranty
                // reports out of warranty without asking the warranty library. If the serviceMode
                // property is missing, unboxing null throws and the catch returns DateTime(1,1,1).
                if ((bool)Application.Current.Properties["serviceMode"])
                {
                    if (OEMDate.CompareTo(new DateTime(1, 1, 1, provider.Calendar)) == 0)
                        return OEMDate;
                }
                HPWarranty warranty = new HPWarranty();
                DateTime ASMDate = warranty.getSystemWSD();
                if (ASMDate.CompareTo(OEMDate) <= 0)
                    return OEMDate.AddDays(90);
                if (OEMDate.CompareTo(new DateTime(1, 1, 1, provider.Calendar)) == 0)
                    return ASMDate.AddDays(90);
                return ASMDate;
            }
            catch
            {
                return new DateTime(1, 1, 1, new CultureInfo("en-US").Calendar);
            }
        }

        /// <summary>
        /// Returns the Length of the Warranty Purchased for BATTERY(NOT SYSTEM)
        /// </summary>
        /// <returns>The length of the warranty in MONTHS</returns>
        internal int getWarrantyTypeLengthMonths(BCResults res)
        {
            try
            {
                int warrantyType = res.warrantyType;
                int length = 0;

                // Type 0 maps to 6 months, 1 to 12, 2 to 24 and 3 to 36; any other value falls
                // back to 12, the same as the catch.
                switch (warrantyType)
                {
                    case 0:
                        length = 6;
                        break;
                    case ONE_YEAR:
                        length = 12;
                        break;
                    case 2:
                        length = 24;
                        break;
                    case LONG_LIFE:
                        length = 36;
                        break;
                    default:
                        length = 12;
                        break;
                }
                return length;
            }
            catch
            {
                return 12;
            }
        }

        /// <summary>
        /// Stores the chosen start date in wsd before any test, so WarrantyStartDate is updated
        /// even for an out-of-warranty result. An unknown start date means out of warranty. When
        /// the system warranty started after battery manufacture and an entitlement end date
        /// exists, the system period is compared with the system age. Otherwise the battery period
        /// in days is compared with the battery age, counted from manufacture plus 90 days.
        /// </summary>
        internal bool inWarranty(BCResults res) /*Checks does battery warranty Expire */
        {
            try
            {
                DateTime startDate = chooseWarrantyStartDate(res);
                CultureInfo provider = new CultureInfo("en-US");
                this.wsd = startDate;
                if (startDate.CompareTo(new DateTime(1, 1, 1, provider.Calendar)) == 0)
                {
                    return false;
                }
                HPWarranty warranty = new HPWarranty();
                DateTime sysWSD = warranty.getSystemWSD();
                DateTime batteryMfgDate = getBatteryManufactureDate(res);
                bool hasSystemWarrantyEndDate = GetSystemWarrantyEndDate() != new DateTime(1, 1, 1);
                // Example: a 1095-day system period from the entitlement file and a system age of
                // 400 give true. Without an entitlement file the code falls through to the battery
                // rule, even when the system date is later.
                if (sysWSD > batteryMfgDate)
                {
                    if (hasSystemWarrantyEndDate)
                    {
                        int SysWarrantyPeriod = GetSystemWarranty();
                        int SysAge = GetSystemAge();
                        if (SysWarrantyPeriod > SysAge)
                            return true;
                        return false;
                    }
                }
                // Example: warranty type 1 gives 365 days. A battery made 300 days ago has an age
                // of 210 after the 90-day offset, so it is in warranty; at 455 days old the age is
                // 365, which is not below the period, so it is out.
                int battWarrantyPeriod = GetBatteryWarranty(res);
                int battAge = GetBatteryAge(res);
                if (battWarrantyPeriod > battAge)
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Type 0 gives 183 days; other types give whole years of 365 days, so type 2 gives 730 and
        /// a type of 5 gives 1825. getWarrantyTypeLengthMonths instead maps unlisted types to 12
        /// months.
        /// </summary>
        internal int GetBatteryWarranty(BCResults res)
        {
            try
            {
                int warrantyType = res.warrantyType;
                if (warrantyType == 0)
                    return 183;
                return warrantyType * 365;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Length in days from the system warranty start to the entitlement end date. It returns
        /// 365 when no end date is known or an error occurs, and a start date after the end date
        /// gives a negative count.
        /// </summary>
        internal int GetSystemWarranty()
        {
            try
            {
                HPWarranty warranty = new HPWarranty();
                DateTime sysWSD = warranty.getSystemWSD();
                DateTime sysWarrantyEndDate = GetSystemWarrantyEndDate();
                if (sysWarrantyEndDate > new DateTime(1, 1, 1))
                {
                    TimeSpan diff = sysWarrantyEndDate.Subtract(sysWSD);
                    return diff.Days;
                }
                return 365;
            }
            catch
            {
                return 365;
            }
        }
        /// <summary>
        /// Reads OverallWarrantyEndDate from an entitlement XML under the user's local application
        /// data and parses the text by position: year from characters 0-3, month from 5-6 and day
        /// from 8-9, so the separator characters are never checked. A missing file returns
        /// DateTime(1,1,1); a missing node or unparsable text throws and returns the same value.
        /// </summary>
        internal DateTime GetSystemWarrantyEndDate()
        {
            try
            {
                string localAppData = System.Environment.GetEnvironmentVariable("localappdata");
                string xmlpath = localAppData + "\\MellaDor\\Hp Support Framework\\Warranty\\entitlement.xml";
                if (File.Exists(xmlpath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(xmlpath);
                    XmlNode node = doc.SelectSingleNode("/EsReply/CombinedUnitEntitlement/OverallWarrantyEndDate");
                    string Date = node.InnerText;
                    int year = Convert.ToInt32(Date.Substring(0, 4));
                    int month = Convert.ToInt32(Date.Substring(5, 2));
                    int day = Convert.ToInt32(Date.Substring(8, 2));
                    DateTime WarrantyEndDate = new DateTime(year, month, day);
                    return WarrantyEndDate;
                }
                return new DateTime(1, 1, 1);
            }
            catch
            {
                return new DateTime(1, 1, 1);
            }
        }

        /// <summary>
        /// Age in days counted from 90 days after manufacture, clamped to 0 for younger batteries.
        /// An unknown manufacture date of DateTime(1,1,1) gives an age of many thousands of days,
        /// so the battery rule in inWarranty then reports out of warranty.
        /// </summary>
        internal int GetBatteryAge(BCResults res)
        {
            try
            {
                DateTime currentDate = Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US"));
                DateTime battMfgDate = getBatteryManufactureDate(res);
                DateTime battWarrantyStartDate = battMfgDate.AddDays(90);
                TimeSpan age = currentDate.Subtract(battWarrantyStartDate);
                if (age.Days < 0)
                {
                    return 0;
                }
                return age.Days;
            }
            catch
            {
                return 36135;
            }
        }
        /// <summary>
        /// Days since the system warranty start date, clamped at 0 when that date lies in the
        /// future.
        /// </summary>
        internal int GetSystemAge()
        {
            try
            {
                DateTime currentDate = Convert.ToDateTime(DateTime.Now, new CultureInfo("en-US"));
                HPWarranty warranty = new HPWarranty();
                DateTime sysWSD = warranty.getSystemWSD();
                TimeSpan age = currentDate.Subtract(sysWSD);
                if (age.Days < 0)
                {
                    return 0;
                }
                return age.Days;
            }
            catch
            {
                return 36135;
            }
        }

        /// <summary>
        /// Arabic and Hebrew codes mark a right-to-left UI; matching is by prefix, so any region
        /// variant such as ar-SA also counts.
        /// </summary>
        internal bool isBidirectionalLanguage()
        {
            try
            {
                string currLang = getAslLanguage();
                if (currLang.StartsWith("ar") || currLang.StartsWith("he"))
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up &lt;language&gt;/&lt;key&gt; under the root of the localization document that
        /// setTranslationFiles stored. Example: language "fr-FR" and key "TS_Version" select
        /// fr-FR/TS_Version. A missing document, language element or key gives an empty string.
        /// </summary>
        internal string getResourceTranslation(string strKey)
        {
            try
            {
                XmlDocument doc = (XmlDocument)Application.Current.Properties["PRITEVEL_Loc"];
                return doc.DocumentElement.SelectSingleNode(getAslLanguage() + "/" + strKey).InnerText;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Points the App_Trans data provider at the current language's node and publishes its
        /// document under PRITEVEL_Loc for getResourceTranslation. It has to run before any
        /// translation is requested, and a missing App_Trans resource makes FindResource throw to
        /// the caller.
        /// </summary>
        internal void setTranslationFiles()
        {
            XmlDataProvider xpd = Application.Current.FindResource("App_Trans") as XmlDataProvider;
            xpd.XPath = "PRITEVEL_LOCALIZE/" + getAslLanguage();
            Application.Current.Properties["PRITEVEL_Loc"] = xpd.Document;
        }

        /// <summary>
        /// A test_lang registry override wins first. Next comes the framework's UI language, with
        /// the thread-based value used instead when the language registry key cannot be opened. Any
        /// exception gives en-US.
        /// </summary>
        internal string getAslLanguage()
        {
            try
            {
                string testLang = getTestModeLanguage();

                // Comparing in lowercase lets "False", "FALSE" or the default "False" all mean no
                // override; any other text is returned as the language name.
                if (testLang.ToLower() != "false")
                {
                    return testLang;
                }

                //this reg key will not exist until UI has run so need to fall back to UI thread
                if (!TestExistanceLangRegistryKeyValue())
                {
                    return HP.SupportFramework.Common.AppProperties.SupportAssistantCommon.UILanguageFromThread;
                }
                return HP.SupportFramework.Common.AppProperties.SupportAssistantCommon.UILanguage;

            }
            catch
            {
                return "en-US";
            }
        }

        /// <summary>
        /// True whenever the key opens, whether or not a Lang value exists, because GetValue with a
        /// default does not throw for a missing value. A missing key makes OpenSubKey return null
        /// and the GetValue call throw, giving false.
        /// </summary>
        internal bool TestExistanceLangRegistryKeyValue()
        {
            try
            {
                string reg_hkey = @"Software\" + set64BitPath() + "MellaDor\\HPActiveSupport\\HPHC";
                string checkLang = (string)Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_hkey).GetValue("Lang", "");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Maps a language name to a full culture name by its first two letters. Catalan, Basque
        /// and Galician map to es-ES, the Norwegian codes to nb-NO, and unlisted prefixes to en-US.
        /// The region checks in the pt and zh branches compare against lowercase literals, and
        /// empty input returns en-US.
        /// </summary>
        private string getCultName(string strName)
        {
            if (strName != "")
            {
                switch (strName.Substring(0, 2))
                {
                    case "ar":
                        {
                            return "ar-SA";
                        }
                    case "bg":
                        {
                            return "bg-BG";
                        }
                    case "ca":
                        {
                            return "es-ES";
                        }
                    case "cs":
                        {
                            return "cs-CZ";
                        }
                    case "da":
                        {
                            return "da-DK";
                        }
                    case "de":
                        {
                            return "de-DE";
                        }
                    case "el":
                        {
                            return "el-GR";
                        }
                    case "en":
                        {
                            return "en-US";
                        }
                    case "et":
                        {
                            return "et-EE";
                        }
                    case "eu":
                        {
                            return "es-ES";
                        }
                    case "fi":
                        {
                            return "fi-FI";
                        }
                    case "fr":
                        {
                            return "fr-FR";
                        }
                    case "gl":
                        {
                            return "es-ES";
                        }
                    case "he":
                        {
                            return "he-IL";
                        }
                    case "hr":
                        {
                            return "hr-HR";
                        }
                    case "hu":
                        {
                            return "hu-HU";
                        }
                    case "it":
                        {
                            return "it-IT";
                        }
                    case "ja":
                        {
                            return "ja-JP";
                        }
                    case "ko":
                        {
                            return "ko-KR";
                        }
                    case "lt":
                        {
                            return "lt-LT";
                        }
                    case "lv":
                        {
                            return "lv-LV";
                        }
                    case "nb":
                        {
                            return "nb-NO";
                        }
                    case "nl":
                        {
                            return "nl-NL";
                        }
                    case "no":
                        {
                            return "nb-NO";
                        }
                    case "nn":
                        {
                            return "nb-NO";
                        }
                    case "pl":
                        {
                            return "pl-PL";
                        }
                    case "pt":
                        {
                            if (strName == "pt-br")
                            {
                                return "pt-BR";
                            }
                            return "pt-PT";
                        }
                    case "ro":
                        {
                            return "ro-RO";
                        }
                    case "ru":
                        {
                            return "ru-RU";
                        }
                    case "sk":
                        {
                            return "sk-SK";
                        }
                    case "sl":
                        {
                            return "sl-SI";
                        }
                    case "sr":
                        {
                            return "sr-BA";
                        }
                    case "es":
                        {
                            return "es-ES";
                        }
                    case "sv":
                        {
                            return "sv-SE";
                        }
                    case "th":
                        {
                            return "th-TH";
                        }
                    case "tr":
                        {
                            return "tr-TR";
                        }
                    case "uk":
                        {
                            return "uk-UA";
                        }
                    case "zh":
                        {
                            // Chinese names that match none of the three listed regions default to
                            // zh-CN.
                            if (strName == "zh-cn")
                            {
                                return "zh-CN";
                            }
                            if (strName == "zh-hk")
                            {
                                return "zh-HK";
                            }
                            if (strName == "zh-tw")
                            {
                                return "zh-TW";
                            }
                            return "zh-CN";
                        }
                    default:
                        {
                            return "en-US";
                        }
                }
            }
            return "en-US";
        }


        /// <summary>
        /// Returns the test_lang value, or the string "False" when the value or the key is missing;
        /// getAslLanguage treats anything other than false as a language name.
        /// </summary>
        internal string getTestModeLanguage()
        {
            try
            {
                string reg_hkey = @"Software\" + set64BitPath() + "MellaDor\\HPActiveSupport\\HPHC";
                return (string)Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_hkey).GetValue("test_lang", "False");
            }
            catch
            {
                return "False";
            }
        }
        /// <summary>
        /// Compares against the lowercase two-letter code from getCountry, so the literal must stay
        /// lowercase.
        /// </summary>
        internal bool isUS()
        {
            string country = getCountry();
            if (country == "us")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True for the United States, Canada and the listed European countries; getCountry
        /// lowercases both of its sources, so all literals here are lowercase.
        /// </summary>
        internal bool isUS_EMEA_CA()
        {
            string country = getCountry();
            if (country == "us" || country == "fr" || country == "gb"
            || country == "ie" || country == "at" || country == "be" || country == "de" || country == "dk" || country == "es"
                || country == "fi" || country == "it" || country == "nl" || country == "pl" || country == "pt" || country == "se"
                || country == "ch" || country == "no" || country == "ca" )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Prefers the Country value stored under the framework key, lowercased, so a stored "GB"
        /// gives "gb". A missing key, a null value or an empty value falls back to the OS region
        /// setting.
        /// </summary>
        internal string getCountry()
        {
            try
            {
                string reg_hkey = @"Software\" + set64BitPath() + "MellaDor\\HPActiveSupport\\HPSF";
                string country = (string)Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_hkey).GetValue("Country");
                if (country != null && country != "")
                    return country.ToLower();
                else
                    return getCountryFromControlPanel();
            }
            catch
            {
                return getCountryFromControlPanel();
            }
        }

        /// <summary>
        /// Uses the current region setting from the OS, not the UI language; for example, a United
        /// Kingdom region gives "gb".
        /// </summary>
        private string getCountryFromControlPanel()
        {
            return System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName.ToLower();
        }


        /// <summary>
        /// Converts the shared "results" array into BatteryData, sends it through the reporting
        /// library with the caller's code lc, and then writes the internal log through logOnly.
        /// Null entries are skipped without advancing i, so the array sent can end with null slots.
        /// A conversion that fails inside getBatteryDataObject stores null in its slot. A null or
        /// empty results array sends nothing and skips logging.
        /// </summary>
        internal void logAndReport(int lc)
        {
            try
            {
                BCResults[] res = (BCResults[])Application.Current.Properties["results"];
                Reporting x = new HP.SupportFramework.HPSFReporting.Reporting();
                // Version and reporting name come from application properties; missing entries
                // become null rather than throwing, since a null cast to string succeeds.
                x.ProductVersion = (string)Application.Current.Properties["version"];
                x.BCNameOverride = (string)Application.Current.Properties["reportingName"];
                if (res != null && res.Length > 0)
                {
                    BatteryData[] bD;
                    bD = new BatteryData[res.Length];
                    int i = 0;
                    foreach (BCResults w in res)
                    {
                        if (w != null)
                        {
                            try
                            {
                                BatteryData batteryDataObj = getBatteryDataObject(w);
                                bD[i] = batteryDataObj;
                                ++i;

                            }
                            catch
                            {
                            }

                        }
                    }
                    // logOnly runs only after sendReport returns normally; if sending throws, the
                    // outer catch skips logging as well.
                    x.sendReport(bD, lc);
                    logOnly();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Follows the same collection pattern as logAndReport, but builds internalBatteryData for
        /// BCLogging and sets no reporting name; it needs the "results" property to be set first.
        /// </summary>
        internal void logOnly()
        {
            try
            {
                BCResults[] res = (BCResults[])Application.Current.Properties["results"];
                BCLogging x = new BCLogging();
                x.ProductVersion = (string)Application.Current.Properties["version"];
                if (res != null && res.Length > 0)
                {
                    internalBatteryData[] bD;
                    bD = new internalBatteryData[res.Length];
                    int i = 0;
                    foreach (BCResults w in res)
                    {
                        if (w != null)
                        {
                            try
                            {
                                internalBatteryData batteryDataObj = getInternalBatteryDataObject(w);
                                bD[i] = batteryDataObj;
                                ++i;

                            }
                            catch
                            {
                            }

                        }
                    }
                    x.logBCData(bD);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Builds a fixed element path from the root through diagModule and _1 to TestResult with
        /// children _3 to _6. _3 holds the mapped result code, _4 the translated message, _5 a
        /// warranty ID or WID_EXPIRED, and _6 the property list. The file is saved under the common
        /// Temp folder and then copied to the support logs folder. Exceptions from the main save
        /// reach the caller; only the logs copy is guarded.
        /// </summary>
        internal void writeLegacyFile(BCResults res)
        {
            XmlDocument xDoc = new XmlDocument();
            XmlNode xNode;

            xNode = xDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xDoc.AppendChild(xNode);

            xNode = xDoc.CreateElement("HPDOM");
            xDoc.AppendChild(xNode);

            XmlNode diagModuleNode = xDoc.CreateElement("diagModule");
            xNode.AppendChild(diagModuleNode);

            XmlElement _1 = xDoc.CreateElement("_1");
            diagModuleNode.AppendChild(_1);

            XmlElement TestResult = xDoc.CreateElement("TestResult");
            _1.AppendChild(TestResult);

            XmlElement _3 = xDoc.CreateElement("_3");
            TestResult.AppendChild(_3);

            XmlElement _4 = xDoc.CreateElement("_4");
            TestResult.AppendChild(_4);

            XmlElement _5 = xDoc.CreateElement("_5");
            TestResult.AppendChild(_5);

            XmlElement _6 = xDoc.CreateElement("_6");
            TestResult.AppendChild(_6);

            _3.AppendChild(xDoc.CreateTextNode(mapResult(res.testResultCode)));
            _4.AppendChild(xDoc.CreateTextNode(getAPIMessage(res)));
            // inWarranty has to run before WarrantyStartDate is read below, because that call is
            // what sets wsd for this result.
            if (inWarranty(res) == false)
                _5.AppendChild(xDoc.CreateTextNode("WID_EXPIRED"));
            else
            {
                HPWarranty warranty = new HPWarranty();
                // The start date's year, month and day are cast to ushort for the warranty
                // library's ID call.
                _5.AppendChild(xDoc.CreateTextNode(warranty.getWarrantyID(1537, (ushort)WarrantyStartDate.Year, (ushort)WarrantyStartDate.Month, (ushort)WarrantyStartDate.Day)));
            }
            // getAPIPropertiesString returns null when any field it trims is null; that null
            // becomes an empty text node.
            string apiProperties = getAPIPropertiesString(res);
            if (apiProperties == null)
                apiProperties = "";
            _6.AppendChild(xDoc.CreateTextNode(apiProperties));
            // CreateDirectory does nothing when the folder already exists, so the Temp folder is
            // always present before the save.
            Directory.CreateDirectory(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\MellaDor\\HP Support Framework\\Resources\\Temp\\");
            xDoc.Save(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\MellaDor\\HP Support Framework\\Resources\\Temp\\batterycheckres.xml");

            writeToHPSALogs(xDoc);
        }

        /// <summary>
        /// Saves the same document as batterycheckres.xml in the Logs folder under the support
        /// install path. An empty install path makes this a path relative to the working directory,
        /// and any failure is ignored.
        /// </summary>
        public void writeToHPSALogs(XmlDocument xDoc)
        {
            try
            {
                string hpsapath = getHPSAPath() + "Logs\\";
                xDoc.Save(hpsapath + "batterycheckres.xml");
            }
            catch
            {
            }

        }

        /// <summary>
        /// Reduces a detailed result code to the value written into _3, returned as uppercase hex
        /// text. The OK and WEAK families share one value. Codes without a case, such as
        /// BLOWN_FUSE, NO_BATTERY and the 0x90 group, give -1, which format "X" renders as
        /// FFFFFFFF.
        /// </summary>
        private string mapResult(int result)
        {
            int returnVal = 0;
            switch (result)
            {
                case OK:
                case OK_NO_AC:
                case OK_MULTI_BATTERY:
                case OK_TEMP:
                case OK_DEEP_DISCHARGE:
                    returnVal = 0x6144;
                    break;

                case CALIBRATE:
                case CALIBRATE_NO_AC:
                case CALIBRATE_MULTI_BATTERY:
                case CALIBRATE_TEMP:
                case CALIBRATE_DEEP_DISCHARGE:
                    returnVal = 0x6147;
                    break;

                case WEAK:
                case WEAK_NO_AC:
                case WEAK_MULTI_BATTERY:
                case WEAK_TEMP:
                case WEAK_DEEP_DISCHARGE:
                    returnVal = 0x6144;
                    break;

                case BAD_CELL:
                    returnVal = 0x6148;
                    break;

                case BAD_DESIGN_VOLTAGE:
                    returnVal = 0x614E;
                    break;

                case OVERCHARGE_ALARM:
                    returnVal = 0x614D;
                    break;

                case NOT_CHARGING:
                    returnVal = 0x614F;
                    break;

                case CORRUPT_CAPACITY:
                    returnVal = 0x6151;
                    break;

                case TEMPERATURE_ALARM:
                    returnVal = 0x6149;
                    break;

                case VOLTAGE_OUT_OF_SPEC:
                    returnVal = 0x6150;
                    break;

                case VERY_WEAK:
                case VERY_WEAK_NO_AC:
                case VERY_WEAK_MULTI_BATTERY:
                case VERY_WEAK_TEMP:
                case VERY_WEAK_DEEP_DISCHARGE:
                    returnVal = 0x6152;
                    break;

                default:
                    returnVal = -1;
                    break;
            }
            return returnVal.ToString("X");
        }

        /// <summary>
        /// Picks the translated message for a result code. The very weak, weak and replace-type
        /// failures branch on inWarranty, which also refreshes wsd. The 0x90 group gets
        /// strMsgUnknown, and codes not listed get strMsgError.
        /// </summary>
        private string getAPIMessage(BCResults res)
        {
            switch (res.testResultCode)
            {
                case OK:
                    return getResourceTranslation("strMessageHealthInfo");

                case OK_NO_AC:
                    return getResourceTranslation("strMsgOKNoAC");

                case OK_DEEP_DISCHARGE:
                    return getResourceTranslation("strMsgOKDeep");

                case VERY_WEAK:
                case VERY_WEAK_NO_AC:
                case VERY_WEAK_MULTI_BATTERY:
                case VERY_WEAK_TEMP:
                case VERY_WEAK_DEEP_DISCHARGE:
                    if (inWarranty(res) == true)
                    {
                        return getResourceTranslation("strMsgVeryWeakInWarranty");
                    }
                    return getResourceTranslation("strMsgVeryWeakNotInWarranty");


                case BAD_CELL:
                case BAD_DESIGN_VOLTAGE:
                case OVERCHARGE_ALARM:
                case NOT_CHARGING:
                case CORRUPT_CAPACITY:
                case TEMPERATURE_ALARM:
                case VOLTAGE_OUT_OF_SPEC:
                case BLOWN_FUSE:
                    if (inWarranty(res) == true)
                    {
                        return getResourceTranslation("strMsgReplaceInWarranty");
                    }
                    return getResourceTranslation("strMsgReplaceOutOfWarranty");

                case CALIBRATE:
                case CALIBRATE_NO_AC:
                case CALIBRATE_MULTI_BATTERY:
                case CALIBRATE_TEMP:
                case CALIBRATE_DEEP_DISCHARGE:
                    return getResourceTranslation("strMsgCalibrate");

                case WEAK:
                case WEAK_NO_AC:
                case WEAK_MULTI_BATTERY:
                case WEAK_TEMP:
                case WEAK_DEEP_DISCHARGE:
                    if (inWarranty(res) == true)
                    {
                        return getResourceTranslation("strMsgWeakInWarranty");
                    }
                    return getResourceTranslation("strMsgWeakNotInWarranty");

                case NO_BATTERY:
                    return getResourceTranslation("strMsgNoBatteryPrimary");

                case INVALID_DATA:
                case BATTERY_NOT_COMMUNICATING:
                case BATTERY_BUSY:
                case BATTERY_TEST_FAIL:
                case BATTERY_UI_FAIL:
                case NO_CHARGE:
                    return getResourceTranslation("strMsgUnknown");

                case OK_TEMP:
                    return getResourceTranslation("strMsgOKTemp");
                case OK_MULTI_BATTERY:
                    return getResourceTranslation("strMsgOKMulti");

                default:
                    return getResourceTranslation("strMsgError");
            }
        }

        /// <summary>
        /// Builds a fixed-order key=value list joined by commas, with no comma after SubTable.
        /// String fields are trimmed, except the cell voltages and the serial number. Source, Table
        /// and SubTable are constants. Any exception, such as trimming a null field, returns null.
        /// </summary>
        private string getAPIPropertiesString(BCResults res)
        {
            string s = null;
            try
            {

                string s1 = "DesignCapacity=" + res.designCapacity.Trim() + ",";
                string s2 = "FullChargeCapacity=" + res.fullChargeCapacity.Trim() + ",";
                string s3 = "RemainingCapacity=" + res.remainingCapacity.Trim() + ",";
                string s4 = "MaxError=" + res.maxError.Trim() + ",";
                string s5 = "CycleCount=" + (res.cycleCount).ToString() + ",";
                string s6 = "Temperature=" + res.temperature.Trim() + ",";
                string s7 = "TerminalVoltage=" + res.voltage.Trim() + ",";
                string s8 = "Current=" + (res.current).ToString() + ",";
                string s9 = "DesignVoltage=" + res.designVoltage.Trim() + ",";
                string s10 = "BatteryManufactureName=" + res.manufacturerName.Trim() + ",";
                string s11 = "Status=" + (res.batteryStatus).ToString() + ",";
                string s12 = "CellVoltage1=" + res.cellVoltage1 + ",";
                string s13 = "CellVoltage2=" + res.cellVoltage2 + ",";
                string s14 = "CellVoltage3=" + res.cellVoltage3 + ",";
                string s15 = "CellVoltage4=" + res.cellVoltage4 + ",";
                string s16 = "BatteryACPower=0,";
                // BatteryACPower becomes 1 only when acPowerOn equals "true" ignoring case; any
                // other text gives 0, and a null value throws into the catch.
                if (res.acPowerOn.ToLower() == "true")
                    s16 = "BatteryACPower=1,";
                // This count comes from batteryCount, while both data-object builders fill
                // BatterySupportedCount from systemBatterySupport.
                string s17 = "BatterySupportedCount=" + (res.batteryCount).ToString() + ",";
                string s18 = "SerialNumber=" + res.serialNumber + ",";
                string s19 = "Source=1,";
                string s20 = "Table=0,";
                string s21 = "SubTable=0";
                s = s1 + s2 + s3 + s4 + s5 + s6 + s7 + s8 + s9 + s10 + s11 + s12 + s13 + s14 + s15 + s16 + s17 + s18 + s19 + s20 + s21;
            }
            catch
            {
            }
            return s;
        }

        /// <summary>
        /// Removes Battery.xml and batterycheckres.xml from the Temp folder. File.Delete does not
        /// throw for a missing file, but if the first delete throws, the second file stays in
        /// place.
        /// </summary>
        internal void deleteTestFile()
        {
            try
            {
                File.Delete(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\MellaDor\\HP Support Framework\\Resources\\Temp\\Battery.xml");
                string batterycheckpath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\MellaDor\\HP Support Framework\\Resources\\Temp\\batterycheckres.xml";
                File.Delete(batterycheckpath);
            }
            catch (System.Exception)
            { }
        }
        /// <summary>
        /// Reads power-control support and the current peak shift mode through hpCasl.Command. It
        /// returns true only when the feature is supported and the mode is not 11. Unsupported
        /// hardware, a null mode that fails the unboxing cast, or any other error returns false.
        /// </summary>
        internal bool checkPeakShiftMode()
        {
            try
            {
                object boolResult = false;
                object meMode = null;
                hpCasl.Command.Get("Feature.PowerControl.Supported", ref boolResult);
                hpCasl.Command.Get("PowerControl.PeakShift", ref meMode);
                if ((bool)boolResult)
                {
                    int x = (int)meMode;
                    if (x == 11)
                    {//SF DmiNr MEPM_MODE_BC_MODE_INDEX = 11 (0x0B)
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies Battery.xml to PRITEVELObjectFile.xml, replacing any older copy, and then adds
        /// InWarranty elements to the copy; it does nothing when the source file is missing.
        /// </summary>
        internal void createObjectAPIFile()
        {
            try
            {
                string p = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\MellaDor\\HP Support Framework\\Resources\\Temp\\";
                string sourceFile = p + "Battery.xml";
                string destinationFile = p + "PRITEVELObjectFile.xml";
                if (File.Exists(sourceFile))
                {
                    if (File.Exists(destinationFile))
                    {
                        File.Delete(destinationFile);
                    }
                    File.Copy(sourceFile, destinationFile);
                    GetInWarrantyData(destinationFile);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Deletes the object file written by createObjectAPIFile, if it exists; errors are
        /// ignored.
        /// </summary>
        internal void deleteObjectAPIFile()
        {
            try
            {
                string p = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\MellaDor\\HP Support Framework\\Resources\\Temp\\";
                string destinationFile = p + "PRITEVELObjectFile.xml";
                if (File.Exists(destinationFile))
                {
                    File.Delete(destinationFile);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// For each slot i of the shared results array, appends an InWarranty element holding
        /// "True" or "False" under the result element whose instance attribute equals i. Null slots
        /// still advance i but write nothing, and each addXMLNode call reloads and saves the whole
        /// file.
        /// </summary>
        internal void GetInWarrantyData(string strObjectAPIFilePath)
        {
            try
            {
                BCResults[] res = (BCResults[])Application.Current.Properties["results"];
                if (res != null && res.Length > 0)
                {
                    int i = 0;
                    foreach (BCResults w in res)
                    {
                        string strInWarranty = "NA";
                        if (w != null)
                        {
                            try
                            {
                                strInWarranty = inWarranty(w).ToString();
                                addXMLNode(strObjectAPIFilePath, "BatteryTest/result[@instance='" + i.ToString() + "']", "InWarranty", strInWarranty);
                            }
                            catch
                            {
                                addXMLNode(strObjectAPIFilePath, "BatteryTest/result[@instance='" + i.ToString() + "']", "InWarranty", "NA");
                            }
                        }
                        ++i;
                    }
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Loads the file and appends a new element with the given name and text under the first
        /// node matching the XPath. It then saves the file and adds a full-control rule for the
        /// built-in Users group. When nothing matches, AppendChild on null throws, so the file is
        /// not saved and the permission step is skipped.
        /// </summary>
        internal void addXMLNode(string strXMLFilePath, string strXPathExpression, string strXMLNodeName, string strXMLNodeValue)
        {
            try
            {
                string strXmlFile = strXMLFilePath;
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(strXmlFile);
                XmlNode xNode = doc.SelectSingleNode(strXPathExpression);
                XmlNode ch = doc.CreateNode(XmlNodeType.Element, strXMLNodeName, null);
                ch.InnerText = strXMLNodeValue;
                xNode.AppendChild(ch);
                doc.Save(strXmlFile);
                AddFileSecurity(strXmlFile, FileSystemRights.FullControl, AccessControlType.Allow);
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Adds one allow or deny rule for the built-in Users group with the given rights, keeping
        /// the rules already on the file; a missing file skips the change, and access errors are
        /// ignored.
        /// </summary>
        internal void AddFileSecurity(string FileName, FileSystemRights Rights, AccessControlType ControlType)
        {
            try
            {
                if (File.Exists(FileName))
                {
                    FileInfo fInfo = new FileInfo(FileName);
                    var usersIdentity = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                    FileSecurity fSecurity = fInfo.GetAccessControl();
                    fSecurity.AddAccessRule(new FileSystemAccessRule(usersIdentity, Rights, ControlType));
                    fInfo.SetAccessControl(fSecurity);
                }
            }
            catch { }
        }
    }


}
