/*
 * A checkbox tied to a named resource setting. The constructor reads the setting for the calling
 * resource and checks the box only when the value equals "true", ignoring case. The Checked and
 * Unchecked handlers write "true" or "false" back.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using HP.SupportFramework.Common.Resources;

namespace TorroNor.Controls
{
    /// <summary>
    /// Interaction logic for MAMLCheckbox.xaml
    /// </summary>
    public partial class MAMLCheckbox : UserControl
    {
        private string callingRes = "";
        private string settingName = "";
        private ResourceSettings res = new ResourceSettings();

        public MAMLCheckbox(string callingRes, string settingName)
        {
            InitializeComponent();
            string setting = res.GetResourceSetting(callingRes, settingName);
            if (setting.ToLower() == "true")
            {
                MAMLCheckBox.IsChecked = true;
            }
            else
            {
                MAMLCheckBox.IsChecked = false;
            }

            // The fields are set after IsChecked. If setting IsChecked raises the handlers,
            // callingRes is still empty then, so they return without writing back the value just
            // read.
            this.callingRes = callingRes;
            this.settingName = settingName;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (callingRes == "") return;
                // Errors from the write are swallowed, and the box keeps its new state either way.
                res.SetResourceSetting(callingRes, settingName, "true");
            }
            catch { }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (callingRes == "") return;
                res.SetResourceSetting(callingRes, settingName, "false");
            }
            catch { }
        }
    }
}
