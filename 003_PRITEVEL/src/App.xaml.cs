using System;
using System.IO;
using System.Reflection;
using System.Windows;
using HP.SupportFramework.UI.Navigation;
using PRITEVEL.View;

namespace PRITEVEL
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Sets the application properties the view models read, then shows the check, or the
        /// results of the file given as the first argument.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            csSettings HCSettings = new csSettings();

            Properties["serviceMode"] = false;
            Properties["stopped"] = false;
            Properties["advancedMode"] = readAdvancedFlag(HCSettings);
            Properties["testModeUIFile"] = e.Args.Length > 0 ? e.Args[0] : "";
            Properties["version"] = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            Properties["reportingName"] = "BatteryCheck";
            HCSettings.setTranslationFiles();

            MainWindow window = new MainWindow();
            window.Show();

            if ((string)Properties["testModeUIFile"] == "")
                Navigator.NavigateToUserControl(new Testing());
            else if ((bool)Properties["advancedMode"])
                Navigator.NavigateToUserControl(new AdvanceResults());
            else
                Navigator.NavigateToUserControl(new Results());
        }

        /// <summary>
        /// The mode BatteryHandlers.SetAdvanceMode last wrote to modeFlag.txt; false when there is none.
        /// </summary>
        private static bool readAdvancedFlag(csSettings HCSettings)
        {
            bool advanced = false;
            try
            {
                string flagFile = HCSettings.getProgDataPath() + "modeFlag.txt";
                if (File.Exists(flagFile))
                    Boolean.TryParse(File.ReadAllText(flagFile).Trim(), out advanced);
            }
            catch { }
            return advanced;
        }
    }
}
