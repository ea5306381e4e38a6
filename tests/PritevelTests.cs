/*
 * Checks that csSettings reads battery results files into BCResults records, and that it derives
 * manufacture date and age from the serial number. Files come either from XML built here and
 * loaded through a throwaway folder, or from running BatteryTest.exe under the thread's culture
 * and reading its output back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using PRITEVEL;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Mono has no WPF: only what loads without WPF types runs here, the results file reader and
    /// the battery's dates, with files the tests write and one that the BatteryTest stand-in wrote.
    /// </summary>
    public class PritevelTests
    {
        /// <summary>
        /// Builds one result element of the results file: seven r values, seventeen p values and
        /// seventeen v values. Only instance, code, current, serial and capacity vary, so the other
        /// asserted fields have the same value for every battery.
        /// </summary>
        private static string result(int instance, int code, string current, string serial, string capacity)
        {
            // The r values carry, in order, test date, device name and devices supported, then
            // instance and result code at the fifth and sixth places.
            string r = "<r>2024/05/01 10:00:00</r><r>Battery</r><r>2</r><r>2</r><r>" + instance + "</r><r>" + code + "</r><r>12</r>";
            // Design capacity is first, full charge second, cycle count fifth, current eighth,
            // serial fifteenth and the CT number last, as the asserts below read them.
            string[] p = { "4000", "3600", "1800", "1", "150", "2980", "12100", current, "11100", "4", "4100", "4050", "4000", "3990", serial, "Maker", "CT" + instance };
            // The first v value is instance + 1, which the asserts read as batteryNumber, and the
            // tenth is the charge capacity; the last, 300, is the design cycle count.
            string[] v = { (instance + 1).ToString(), "1", "2", "2", "2", "true", "true", "true", "true", capacity, "false", "false", "false", "false", "true", "true", "300" };
            string xml = "<result instance='" + instance + "'>" + r;
            foreach (string value in p)
                xml += "<p>" + value + "</p>";
            foreach (string value in v)
                xml += "<v>" + value + "</v>";
            return xml + "</result>";
        }

        private static csSettings load(string xml)
        {
            // Each load gets its own folder, so tests never read one another's file.
            string file = Path.Combine(MonoRun.TempFolder(), "Battery.xml");
            File.WriteAllText(file, xml);
            csSettings settings = new csSettings();
            settings.loadTestResultsXml(file);
            // The folder is removed once loading returns, so the returned settings cannot depend
            // on the file still existing.
            Directory.Delete(Path.GetDirectoryName(file), true);
            return settings;
        }

        [Fact]
        public void ResultsFileWithTwoBatteries()
        {
            // The two serials use the year-first and month-first date forms, and the second
            // capacity has a fraction to check decimal parsing.
            csSettings settings = load("<BatteryTest>" + result(0, 0, "65535", "11111 2019/07/04", "90") + result(1, 48, "65000", "22222 07/04/2019", "72.5") + "</BatteryTest>");
            BCResults first = settings.Results[0];
            BCResults second = settings.Results[1];

            Assert.Equal("2024/05/01 10:00:00", first.testDate);
            Assert.Equal("Battery", first.deviceName);
            Assert.Equal(2, first.devicesSupported);
            Assert.Equal(0, first.deviceInstance);
            Assert.Equal(0, first.testResultCode);
            Assert.Equal("4000", first.designCapacity);
            Assert.Equal("3600", first.fullChargeCapacity);
            Assert.Equal(150, first.cycleCount);
            Assert.Equal(4, first.batteryStatus);
            Assert.Equal("11111 2019/07/04", first.serialNumber);
            Assert.Equal("CT0", first.batteryCTNumber);
            Assert.Equal(1, first.batteryNumber);
            Assert.Equal(2, first.calibration);
            Assert.Equal(90.0, first.chargeCapacity);
            Assert.Equal("true", first.acPowerOn);
            Assert.Equal(300, first.DesignCycleCount);
            // A 16-bit current reading wraps at 65536.
            Assert.Equal(-1, first.current);

            Assert.Equal(1, second.deviceInstance);
            Assert.Equal(48, second.testResultCode);
            Assert.Equal(2, second.batteryNumber);
            Assert.Equal(72.5, second.chargeCapacity);
            // 65000 read as a signed 16-bit value is 65000 − 65536 = −536.
            Assert.Equal(-536, second.current);
        }

        [Fact]
        public void ManufactureDateAndAgeFromBothSerialForms()
        {
            csSettings settings = new csSettings();
            BCResults yearFirst = new BCResults { serialNumber = "11111 2019/07/04" };
            BCResults monthFirst = new BCResults { serialNumber = "22222 07/04/2019" };
            // A serial with no date part checks the fallback values rather than an exception.
            BCResults noDate = new BCResults { serialNumber = "33333" };

            Assert.Equal(new DateTime(2019, 7, 4), settings.getBatteryManufactureDate(yearFirst));
            Assert.Equal(new DateTime(2019, 7, 4), settings.getBatteryManufactureDate(monthFirst));
            Assert.Equal((DateTime.Now - new DateTime(2019, 7, 4)).Days, settings.getBatteryAge(monthFirst));
            // DateTime(1, 1, 1) is DateTime's default value, and an age of −1 marks that no date
            // was found.
            Assert.Equal(new DateTime(1, 1, 1), settings.getBatteryManufactureDate(noDate));
            Assert.Equal(-1, settings.getBatteryAge(noDate));
        }

        /// <summary>
        /// The engine writes the charge capacity in the number format of the machine, which is
        /// the one PRITEVEL reads it in: "." or ",".
        /// </summary>
        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")]
        public void ResultsWrittenByTheTestEngineReadBack(string culture)
        {
            // Description and results files share one temporary folder, which the finally block
            // deletes.
            string folder = MonoRun.TempFolder();
            string description = Path.Combine(folder, "batteries.xml");
            // The second, attribute-less Battery gives the engine an empty slot for instance 1.
            File.WriteAllText(description, "<Batteries><Battery designCapacity='4000' fullChargeCapacity='1812' remainingCapacity='900' cycleCount='610' current='64536' serialNumber='44444 2018/01/02' /><Battery /></Batteries>");
            string results = Path.Combine(folder, "Battery.xml");
            CultureInfo machineCulture = Thread.CurrentThread.CurrentCulture;
            // PRITEVEL parses with the thread culture, so under de-DE it must read "45,3" as the
            // engine writes it; the old culture is kept to restore later.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                // BATTERYTEST_BATTERIES points the engine at the description, and LC_ALL, as
                // de_DE.UTF-8 for example, gives the child process the same culture.
                Dictionary<string, string> environment = new Dictionary<string, string> { { "BATTERYTEST_BATTERIES", description }, { "LC_ALL", culture.Replace('-', '_') + ".UTF-8" } };
                Assert.Equal(0, MonoRun.Run(MonoRun.Exe("BatteryTest.exe"), "\"" + results + "\"", environment));
                csSettings settings = new csSettings();
                settings.loadTestResultsXml(results);

                Assert.Equal(2, settings.Results[0].devicesSupported);
                Assert.Equal(0x70, settings.Results[0].testResultCode); // 45.3 % of design: very weak
                // 45.3 matches 1812 full charge against 4000 design capacity, and holds only if
                // both sides use the same decimal separator.
                Assert.Equal(45.3, settings.Results[0].chargeCapacity);
                Assert.Equal(610, settings.Results[0].cycleCount);
                // 64536 − 65536 = −1000, the same 16-bit wrap as in the handwritten file.
                Assert.Equal(-1000, settings.Results[0].current);
                Assert.Equal(new DateTime(2018, 1, 2), settings.getBatteryManufactureDate(settings.Results[0]));
                Assert.Equal(1, settings.Results[1].deviceInstance);
                Assert.Equal(0x60, settings.Results[1].testResultCode); // empty slot: no battery
            }
            finally
            {
                // Restoring the culture first keeps a failed assert from leaving de-DE on the
                // thread for later tests.
                Thread.CurrentThread.CurrentCulture = machineCulture;
                Directory.Delete(folder, true);
            }
        }
    }
}
