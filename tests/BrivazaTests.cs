/*
 * Runs BRIVAZA.exe as a child process for each test and checks what it leaves behind. That is the
 * War entries of warLog.xml under the redirected local data folder, the per-unit values under the
 * HKLM warranty key and the kept reply files named after the serial. xUnit makes a new instance
 * per test, so the constructor gives each test a fresh folder, its own records file and its own
 * child environment. Dispose removes the opt-in key, the warranty key and the folder. A test sets
 * the opt-in when the service is to be asked, calls run, then reads results through log and
 * unitValue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// BRIVAZA.exe run under mono for the modes that work here (/s, /f), with its own local
    /// application data folder, an opt-in in HKCU and the entitlement records of the ES stand-in.
    /// </summary>
    public class BrivazaTests : IDisposable
    {
        /// <summary>
        /// Per-unit values sit in a subkey named by serial number, which is where unitValue reads
        /// them.
        /// </summary>
        private const string WarrantyKey = @"Software\Wow6432Node\MellaDor\HPActiveSupport\HPSF\Warranty";
        /// <summary>
        /// The HKCU key whose Optin or OptinOnce value optIn sets to 1; without either, the service
        /// is not asked.
        /// </summary>
        private const string OptinKey = @"Software\MellaDor\HPSF\Warranty";
        private const string Records = @"<Units>
  <Unit SerialNumber='CND0001' ProductNumber='P1#ABA'>
    <CombinedUnitEntitlement>
      <OverallWarrantyStartDate>2024-03-01</OverallWarrantyStartDate>
      <OverallWarrantyEndDate>2099-02-28</OverallWarrantyEndDate>
      <OverallContractEndDate>2100-02-28</OverallContractEndDate>
      <ActiveContractEntitlement>true</ActiveContractEntitlement>
      <Contract><SvcProductType>HS</SvcProductType></Contract>
    </CombinedUnitEntitlement>
  </Unit>
  <Unit SerialNumber='CND0002' ProductNumber='P2#ABA'>
    <CombinedUnitEntitlement>
      <OverallWarrantyStartDate>2010-01-05</OverallWarrantyStartDate>
      <OverallWarrantyEndDate>2011-01-04</OverallWarrantyEndDate>
    </CombinedUnitEntitlement>
  </Unit>
</Units>";

        private readonly string folder = MonoRun.TempFolder();
        private readonly string warranty;
        /// <summary>
        /// Environment for the child process only; a test may change an entry before calling run,
        /// as the unreachable-service test does.
        /// </summary>
        private readonly Dictionary<string, string> env = new Dictionary<string, string>();

        public BrivazaTests()
        {
            // Where the tests expect warLog.xml and kept replies: under the folder given as
            // XDG_DATA_HOME, which mono uses as the local application data folder.
            warranty = Path.Combine(folder, "MellaDor", "HP Support Framework", "Warranty");
            File.WriteAllText(Path.Combine(folder, "records.xml"), Records);
            env["XDG_DATA_HOME"] = folder;
            env["HPSF_ES_RECORDS"] = Path.Combine(folder, "records.xml");
        }

        public void Dispose()
        {
            // With false, keys that a test never made raise no error.
            Registry.CurrentUser.DeleteSubKeyTree(OptinKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(WarrantyKey, false);
            Directory.Delete(folder, true);
        }

        private static void optIn(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(OptinKey))
                key.SetValue(name, "1");
        }

        private int run(string arguments)
        {
            // Starts BRIVAZA.exe with this test's environment; every test here expects 0 back.
            return MonoRun.Run(MonoRun.Exe("BRIVAZA.exe"), arguments, env);
        }

        /// <summary>
        /// Each War entry of warLog.xml as its attributes by name.
        /// </summary>
        private List<Dictionary<string, string>> log()
        {
            // Entries keep file order, so index 0 is the first War written. A repeated attribute
            // name keeps its last value, and an attribute element lacking name or value throws.
            List<Dictionary<string, string>> entries = new List<Dictionary<string, string>>();
            XmlDocument doc = new XmlDocument();
            // Throws if no warLog.xml was written; tests that expect none check File.Exists
            // instead.
            doc.Load(Path.Combine(warranty, "warLog.xml"));
            foreach (XmlNode war in doc.SelectNodes("/Warranty/War"))
            {
                Dictionary<string, string> entry = new Dictionary<string, string>();
                foreach (XmlNode attribute in war.SelectNodes("attribute"))
                    entry[attribute.Attributes["name"].Value] = attribute.Attributes["value"].Value;
                entries.Add(entry);
            }
            return entries;
        }

        private static string unitValue(string serial, string name)
        {
            // A missing unit subkey makes OpenSubKey return null and this line throw; a value that
            // is not a string makes the cast throw.
            return (string)Registry.LocalMachine.OpenSubKey(WarrantyKey + @"\" + serial).GetValue(name);
        }

        [Fact]
        public void GivenUnitAsksTheServiceOnceADayAndKeepsItsDates()
        {
            // Expected on a first run with Optin for CND0001: LastCheck 3, status 1 and the
            // record's dates as yyyyMMdd. Also CED 21000228 from the contract, WSD_Source 3 and
            // today's date as User_Check_Date.
            optIn("Optin");
            Assert.Equal(0, run("/s CND0001:P1#ABA"));

            Dictionary<string, string> entry = log()[0];
            Assert.Equal("CND0001", entry["SerialNumber"]);
            Assert.Equal("P1#ABA", entry["ProductNumber"]);
            Assert.Equal("3", entry["LastCheck"]);
            Assert.Equal("1", entry["WarrantyStatus"]);
            Assert.Equal("20240301", entry["WarrantyStartDate"]);
            Assert.Equal("20990228", entry["WarrantyEndDate"]);
            Assert.Equal("20240301", unitValue("CND0001", "WSD"));
            Assert.Equal("20990228", unitValue("CND0001", "WED"));
            Assert.Equal("21000228", unitValue("CND0001", "CED"));
            Assert.Equal("3", unitValue("CND0001", "WSD_Source"));
            Assert.Equal("1", unitValue("CND0001", "HPEWS_Status"));
            Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), unitValue("CND0001", "User_Check_Date"));

            // The same day the kept reply answers: the service is not asked again.
            File.Delete(env["HPSF_ES_RECORDS"]);
            Assert.Equal(0, run("/s CND0001:P1#ABA"));
            // The second run appends a second War entry; its LastCheck of 4 marks the answer as
            // taken from the reply kept by the first run.
            entry = log()[1];
            Assert.Equal("4", entry["LastCheck"]);
            Assert.Equal("20240301", entry["WarrantyStartDate"]);
            Assert.Equal("20990228", entry["WarrantyEndDate"]);
        }

        [Fact]
        public void ExpiredWarrantyHasStatusZeroAndNoContractDate()
        {
            optIn("Optin");
            Assert.Equal(0, run("/s CND0002:P2#ABA"));
            // CND0002's warranty ended in 2011, so its status is 0; its record has no contract, so
            // CED is written as an empty string rather than left out.
            Assert.Equal("0", log()[0]["WarrantyStatus"]);
            Assert.Equal("", unitValue("CND0002", "CED"));
        }

        [Fact]
        public void UnknownUnitKeepsTheErrorReply()
        {
            optIn("Optin");
            Assert.Equal(0, run("/s CND9999:P9#ABA"));
            Assert.Equal("2", log()[0]["LastCheck"]);
            Assert.Equal("2", log()[0]["WarrantyStatus"]);
            Assert.Contains("ErrorMessage", File.ReadAllText(Path.Combine(warranty, "CND9999.xml")));
            Assert.Equal("0", unitValue("CND9999", "HPEWS_Status"));
        }

        [Fact]
        public void WithoutOptinTheServiceIsNotAsked()
        {
            // With no optIn call an entry is still written, with LastCheck 4 as in the kept-reply
            // case, but no reply file appears.
            Assert.Equal(0, run("/s CND0001:P1#ABA"));
            Assert.Equal("4", log()[0]["LastCheck"]);
            Assert.False(File.Exists(Path.Combine(warranty, "CND0001.xml")));
        }

        [Fact]
        public void OptinOnceIsUsedOnceAndCleared()
        {
            // OptinOnce lets this run ask the service (LastCheck 3), and afterwards the value is
            // expected to read 0.
            optIn("OptinOnce");
            Assert.Equal(0, run("/s CND0001:P1#ABA"));
            Assert.Equal("3", log()[0]["LastCheck"]);
            Assert.Equal("0", Registry.CurrentUser.OpenSubKey(OptinKey).GetValue("OptinOnce"));
        }

        [Fact]
        public void UnreachableServiceRecordsTheNetworkState()
        {
            optIn("Optin");
            env["HPSF_ES_RECORDS"] = Path.Combine(folder, "none.xml");
            Assert.Equal(0, run("/s CND0001:P1#ABA"));
            Assert.Equal(NetworkInterface.GetIsNetworkAvailable() ? "1" : "0", log()[0]["LastCheck"]);
            Assert.Equal("0", unitValue("CND0001", "HPEWS_Status"));
        }

        [Fact]
        public void FileModeLogsEachUnitAndSkipsShortLines()
        {
            optIn("Optin");
            string units = Path.Combine(folder, "units.txt");
            // Of five lines, the lone serial and the empty line are skipped, so three entries come
            // out in file order. The last is CND0009, which is in no record and so has status 2
            // and an empty end date.
            File.WriteAllLines(units, new[] { "CND0001 P1#ABA", "CND0003", "", "CND0002 P2#ABA", "CND0009 P9#ABA" });
            // The path is quoted so that a folder name with spaces stays one argument.
            Assert.Equal(0, run("/f \"" + units + "\""));
            List<Dictionary<string, string>> entries = log();
            Assert.Equal(3, entries.Count);
            Assert.Equal("CND0001", entries[0]["SerialNumber"]);
            Assert.Equal("20240301", entries[0]["WarrantyStartDate"]);
            Assert.Equal("CND0002", entries[1]["SerialNumber"]);
            Assert.Equal("20100105", entries[1]["WarrantyStartDate"]);
            Assert.Equal("CND0009", entries[2]["SerialNumber"]);
            Assert.Equal("2", entries[2]["WarrantyStatus"]);
            Assert.Equal("", entries[2]["WarrantyEndDate"]);
        }

        [Fact]
        public void GivenUnitWithoutProductNumberWritesNothing()
        {
            // A serial without a colon and product number creates no log file at all.
            Assert.Equal(0, run("/s CND0001"));
            Assert.False(File.Exists(Path.Combine(warranty, "warLog.xml")));
        }

        [Fact]
        public void FileModeWithAMissingFileWritesNothing()
        {
            // A units file that does not exist also leaves no log file, and the run still gives 0.
            Assert.Equal(0, run("/f \"" + Path.Combine(folder, "missing.txt") + "\""));
            Assert.False(File.Exists(Path.Combine(warranty, "warLog.xml")));
        }
    }
}
