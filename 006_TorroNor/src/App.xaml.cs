using System;
using System.Windows;
using System.Diagnostics;

using HelpPane;

namespace TorroNor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void on_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args != null && e.Args.Length > 0)
            {
                killPreviousTask();

                string xml = e.Args[0];
                string callingRes = "";
                string[] parameters = new string[] { };

                if (e.Args.Length > 1)
                {
                    callingRes = e.Args[1];
                }

                if (e.Args.Length > 2)
                {
                    // Example: with five arguments, parameters gets three entries, Args[2] to
                    // Args[4].
                    parameters = new string[e.Args.Length - 2];
                    for (int i = 2; i < e.Args.Length; i++)
                    {
                        parameters[i - 2] = e.Args[i];
                    }
                }

                // The prefix test ignores case, and launchHelpAndSupport always ends the process,
                // so no MAML window is built for such links.
                if (xml.ToLower().StartsWith("mshelp://"))
                {
                    launchHelpAndSupport(xml);
                }

                MamlWindow mw = new MamlWindow(parameters);
                Current.Properties["mainWindow"] = mw;
                MamlParser parser = new MamlParser(xml, callingRes, parameters);
                // "xmlDoc" must hold an XmlDocument by this point, or reading DocumentElement
                // throws.
                parser.parseMAML(-1, mw, ((System.Xml.XmlDocument)Current.Properties["xmlDoc"]).DocumentElement);

                mw.ShowDialog();
            }
            else
            {
                System.Environment.Exit(0);
            }
        }

        private void launchHelpAndSupport(string topicID)
        {
            try
            {
                HxHelpPane helpPane = new HxHelpPaneClass();
                helpPane.DisplayTask(topicID);
            }
            catch (Exception)
            {
            }

            // Exit runs whether or not the pane could be shown, because its errors are swallowed.
            System.Environment.Exit(0);
        }

        private void killPreviousTask()
        {
            try
            {
                int currentProcessID = Process.GetCurrentProcess().Id;

                foreach (Process p in Process.GetProcesses())
                {
                    // Skips the current process so the new instance does not kill itself; a
                    // process that fails is passed over, and the sweep goes on.
                    try
                    {
                        if (p.Id != currentProcessID && p.ProcessName.StartsWith("TorraVel"))
                        {
                            p.Kill();
                        }
                    }
                    catch { }
                    p.Dispose();
                }
            }
            catch { }
        }
    }
}
