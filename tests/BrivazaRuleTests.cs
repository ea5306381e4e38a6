/*
 * Checks two BRIVAZA rules in-process. Utilities.extractCED is fed hand-made EsReply strings. For
 * WSD.run, the test first plants three born-on sources: the hpCasl settings file, Born_On_Date in
 * the HKLM warranty key and the Windows install date. It then makes a WSD, runs it and reads the
 * chosen date back from WSD's static fields, the registry and the firmware store. Last, it removes
 * everything it planted.
 */
using System;
using System.IO;
using BRIVAZA;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules BRIVAZA's modes rest on where a mode can't reach them under mono: the contract end
    /// date rule, and the born-on-date rules of WSD.run for this PC.
    /// </summary>
    public class BrivazaRuleTests
    {
        /// <summary>
        /// Where the test puts Born_On_Date; the finally block deletes this whole tree, so no value
        /// is left for other tests.
        /// </summary>
        private const string WarrantyKey = @"Software\Wow6432Node\MellaDor\HPActiveSupport\HPSF\Warranty";
        /// <summary>
        /// Only the InstallDate value is written under this key and later removed; the key itself
        /// is left in place.
        /// </summary>
        private const string WindowsKey = @"Software\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// Wraps an entitlement fragment in a reply whose warranty end date is always 2016-01-31,
        /// so a case expecting 20160131 shows that the rule fell back to the warranty end date
        /// instead of a contract date.
        /// </summary>
        private static string reply(string entitlement)
        {
            return "<EsReply><CombinedUnitEntitlement><OverallWarrantyEndDate>2016-01-31</OverallWarrantyEndDate>" + entitlement + "</CombinedUnitEntitlement></EsReply>";
        }

        /// <summary>
        /// Expected, in order: an active HS contract gives its OverallContractEndDate as 20180131;
        /// the same contract inactive gives null; an active OS contract gives null; an HS contract
        /// with a care pack serial gives the warranty end date; a Standard warranty comment gives
        /// the warranty end date; a Refurbished unit comment gives null.
        /// </summary>
        [Theory]
        [InlineData("<ActiveContractEntitlement>true</ActiveContractEntitlement><Contract><SvcProductType>HS</SvcProductType></Contract><OverallContractEndDate>2018-01-31</OverallContractEndDate>", "20180131")]
        [InlineData("<ActiveContractEntitlement>false</ActiveContractEntitlement><Contract><SvcProductType>HS</SvcProductType></Contract><OverallContractEndDate>2018-01-31</OverallContractEndDate>", null)]
        [InlineData("<ActiveContractEntitlement>true</ActiveContractEntitlement><Contract><SvcProductType>OS</SvcProductType></Contract>", null)]
        [InlineData("<Contract><SvcProductType>HS</SvcProductType><HPCarePackSerialNumber>U1</HPCarePackSerialNumber></Contract>", "20160131")]
        [InlineData("<Warranty><WarrantyComment>Standard</WarrantyComment></Warranty>", "20160131")]
        [InlineData("<Warranty><WarrantyComment>Refurbished unit</WarrantyComment></Warranty>", null)]
        public void ContractEndDateRule(string entitlement, string expected)
        {
            Assert.Equal(expected, Utilities.extractCED(reply(entitlement)));
        }

        [Fact]
        public void ContractEndDateOfAReplyThatIsNoXmlIsNull()
        {
            // Input that is not XML is expected to give null, not an exception.
            Assert.Null(Utilities.extractCED("no reply"));
        }

        /// <summary>
        /// firmware: the firmware's BoD (null: not set); registry: Born_On_Date; windows: the install date.
        /// </summary>
        [Theory]
        [InlineData("2015-03-10", "20140101", "2016-01-01", "20140101")]
        [InlineData(null, "20160101", "2015-06-01", "20150601")]
        [InlineData("2013-02-02", "20140101", "2016-01-01", "20130202")]
        public void BornOnDateIsTheLowestValidDate(string firmware, string registry, string windows, string expected)
        {
            // The settings file goes in a fresh temporary folder, which the finally block deletes
            // through this path's directory.
            string store = Path.Combine(MonoRun.TempFolder(), "casl.txt");
            Environment.SetEnvironmentVariable(hpCasl.Command.SettingsVariable, store);
            // With firmware null no Diags.Warranty is written, as in case two, where the lower of
            // the registry's 20160101 and Windows' 2015-06-01 wins.
            if (firmware != null)
                hpCasl.Command.Set("Diags.Warranty", DateTime.Parse(firmware));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(WarrantyKey))
                key.SetValue("Born_On_Date", registry);
            // Noon UTC keeps the calendar day the same if the seconds are read back as local time
            // anywhere within twelve hours of UTC. For 2016-01-01 the DWORD is 16801 days times
            // 86400 plus 43200, which is 1451649600.
            DateTime installed = DateTime.Parse(windows + "T12:00:00Z").ToUniversalTime();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(WindowsKey))
                key.SetValue("InstallDate", (int)(installed - new DateTime(1970, 1, 1)).TotalSeconds, RegistryValueKind.DWord);
            try
            {
                // Made with an external serial, so that the WMI query is not run, then run for this PC.
                Utilities.isExternalSN = true;
                WSD wsd = new WSD();
                Utilities.isExternalSN = false;
                Utilities.serialRegKey = "";
                wsd.run();

                // The date must show in four places. These are WSD.bornOnDate,
                // WSD.warrantyStartDate, the registry value read by getRegBoD and the firmware
                // setting. So in case one the firmware's 2015-03-10 is expected to be replaced by
                // 20140101.
                Assert.Equal(expected, WSD.bornOnDate);
                Assert.Equal(expected, Utilities.getRegBoD());
                Assert.Equal(expected, WSD.warrantyStartDate);
                object value = null;
                Assert.Equal(hpCasl.ReturnCode.e_OK, hpCasl.Command.Get("Diags.Warranty", ref value));
                Assert.Equal(expected, ((DateTime)value).ToString("yyyyMMdd"));
            }
            finally
            {
                // Runs even when an assertion fails; clearing the variable returns hpCasl to its
                // no-firmware answer for later tests.
                Environment.SetEnvironmentVariable(hpCasl.Command.SettingsVariable, null);
                // With false, a key that is already gone raises no error.
                Registry.LocalMachine.DeleteSubKeyTree(WarrantyKey, false);
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(WindowsKey, true))
                    key.DeleteValue("InstallDate", false);
                // Removes the temporary folder together with the settings file in it.
                Directory.Delete(Path.GetDirectoryName(store), true);
            }
        }
    }
}
