/*
 * Backs the service-mode password overlay. OK compares the entered text with a stored string. On a
 * match it sets both serviceMode and advancedMode to true in Application.Current.Properties, hides
 * the overlay and navigates to Testing, where AdvanceResultsVM later reads those flags. Cancel
 * hides the overlay and returns to Testing without touching the flags.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using PRITEVEL.Model;
using PRITEVEL.View;

using HP.SupportFramework.UI.ViewModel;
using HP.SupportFramework.UI.Navigation;

namespace PRITEVEL.ViewModel
{
    public class ServiceModeVM : ViewModelBase
    {

        private string comparePassword = "ecivres";

        private string userinputtext;

        public ServiceModeVM()
        {
            CancelCommand = new RelayCommand(HandleExitCommand);
            OKCommand = new RelayCommand(HandleOKCommand);

        }

        public ICommand CancelCommand { get; set; }

        private void HandleExitCommand(object sender)
        {
            Navigator.SetOverlayVisibility(false);

            Navigator.NavigateToUserControl(new Testing());
        }

        public ICommand OKCommand { get; set; }

        private void HandleOKCommand(object sender)
        {

            try
            {
                // Null or empty input only shows a prompt, with no comparison and no flag change.
                if (!String.IsNullOrEmpty(UserInputText))
                {
                    if (passwordCorrect())
                    {
                        Application.Current.Properties["serviceMode"] = true;
                        Application.Current.Properties["advancedMode"] = true;
                        Navigator.SetOverlayVisibility(false);
                        Navigator.NavigateToUserControl(new Testing());
                    }
                    else
                    {
                        // The field is cleared before the message box is shown, so the bound input
                        // empties after a wrong entry.
                        UserInputText = "";
                        System.Windows.Forms.MessageBox.Show("Incorrect password");
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("You need to enter a password");
                }
            }
            catch
            {
            }

        }
      
        public string UserInputText
        {
            get { return userinputtext; }
            set
            {
                userinputtext = value;
                OnPropertyChanged("UserInputText");
            }
        }

       
        public Boolean passwordCorrect()
        {
            // string.Equals compares ordinally and is case-sensitive, so input differing only in
            // letter case is rejected. Null input returns false.
            if (comparePassword.Equals(UserInputText))
            {
                return true;
            }
            else
            {
                return false;
            }


        }

    }
}
