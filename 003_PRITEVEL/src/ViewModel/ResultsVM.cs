/*
 * View model for the results screen. The constructor starts a 10-second timer that refreshes
 * TotalCharge and reads the serviceMode, stopped and advancedMode flags from application
 * properties. It then either loads results from XML and builds Battery entries through
 * BatteryHandlers, or adds a single "unknown" placeholder when the scan was stopped. Both button
 * handlers stop, unhook and close the timer before navigating away. The label properties fetch
 * their translation on first read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using HP.SupportFramework.Localization;
using HP.SupportFramework.UI.Navigation;
using HP.SupportFramework.UI.ViewModel;
using PRITEVEL.Model;
using System.Timers;
using System.Runtime.ExceptionServices;
using PRITEVEL.View;
using System.Security;

namespace PRITEVEL.ViewModel
{
    internal class ResultsVM : ViewModelBase
    {
        #region Fields
        
        private ICommand refreshButtonCommand;
        private ICommand currentModeButtonCommand;
        /// <summary>
        /// Each view model creates its own settings; passing them to BatteryHandlers replaces that
        /// class's static settings.
        /// </summary>
        private csSettings HCSettings = new csSettings();
        private Visibility servicemodevisibility = Visibility.Collapsed;
        private Visibility currentscreenmodevisibilityadvance;
        private ObservableCollection<Battery> batteryList = new ObservableCollection<Battery>();
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread.
        /// </summary>
        private Timer timRefreshCharge;
        #endregion Fields
        
        #region Constructor
        public ResultsVM()
        {
            RefreshButtonCommand = new RelayCommand(RefreshButtonCommandHandler);
            CurrentModeButtonCommand = new RelayCommand(CurrentModeButtonCommandHandler);
            timRefreshCharge = new Timer();
            // 10000 ms, so TotalCharge is refreshed every 10 seconds. The timer starts before the
            // branch below, so it also runs on the stopped-scan placeholder screen.
            timRefreshCharge.Interval = 10000;
            timRefreshCharge.Elapsed += this.timRefreshCharge_Elapsed;
            timRefreshCharge.Start();

            // Each cast throws if its key is missing or not a bool, and the catch skips the
            // remaining reads. For example, a missing serviceMode leaves isStopScan false, so
            // results are loaded.
            try
            {
                bool serviceMode = (bool)Application.Current.Properties["serviceMode"];
                if (serviceMode)
                    this.ServiceModeVisibility = Visibility.Visible;
                
                this.isStopScan = (bool)Application.Current.Properties["stopped"];

                //Check if coming from service menu
                this.advancedMode = (bool)Application.Current.Properties["advancedMode"];
            }
            catch { }

            if (this.isStopScan == false)
            {
                
                    this.addbatteryResults();
                
            }
            else
            {
                // Placeholder shown when the scan was stopped: index -1, default BCResults fields,
                // and basic view only.
                Battery battery = new Battery(new BCResults(), -1, new csSettings());
                try
                {
                    // If the translation lookup throws, falls back to the local resource strings
                    // for not-completed.
                    battery.BatteryDescText = Translations.Instance.GetTranslationFromKey("GLB_Check_Cancel") + HCSettings.getResourceTranslation("MAINTAIN_Refresh");
                    battery.BatteryIndexDesc = Translations.Instance.GetTranslationFromKey("GLB_TestResult") + ": " + HCSettings.getResourceTranslation("COMMON_Unknown");
                }
                catch
                {
                    battery.BatteryDescText = HCSettings.getResourceTranslation("strTestNotCompletedMessage");
                    battery.BatteryIndexDesc = HCSettings.getResourceTranslation("strTestNotCompleted");
                }

                battery.BatteryResultView = "unknown";
                battery.BatteryStatusText = HCSettings.getResourceTranslation("COMMON_Unknown");
                battery.AdvanceModeVisibility = Visibility.Collapsed;
                battery.BasicModeVisibility = Visibility.Visible;
                this.batteryList.Add(battery);
                // Hidden keeps the layout space of the advanced-mode control, while Collapsed
                // would remove it.
                this.CurrentScreenModeAdvanceVisibility = Visibility.Hidden;

            }
        }

        private void addbatteryResults()
        {
            // Only an empty string selects the default Battery.xml path. Any other value,
            // including the null of a missing key, is passed as the file to load.
            if((string)Application.Current.Properties["testModeUIFile"] != "")
            {
                HCSettings.loadTestResultsXml((string)Application.Current.Properties["testModeUIFile"]);
            }
            else
            {
                HCSettings.loadTestResultsXml(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\MellaDor\HP Support Framework\Resources\Temp\Battery.xml");
                
            }
            // Shares the loaded results through application properties.
            Application.Current.Properties["results"] = HCSettings.Results;
            // Constructing BatteryHandlers sets its static settings to this view model's loaded
            // ones, which setHealthStatus needs before it reads Results.
            List<Battery> batteryListTemporary = new BatteryHandlers(HCSettings).setHealthStatus();

            foreach (Battery battery in batteryListTemporary)
            {
                this.batteryList.Add(battery);
            }
        }
        #endregion Constructor

        #region Properties
        public ObservableCollection<Battery> BatteryList
        {
            get { return this.batteryList; }
            set { this.batteryList = value; }
        }
        public ICommand RefreshButtonCommand
        {
            get;
            set;
        }
        /// <summary>
        /// Unhooking and closing the timer before navigating stops further Elapsed calls on this
        /// instance. The test file is then deleted and the Testing screen is opened.
        /// </summary>
        public void RefreshButtonCommandHandler(Object sender)
        {
            timRefreshCharge.Stop();
            timRefreshCharge.Elapsed -= this.timRefreshCharge_Elapsed;
            timRefreshCharge.Close();
            HCSettings.deleteTestFile();
            Navigator.NavigateToUserControl(new Testing());
        }
        public ICommand CurrentModeButtonCommand
        {
            get;
            set;
        }
        public void CurrentModeButtonCommandHandler(Object sender)
        {
            timRefreshCharge.Stop();
            timRefreshCharge.Elapsed -= this.timRefreshCharge_Elapsed;
            timRefreshCharge.Close();
            // Turns advanced mode on before navigating to AdvanceResults; this has no effect while
            // service mode is on.
            BatteryHandlers.SetAdvanceMode(true);
            Navigator.NavigateToUserControl(new AdvanceResults());

        }

        #region Charging
        void timRefreshCharge_Elapsed(object sender, ElapsedEventArgs e)
        {

            // Goes through the TotalCharge setter, so PropertyChanged is raised on every tick.
            this.TotalCharge = BatteryHandlers.GetBatteryChargeStatus();
        }
        string totalcharge;
        /// <summary>
        /// The getter fetches the status on first read when empty. Later values come from the timer
        /// through the setter.
        /// </summary>
        public string TotalCharge
        {
            get
            {
                if (string.IsNullOrEmpty(this.totalcharge))
                    this.totalcharge = BatteryHandlers.GetBatteryChargeStatus();
                return this.totalcharge;
            }

            set
            {
                totalcharge = value;
                OnPropertyChanged("TotalCharge");
            }
        }
        string overallcharge;
        public string OverallCharge
        {
            get
            {
                // The translation is cached after the first read; if it comes back empty, it is
                // fetched again on each read.
                if (string.IsNullOrEmpty(this.overallcharge))
                    this.overallcharge = HCSettings.getResourceTranslation("strStatusLabel");
                return this.overallcharge;
            }

            set
            {
                overallcharge = value;
                OnPropertyChanged("OverallCharge");
            }
        }
        
        #endregion

        #region ModesLabelsAndVisibility
        string currentscreenmodeadvance;
        /// <summary>
        /// Label text for the advanced-mode button, not the mode flag itself.
        /// </summary>
        public string AdvanceMode
        {
            get
            {
                if (string.IsNullOrEmpty(this.currentscreenmodeadvance))
                    this.currentscreenmodeadvance = HCSettings.getResourceTranslation("strAdvanced");
                return this.currentscreenmodeadvance;
            }

            set
            {
                currentscreenmodeadvance = value;
                OnPropertyChanged("AdvanceMode");
            }
        }

        string refreshtext;
        public string RefreshText
        {
            get
            {
                if (string.IsNullOrEmpty(this.refreshtext))
                    this.refreshtext = HCSettings.getResourceTranslation("MAINTAIN_Refresh");
                return this.refreshtext;
            }

            set
            {
                refreshtext = value;
                OnPropertyChanged("RefreshText");
            }
        }

        
        public Visibility CurrentScreenModeAdvanceVisibility
        {
            get { return this.currentscreenmodevisibilityadvance; }
            set
            {
                this.currentscreenmodevisibilityadvance = value;
                OnPropertyChanged("CurrentScreenModeAdvanceVisibility");
            }
        }
        public Visibility ServiceModeVisibility
        {
            get { return this.servicemodevisibility; }
            set
            {
                this.servicemodevisibility = value;
                OnPropertyChanged("ServiceModeVisibility");
            }
        }
        string refreshtooltip;
        private bool advancedMode;
        /// <summary>
        /// Set from the stopped flag in the constructor, where it chooses between loading results
        /// and showing the placeholder.
        /// </summary>
        private bool isStopScan;

        public string RefreshTooltip
        {
            get
            {
                // Unlike the other labels, this one comes from the shared Translations instance
                // rather than from HCSettings.
                if (string.IsNullOrEmpty(this.refreshtooltip))
                    this.refreshtooltip = Translations.Instance.GetTranslationFromKey("HPODDCk_strHowToRetest");
                return this.refreshtooltip;
            }

            set
            {
                refreshtooltip = value;
                OnPropertyChanged("RefreshTooltip");
            }
        }
        #endregion
        #endregion Properties
    }
}
