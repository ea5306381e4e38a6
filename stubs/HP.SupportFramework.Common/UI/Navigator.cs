// Stand-in for the host framework's page navigation (HP.SupportFramework.UI.Navigation.Navigator),
// acting on the ResourceWindow chrome.
using System.Windows;
using System.Windows.Controls;

namespace HP.SupportFramework.UI.Navigation
{
    public static class Navigator
    {
        public static void NavigateToUserControl(UserControl control)
        {
            ResourceWindow.Current.PageArea.Content = control;
        }

        public static void SetOverlayContent(UserControl control)
        {
            ResourceWindow.Current.OverlayArea.Content = control;
        }

        public static void SetOverlayVisibility(bool visible)
        {
            ResourceWindow.Current.OverlayArea.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
