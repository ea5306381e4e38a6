/*
 * Builds the advanced battery results screen. The constructor reads the serviceMode, stopped and
 * advancedMode flags from Application.Current.Properties. If the scan was not stopped, it loads
 * test results from XML and fills BatteryList through BatteryHandlers; if it was stopped, it adds
 * one placeholder Battery with unknown status. A System.Timers timer started in the constructor
 * replaces TotalCharge every 10 seconds, and both navigation commands stop, unhook and close that
 * timer before leaving. Text properties fetch translated strings on their first read and raise
 * change notifications when set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;

using System.Windows.Controls;

using PRITEVEL.Model;
using HP.SupportFramework.UI.ViewModel;
using HP.SupportFramework.UI.Navigation;
using System.Timers;
using HP.SupportFramework.Localization;

namespace PRITEVEL.ViewModel
{
    class AdvanceResultsVM : ViewModelBase
    {
        private Visibility currentscreenmodevisibilitybasic;
        /// <summary>
        /// System.Timers raises Elapsed on a thread-pool thread, so TotalCharge changes and their
        /// PropertyChanged events come from that thread rather than the UI thread.
        /// </summary>
        private Timer timRefreshCharge;
        private bool advancedMode;
        private string totalcharge;
        private string overallcharge;
        private bool isStopScan;
        /// <summary>
        /// Shared by the constructor, addbatteryResults and the text getters; addbatteryResults
        /// loads XML into it and then hands it to BatteryHandlers.
        /// </summary>
        private csSettings HCSettings = new csSettings();
        private string currentscreenmodebasic;
        private string refreshtext;
        /// <summary>
        /// Stays Collapsed unless the serviceMode flag is present and true.
        /// </summary>
        private Visibility servicemodevisibility = Visibility.Collapsed;
        private string refreshtooltip;
        private string clippableitemtip;

        private ObservableCollection<Battery> batteryList = new ObservableCollection<Battery>();

        public AdvanceResultsVM()
        {
            RefreshButtonCommand = new RelayCommand(RefreshButtonCommandHandler);
            CurrentModeButtonCommand = new RelayCommand(CurrentModeButtonCommandHandler);

            timRefreshCharge = new Timer();
            // The interval is in milliseconds: 10000 ms is a 10 second refresh.
            timRefreshCharge.Interval = 10000;
            timRefreshCharge.Elapsed += new ElapsedEventHandler(timRefreshCharge_Elapsed);
            // The timer starts before the results are loaded, and its first tick comes 10 seconds
            // after construction.
            timRefreshCharge.Start();

            // A missing key returns null, and unboxing null to bool throws. The catch then leaves
            // the remaining flags at false. For example, if "stopped" is absent, advancedMode is
            // never read and the normal results path runs.
            try
            {
                // The null check comes first so that a missing serviceMode key does not throw
                // here.
                if (Application.Current.Properties["serviceMode"] != null && (bool)Application.Current.Properties["serviceMode"])
                {
                    ServiceModeVisibility = Visibility.Visible;
                    CurrentScreenModeBasicVisibility = Visibility.Collapsed;
                }

                this.isStopScan = (bool)Application.Current.Properties["stopped"];

                this.advancedMode = (bool)Application.Current.Properties["advancedMode"];
            }
            catch (Exception)
            {
                //ignore
            }


            if (isStopScan == false)
            {
                addbatteryResults();
            }
            else
            {
                //temporarily add results to show a results screen and the cancellation results as basic view as they are not available.
                BCResults results = new BCResults();
                // The placeholder is built from an empty BCResults so that the view still has one
                // item to show.
                Battery batteryresult = new Battery(results, -1, new csSettings());

                // If a Translations lookup throws, both texts fall back to the resource strings
                // read through HCSettings.
                try
                {
                    batteryresult.BatteryDescText = Translations.Instance.GetTranslationFromKey("GLB_Check_Cancel") + HCSettings.getResourceTranslation("MAINTAIN_Refresh");
                    batteryresult.BatteryIndexDesc = Translations.Instance.GetTranslationFromKey("GLB_TestResult") + ": " + HCSettings.getResourceTranslation("COMMON_Unknown");
                }
                catch (Exception)
                {

                    batteryresult.BatteryDescText = HCSettings.getResourceTranslation("strTestNotCompletedMessage");
                    batteryresult.BatteryIndexDesc = HCSettings.getResourceTranslation("strTestNotCompleted");
                }

                
                batteryresult.BatteryResultView = "unknown";
                batteryresult.BatteryStatusText = HCSettings.getResourceTranslation("COMMON_Unknown");
                batteryresult.AdvanceModeVisibility = Visibility.Collapsed;
                batteryresult.BasicModeVisibility = Visibility.Visible;

                batteryList.Add(batteryresult);
                // Hidden keeps the element's layout space, unlike Collapsed, and replaces any
                // Collapsed value set by the service-mode branch.
                CurrentScreenModeBasicVisibility = Visibility.Hidden;
            }
        }

        private void addbatteryResults()
        {
            // A non-empty testModeUIFile path loads that file. An empty string selects the
            // Battery.xml file under the common application data folder.
            if ((string)Application.Current.Properties["testModeUIFile"] != "")
            {
                HCSettings.loadTestResultsXml((string)Application.Current.Properties["testModeUIFile"]);
            }
            else
            {
                HCSettings.loadTestResultsXml(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\MellaDor\HP Support Framework\Resources\Temp\Battery.xml");
            }

            // Publishes the loaded results in the application-wide dictionary so other screens can
            // read them after this view model is gone.
            Application.Current.Properties["results"] = HCSettings.Results;

            // setHealthStatus turns the results just loaded into HCSettings into one Battery item
            // each, and they are appended to the bound list in order.
            List<Battery> batteries = new BatteryHandlers(HCSettings).setHealthStatus();

            foreach (var batteryresult in batteries)
            {
                batteryList.Add(batteryresult);
            }
        }
       
        public ObservableCollection<Battery> BatteryList
        {
            get { return batteryList; }
            // The setter raises no change notification, so bindings only follow changes made
            // inside the existing collection.
            set { batteryList = value; }
        }

        public ICommand RefreshButtonCommand { get; set; }
        public void RefreshButtonCommandHandler(object sender)
        {
            // Stopping, detaching and closing the timer keeps ticks from updating this view model
            // after navigation. Removing the handler with a new delegate works because delegates
            // to the same method on the same target compare equal.
            timRefreshCharge.Stop();
            timRefreshCharge.Elapsed -= new ElapsedEventHandler(timRefreshCharge_Elapsed);
            timRefreshCharge.Close();

            // The stored test file is deleted before returning to the Testing view.
            HCSettings.deleteTestFile();
            Navigator.NavigateToUserControl(new View.Testing());
        }

        public ICommand CurrentModeButtonCommand { get; set; }
        public void CurrentModeButtonCommandHandler(object sender)
        {
            timRefreshCharge.Stop();
            timRefreshCharge.Elapsed -= new ElapsedEventHandler(timRefreshCharge_Elapsed);
            timRefreshCharge.Close();

            // Clears advanced mode before switching to the basic Results view.
            BatteryHandlers.SetAdvanceMode(false);
            Navigator.NavigateToUserControl(new View.Results());
        }

        private void timRefreshCharge_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on the timer thread and assigns through the setter, so the view is notified of
            // each refreshed value.
            TotalCharge = BatteryHandlers.GetBatteryChargeStatus();
        }

        public string TotalCharge
        {
            get
            {
                // The charge status is fetched on first read. If the fetch returns null or empty,
                // the next read fetches again.
                if (String.IsNullOrEmpty(totalcharge))
                {
                    totalcharge = BatteryHandlers.GetBatteryChargeStatus();
                }
                return totalcharge;
            }
            set
            {
                totalcharge = value;
                OnPropertyChanged("TotalCharge");
            }

        }

        public string OverallCharge
        {
            get
            {
                if (String.IsNullOrEmpty(overallcharge))
                {
                    // Each lazily filled text below follows the same pattern: the resource lookup
                    // runs only while the backing field is null or empty.
                    overallcharge = HCSettings.getResourceTranslation("strStatusLabel");
                }
                return overallcharge;
            }
            set
            {
                overallcharge = value;
                OnPropertyChanged("OverallCharge");
            }

        }

        public string BasicMode
        {
            get
            {
                if (String.IsNullOrEmpty(currentscreenmodebasic))
                {
                    currentscreenmodebasic = HCSettings.getResourceTranslation("strBasic");
                }
                return currentscreenmodebasic;
            }
            set
            {
                currentscreenmodebasic = value;
                OnPropertyChanged("BasicMode");
            }
        }

        public string RefreshText
        {
            get
            {
                if (String.IsNullOrEmpty(refreshtext))
                {
                    refreshtext = HCSettings.getResourceTranslation("MAINTAIN_Refresh");
                }
                return refreshtext;
            }
            set
            {
                refreshtext = value;
                OnPropertyChanged("RefreshText");
            }
        }

        /// <summary>
        /// With no assignment, the value is the enum default, Visible. The constructor changes it
        /// only in the service-mode or stopped-scan cases.
        /// </summary>
        public Visibility CurrentScreenModeBasicVisibility
        {
            get { return currentscreenmodevisibilitybasic; }
            set
            {
                currentscreenmodevisibilitybasic = value;
                OnPropertyChanged("CurrentScreenModeBasicVisibility");
            }
        }

        public Visibility ServiceModeVisibility
        {
            get { return servicemodevisibility; }
            set
            {
                servicemodevisibility = value;
                OnPropertyChanged("ServiceModeVisibility");
            }
        }

        public string RefreshTooltip
        {
            get
            {
                if (String.IsNullOrEmpty(refreshtooltip))
                {
                    // This text and ClippableItemtip come from Translations, not HCSettings, so
                    // they follow that service's language data.
                    refreshtooltip = Translations.Instance.GetTranslationFromKey("HPODDCk_strHowToRetest");
                }
                return refreshtooltip;
            }
            set
            {
                refreshtooltip = value;
                OnPropertyChanged("RefreshTooltip");
            }
        }

        public string ClippableItemtip
        {
            get
            {
                if (String.IsNullOrEmpty(clippableitemtip))
                {
                    clippableitemtip = Translations.Instance.GetTranslationFromKey("GLB_ClickToCopy");
                }
                return clippableitemtip;
            }
            set
            {
                clippableitemtip = value;
                OnPropertyChanged("ClippableItemtip");
            }
        }
    }
}
