using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using PRITEVEL.View;
using HP.SupportFramework.UI.ViewModel;
using HP.SupportFramework.UI.Navigation;

namespace PRITEVEL.ViewModel
{
    /// <summary>
    /// View model of the check. It runs the battery test engine away from the UI thread, then shows
    /// the results it wrote and reports them; Cancel stops the check and shows the cancelled results.
    /// </summary>
    class TestingVM : ViewModelBase
    {
        private Process testProcess;

        public TestingVM()
        {
            CancelCommand = new RelayCommand(CancelCommandHandler);
            Application.Current.Properties["stopped"] = false;

            Dispatcher dispatcher = Application.Current.Dispatcher;
            Thread worker = new Thread(() =>
            {
                runTest();
                dispatcher.BeginInvoke(new Action(showResults));
            });
            worker.IsBackground = true;
            worker.Start();
        }

        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Runs BatteryTest.exe, beside this program, which writes Battery.xml where the results
        /// views read it.
        /// </summary>
        private void runTest()
        {
            try
            {
                string resultsFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\MellaDor\HP Support Framework\Resources\Temp\Battery.xml";
                Directory.CreateDirectory(Path.GetDirectoryName(resultsFile));
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BatteryTest.exe"),
                    Arguments = "\"" + resultsFile + "\"",
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                testProcess = Process.Start(psi);
                testProcess.WaitForExit();
            }
            catch { }
        }

        private void showResults()
        {
            // A cancelled check has shown its results already.
            if ((bool)Application.Current.Properties["stopped"])
                return;
            showResultsView();
            // A check that ran to its end reports what it found, in the launch context 0.
            new csSettings().logAndReport(0);
        }

        private void CancelCommandHandler(object sender)
        {
            Application.Current.Properties["stopped"] = true;
            try
            {
                testProcess.Kill();
            }
            catch { }
            showResultsView();
        }

        private static void showResultsView()
        {
            if ((bool)Application.Current.Properties["advancedMode"])
                Navigator.NavigateToUserControl(new AdvanceResults());
            else
                Navigator.NavigateToUserControl(new Results());
        }
    }
}
