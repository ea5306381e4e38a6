// Stand-in for the host framework's window chrome (HP.SupportFramework.UI.ResourceWindow) that a
// resource's main window holds: a bar with the About button, the area pages are shown in, and an
// overlay area above it. The host itself can't be had; this chrome is just enough to show the pages.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace HP.SupportFramework.UI
{
    public class ResourceWindow : UserControl
    {
        /// <summary>
        /// The chrome the Navigator acts on: the one made last.
        /// </summary>
        internal static ResourceWindow Current;

        public readonly Button ButtonAbout = new Button { Content = "About", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(4) };
        internal readonly ContentControl PageArea = new ContentControl();
        internal readonly ContentControl OverlayArea = new ContentControl { Visibility = Visibility.Collapsed, Background = new SolidColorBrush(Color.FromArgb(0xC0, 0xFF, 0xFF, 0xFF)) };

        public ResourceWindow()
        {
            DockPanel bar = new DockPanel();
            DockPanel.SetDock(ButtonAbout, Dock.Right);
            bar.Children.Add(ButtonAbout);
            Grid body = new Grid();
            body.Children.Add(PageArea);
            body.Children.Add(OverlayArea);
            DockPanel layout = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            layout.Children.Add(bar);
            layout.Children.Add(body);
            Content = layout;
            Current = this;
        }
    }
}
