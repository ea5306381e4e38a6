using HP.SupportFramework.UI.Navigation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRITEVEL
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
            this.Loaded += MainWindow_Loaded;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e )
        {
            //Mouse event for service mode on the window level. This is a secret path to go into service mode
            ResourceWindow.ButtonAbout.MouseDown += new MouseButtonEventHandler(ButtonAbout_MouseDown);
        }

        /// <summary>
        /// Fires only on the right button with either Ctrl key held. The blank UserControl replaces
        /// the current page before the service mode overlay is shown over it.
        /// </summary>
        private void ButtonAbout_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //Mouse event for service mode on the window level. This is a secret path to go into service mode
            if (e.RightButton == MouseButtonState.Pressed)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    UserControl userControl = new UserControl();
                    Navigator.NavigateToUserControl(userControl);
                    //To hide menu on main page
                    Application.Current.Properties["serviceModeUI"] = true;
                    Navigator.SetOverlayContent(new PRITEVEL.View.Overlays.ServiceModeOverlay());
                    Navigator.SetOverlayVisibility(true);
                    
                }
            }
        }
    }
}
