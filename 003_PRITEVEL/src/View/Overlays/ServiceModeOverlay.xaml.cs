using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRITEVEL.ViewModel;

namespace PRITEVEL.View.Overlays
{
    /// <summary>
    /// Interaction logic for ServiceModeOverlay.xaml. A PasswordBox's text can't be bound, so it is
    /// handed to ServiceModeVM.UserInputText here, and cleared when the model clears it.
    /// </summary>
    public partial class ServiceModeOverlay : UserControl
    {
        public ServiceModeOverlay()
        {
            InitializeComponent();
            ((ServiceModeVM)DataContext).PropertyChanged += ServiceModeVM_PropertyChanged;
        }

        private void PasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ServiceModeVM)DataContext).UserInputText = PasswordInput.Password;
        }

        private void ServiceModeVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (((ServiceModeVM)DataContext).UserInputText == "")
                PasswordInput.Clear();
        }
    }
}
