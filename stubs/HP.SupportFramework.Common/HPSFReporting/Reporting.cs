// Stand-in for the host framework's reporting (HP.SupportFramework.HPSFReporting.Reporting and
// BCLogging). The host sends reports to its server, which can't be had here: the stand-in appends what
// it would send to %LocalAppData%\MellaDor\HP Support Framework\Reporting.log.
using System;
using System.IO;
using System.Text;

namespace HP.SupportFramework.HPSFReporting
{
    public class Reporting
    {
        public string ProductVersion { get; set; }
        public string BCNameOverride { get; set; }

        public void sendReport(BatteryData[] batteries, int launchContext)
        {
            ReportLog.write("BatteryReport " + BCNameOverride + " " + ProductVersion + " context=" + launchContext, batteries);
        }

        public void sendCustomerFeedback(int type, string launchPoint, int context)
        {
            ReportLog.write("CustomerFeedback type=" + type + " launch=" + launchPoint + " context=" + context, null);
        }

        public void sendCustomerFeedback(int type, string launchPoint, string context)
        {
            ReportLog.write("CustomerFeedback type=" + type + " launch=" + launchPoint + " context=" + context, null);
        }
    }

    public class BCLogging
    {
        public string ProductVersion { get; set; }

        public void logBCData(internalBatteryData[] batteries)
        {
            ReportLog.write("BatteryLog " + ProductVersion, batteries);
        }
    }

    internal static class ReportLog
    {
        internal static void write(string title, BatteryData[] batteries)
        {
            StringBuilder text = new StringBuilder(DateTime.Now.ToString("s") + " " + title + Environment.NewLine);
            if (batteries != null)
            {
                foreach (BatteryData battery in batteries)
                {
                    if (battery == null)
                        continue;
                    foreach (System.Reflection.PropertyInfo property in typeof(BatteryData).GetProperties())
                        text.Append("  " + property.Name + "=" + property.GetValue(battery, null));
                    text.Append(Environment.NewLine);
                }
            }
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MellaDor", "HP Support Framework");
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, "Reporting.log"), text.ToString());
        }
    }
}
