// Stand-in for the firmware battery test engine: BatteryTest.exe RESULTSFILE writes one result per
// battery slot in the form PRITEVEL reads (r fields, 17 p values, 17 v values). The batteries can't be
// read here, so they come from the description file named by the environment variable
// BATTERYTEST_BATTERIES: <Batteries acPower="true"><Battery designCapacity="4000" fullChargeCapacity="3500"
// remainingCapacity="2000" cycleCount="120" serialNumber="12345 2020/05/14" .../></Batteries>, one Battery
// element a slot, an empty element for a slot with no battery. No description: one slot with no battery.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace BatteryTest
{
    internal class Program
    {
        private const int OK = 0x00;
        private const int WEAK = 0x30;
        private const int NO_BATTERY = 0x60;
        private const int VERY_WEAK = 0x70;

        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: BatteryTest.exe RESULTSFILE");
                return 2;
            }
            DateTime start = DateTime.Now;
            List<XmlElement> slots = new List<XmlElement>();
            bool acPower = true;
            string description = Environment.GetEnvironmentVariable("BATTERYTEST_BATTERIES");
            if (!String.IsNullOrEmpty(description))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(description);
                acPower = doc.DocumentElement.GetAttribute("acPower") != "false";
                foreach (XmlElement battery in doc.DocumentElement.SelectNodes("Battery"))
                    slots.Add(battery);
            }
            if (slots.Count == 0)
                slots.Add(null);

            XmlDocument results = new XmlDocument();
            XmlElement root = results.CreateElement("BatteryTest");
            results.AppendChild(root);
            for (int i = 0; i < slots.Count; i++)
            {
                XmlElement battery = slots[i];
                bool present = battery != null && battery.HasAttribute("designCapacity");
                double design = present ? number(battery, "designCapacity") : 0;
                double full = present ? number(battery, "fullChargeCapacity") : 0;
                double capacity = design > 0 ? Math.Round(full * 100 / design, 1) : 0;
                int code = !present ? NO_BATTERY : capacity >= 80 ? OK : capacity >= 50 ? WEAK : VERY_WEAK;

                XmlElement result = results.CreateElement("result");
                result.SetAttribute("instance", i.ToString());
                root.AppendChild(result);
                add(result, "r", start.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture), "Battery", slots.Count, present ? 1 : 0, i, code,
                    ((int)(DateTime.Now - start).TotalSeconds).ToString());
                add(result, "p", value(battery, "designCapacity"), value(battery, "fullChargeCapacity"), value(battery, "remainingCapacity"),
                    value(battery, "maxError"), value(battery, "cycleCount", "0"), value(battery, "temperature"), value(battery, "voltage"),
                    value(battery, "current", "0"), value(battery, "designVoltage"), value(battery, "status", "0"), value(battery, "cellVoltage1"),
                    value(battery, "cellVoltage2"), value(battery, "cellVoltage3"), value(battery, "cellVoltage4"), value(battery, "serialNumber"),
                    value(battery, "manufacturer"), value(battery, "ctNumber"));
                // The charge capacity is written in this machine's number format, the one PRITEVEL reads it in.
                add(result, "v", i + 1, value(battery, "warrantyType", "1"), value(battery, "calibration", "0"), slots.Count, slots.Count,
                    "true", acPower ? "true" : "false", "true", "true", capacity.ToString(), "false", "false",
                    (present && number(battery, "remainingCapacity") >= full) ? "true" : "false", "false", acPower ? "true" : "false", "true",
                    value(battery, "designCycleCount", "300"));
            }
            results.Save(args[0]);
            return 0;
        }

        private static void add(XmlElement result, string name, params object[] values)
        {
            foreach (object v in values)
            {
                XmlElement element = result.OwnerDocument.CreateElement(name);
                string text = Convert.ToString(v, CultureInfo.InvariantCulture);
                if (text != "")
                    element.InnerText = text;
                result.AppendChild(element);
            }
        }

        private static string value(XmlElement battery, string name, string absent = "")
        {
            return battery != null && battery.HasAttribute(name) ? battery.GetAttribute(name) : absent;
        }

        private static double number(XmlElement battery, string name)
        {
            return Double.Parse(value(battery, name, "0"), CultureInfo.InvariantCulture);
        }
    }
}
