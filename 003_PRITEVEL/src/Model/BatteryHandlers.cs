/*
 * Turns loaded battery test results and the live power status of the operating system into UI
 * state. A static csSettings is shared by every static member and replaced by each constructor
 * call; GetBatteryChargeStatus creates one if none is set. setHealthStatus picks the result for
 * device instance 0, and for instance 1 when two devices are supported, writes the legacy file,
 * sets charge visibility and wraps each result in a Battery. SetAdvanceMode stores the chosen mode
 * in application properties and in a flag file under the program data path.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Forms;

namespace PRITEVEL.Model
{
    class BatteryHandlers
    {
        /// <summary>
        /// Static, so the most recent constructor call decides which settings every static method
        /// uses.
        /// </summary>
        static csSettings HCSettings;
        #region Hplibrary

        public BatteryHandlers(csSettings hcsettings)
        {
            HCSettings = hcsettings;
        }
        #region pwrapi
        /// <summary>
        /// Besides returning the label, stores the raw charge status and power line status in
        /// application properties.
        /// </summary>
        public static string GetBatteryChargeStatus()
        {
            if (HCSettings == null)
            {
                HCSettings = new csSettings();
            }

            BatteryChargeStatus batteryChargeStatus;
            System.Windows.Forms.PowerLineStatus powerLineStatus;
            // BatteryLifePercent is a 0 to 1 fraction, so it is scaled to a percentage; for
            // example 0.5 gives " (50%)".
            float remainingbatterypercent = SystemInformation.PowerStatus.BatteryLifePercent * 100.0f;
            string percentBattery = " (" + remainingbatterypercent.ToString() + "%)";
            string strDetails = "";

            batteryChargeStatus = SystemInformation.PowerStatus.BatteryChargeStatus;
            powerLineStatus = SystemInformation.PowerStatus.PowerLineStatus;
            System.Windows.Application.Current.Properties["currentBatteryChargeStatus"] = batteryChargeStatus;
            System.Windows.Application.Current.Properties["currentPowerLineStatus"] = powerLineStatus;

            // On AC power the flags are tested in order Charging, High, NoSystemBattery, so a
            // status with both High and Charging shows the charging text. Any line status other
            // than Online, including Unknown, falls to the discharging text.
            if (powerLineStatus == System.Windows.Forms.PowerLineStatus.Online)
            {
                if ((batteryChargeStatus & BatteryChargeStatus.Charging) == BatteryChargeStatus.Charging)
                {
                    strDetails = HCSettings.getResourceTranslation("strStatusCharging") + percentBattery;
                }
                else if ((batteryChargeStatus & BatteryChargeStatus.High) == BatteryChargeStatus.High)
                {
                    strDetails = HCSettings.getResourceTranslation("strStatusCharged") + percentBattery;
                }
                else if ((batteryChargeStatus & BatteryChargeStatus.NoSystemBattery) == BatteryChargeStatus.NoSystemBattery)
                {
                    strDetails = HCSettings.getResourceTranslation("strNoBattery");
                }
                else
                {
                    strDetails = HCSettings.getResourceTranslation("COMMON_Unknown");
                }
            }

            else
            {
                strDetails = HCSettings.getResourceTranslation("strStatusDischarging") + percentBattery;
            }

            return strDetails;
        }
        #endregion

        #endregion Hplibrary

        #region Setup
        /// <summary>
        /// The outer catch swallows any exception and returns whatever batteries were added before
        /// it.
        /// </summary>
        internal List<Battery> setHealthStatus()
        {
            List<Battery> batteryList = new List<Battery>();

            BCResults resultLegacy = null;

            try
            {
                //Take the legacy file from Battery 1 if it was tested, else take from Battery 2
                if (HCSettings.Results[0] != null && HCSettings.Results[0].deviceInstance == 0)
                    resultLegacy = HCSettings.Results[0];
                else if (HCSettings.Results[1] != null && HCSettings.Results[1].devicesSupported == 2 && HCSettings.Results[1].deviceInstance == 0)
                    resultLegacy = HCSettings.Results[1];

                // Runs even when no result was chosen, in which case resultLegacy is null here.
                HCSettings.writeLegacyFile(resultLegacy);

                //Is charge still possible
                SetChargeVisibility();

                // The second argument is the battery's position on screen: 1 here, 2 for the
                // second battery.
                Battery battery = new Battery(resultLegacy, 1, HCSettings);

                if (battery != null)
                    batteryList.Add(battery);

                #region Result2 if batteries is 2 in each xml file
                try
                {
                    // If no result was chosen above, reading devicesSupported throws and the inner
                    // catch leaves the list with only the first battery.
                    if (resultLegacy.devicesSupported == 2)
                    {
                        resultLegacy = null;

                        //Take the legacy file from Battery 1 if it was tested, else take from Battery 2
                        if (HCSettings.Results[0] != null && HCSettings.Results[0].deviceInstance == 1)
                            resultLegacy = HCSettings.Results[0];
                        else if (HCSettings.Results[1] != null && HCSettings.Results[1].devicesSupported == 2 && HCSettings.Results[1].deviceInstance == 1)
                            resultLegacy = HCSettings.Results[1];

                        Battery battery2 = new Battery(resultLegacy, 2, HCSettings);
                        if (battery2 != null)
                            batteryList.Add(battery2);
                    }
                }
                catch { }
                #endregion

            }
            catch { }

            return batteryList;

        }
        #endregion Setup

        /// <summary>
        /// The file name is appended directly, so the program data path must already end with a
        /// separator. CreateDirectory does nothing if the folder exists, and bool.ToString writes
        /// "True" or "False".
        /// </summary>
        private static void setAdvancedFlag(bool value)
        {
            string advancedFlagFile = HCSettings.getProgDataPath();
            System.IO.Directory.CreateDirectory(advancedFlagFile);
            advancedFlagFile = advancedFlagFile + "modeFlag.txt";
            System.IO.File.WriteAllText(advancedFlagFile, value.ToString(), System.Text.Encoding.UTF8);
            AddFileSecurity(advancedFlagFile, FileSystemRights.FullControl, AccessControlType.Allow);
        }
        /// <summary>
        /// Adds an allow rule for the built-in Users group. A missing file, or any failure while
        /// reading or writing the access rules, is silently ignored.
        /// </summary>
        public static void AddFileSecurity(string FileName, FileSystemRights Rights, AccessControlType ControlType)
        {
            try
            {
                if (System.IO.File.Exists(FileName))
                {
                    System.IO.FileInfo info = new System.IO.FileInfo(FileName);
                    SecurityIdentifier securityIdentifier = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                    System.Security.AccessControl.FileSecurity fileSecurity = info.GetAccessControl();
                    fileSecurity.AddAccessRule(new FileSystemAccessRule(securityIdentifier, Rights, ControlType));
                    info.SetAccessControl(fileSecurity);
                }
            }
            catch { }
        }
        /// <summary>
        /// Does nothing while serviceMode is true. The cast throws if the key is missing or is not
        /// a bool. When turning the mode on, the file is written before the property is set, so a
        /// failed write leaves the property unchanged. When turning it off, the property is set
        /// first.
        /// </summary>
        public static void SetAdvanceMode(bool mode)
        {
            if (!(bool)System.Windows.Application.Current.Properties["serviceMode"])
            {
                if (!mode)
                {
                    System.Windows.Application.Current.Properties["advancedMode"] = false;
                    BatteryHandlers.setAdvancedFlag(false);
                }
                else
                {
                    setAdvancedFlag(true);
                    System.Windows.Application.Current.Properties["advancedMode"] = true;
                }
            }
        }
        /// <summary>
        /// With two supported devices, charging is shown only when exactly one battery qualifies.
        /// With any other count it is shown. Any exception collapses it.
        /// </summary>
        public static void SetChargeVisibility()
        {
            try
            {
                // A null Results[0] throws at the devicesSupported check and ends in the catch,
                // which collapses charging.
                var result = HCSettings.Results[0];
                if (result.devicesSupported == 2)
                {
                    bool chargeVisible_1 = false;
                    bool chargeVisible_2 = false;

                    if (result != null)
                    {
                        // A battery qualifies when its code is below NO_BATTERY, or is at least
                        // VERY_WEAK and below 128.
                        if (result.testResultCode < csSettings.NO_BATTERY || (result.testResultCode >= csSettings.VERY_WEAK && result.testResultCode < 128))
                        {
                            chargeVisible_1 = true;
                        }
                    }

                    result = HCSettings.Results[1];
                    if (result != null)
                    {
                        if (result.testResultCode < csSettings.NO_BATTERY || (result.testResultCode >= csSettings.VERY_WEAK && result.testResultCode < 128))
                        {
                            chargeVisible_2 = true;
                        }
                    }

                    // Exclusive-or: one qualifying battery gives Visible; two or none give
                    // Collapsed.
                    if ((chargeVisible_1 && !chargeVisible_2) || (!chargeVisible_1 && chargeVisible_2))
                        GlobalDataClass.ChargeVisibility = Visibility.Visible;
                    else
                        GlobalDataClass.ChargeVisibility = Visibility.Collapsed;
                }
                else
                {
                    GlobalDataClass.ChargeVisibility = Visibility.Visible;
                }
            }
            catch
            {
                GlobalDataClass.ChargeVisibility = Visibility.Collapsed;
            }
        }
    }
}
