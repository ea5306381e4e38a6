/*
 * Hosts a WebBrowser in its own window, laid over a ScrollViewer in another window that becomes
 * its owner. The constructor shows it either right away or once the owner becomes visible.
 * Placement waits for the browser's LoadCompleted, which also sets the shared csSettings.FileFound
 * flag. After that, OnSizeLocationChanged and OnMaximize, which are called from outside, convert
 * the target's offset and the owner's size less fixed margins to device pixels and move the window
 * with Win32 calls. Closing this window closes its owner too.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using TorroNor;

namespace TorroNor
{
    /// <summary>
    /// Interaction logic for BrowserWindow.xaml
    /// </summary>
    public partial class BrowserWindow : Window
    {
        public BrowserWindow(ScrollViewer placementTarget)
        {
            InitializeComponent();
            _placementTarget = placementTarget;

            // placementTarget must already sit in a window, since owner is used below with no null
            // check.
            Window owner = Window.GetWindow(placementTarget);

            //Set pageLoaded when page is ready
            wbMain.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(wb_LoadCompleted);

            //This handles if owner window isn't visible yet
            if (owner.IsVisible)
            {
                Owner = owner;
                Show();
                // Before the first page loads this call does nothing; wb_LoadCompleted repeats it.
                OnSizeLocationChanged();
            }
            else owner.IsVisibleChanged += (sender, e) =>
            {
                // The handler stays subscribed, so it runs on every later visibility change of the
                // owner; it does not place the window.
                if (owner.IsVisible)
                {
                    Owner = owner;
                    Show();
                }
            };
        }

        private FrameworkElement _placementTarget;
        private bool pageLoaded = false;

        public WebBrowser WebBrowser
        {
            get { return this.wbMain; }
            set { this.wbMain = value; }
        }

        private void wb_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            //Set this for the calling window to show the button is ready
            csSettings.FileFound = true;
            pageLoaded = true;
            OnSizeLocationChanged();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
            {
                // BeginInvoke defers closing the owner until this close has finished, rather than
                // doing it inside OnClosing.
                this.Dispatcher.BeginInvoke(new Action(() => { Owner.Close(); }));
            }
        }

        public void OnSizeLocationChanged()
        {
            //Win32 uses unmanaged coordinates (pixels)
            if (pageLoaded)
            {
                Point popupOrigin = _placementTarget
                .TranslatePoint(new Point(), Owner);
                // Margins here are 12 and 93 DIPs, against 32 and 136 in OnMaximize; an 800×600
                // owner gives 788×507 before scaling.
                Point popupSize = new Point(Owner.ActualWidth - 12, Owner.ActualHeight - 93);

                HwndSource source = (HwndSource)PresentationSource.FromVisual(Owner);
                CompositionTarget ct = source.CompositionTarget;

                // TransformToDevice scales DIPs by the monitor DPI: at 144 DPI, 788×507 becomes
                // 1182×760.5.
                popupOrigin = ct.TransformToDevice.Transform(popupOrigin);
                popupSize = ct.TransformToDevice.Transform(popupSize);

                Win32.POINT screenOrigin = new Win32.POINT(popupOrigin);
                // ClientToScreen turns the offset within the owner's client area into screen
                // coordinates, which MoveWindow needs for this top-level window.
                Win32.ClientToScreen(source.Handle, ref screenOrigin);

                Win32.POINT wh = new Win32.POINT(popupSize);

                Win32.MoveWindow(((HwndSource)PresentationSource.FromVisual(this)).Handle, screenOrigin.x, screenOrigin.y, wh.x, wh.y, true);
            }
        }

        public void OnMaximize()
        {
            //Win32 uses unmanaged coordinates (pixels)
            if (pageLoaded)
            {
                Point popupOrigin = _placementTarget
                .TranslatePoint(new Point(), Owner);
                Point popupSize = new Point(Owner.ActualWidth - 32, Owner.ActualHeight - 136);

                HwndSource source = (HwndSource)PresentationSource.FromVisual(Owner);
                CompositionTarget ct = source.CompositionTarget;

                popupOrigin = ct.TransformToDevice.Transform(popupOrigin);
                popupSize = ct.TransformToDevice.Transform(popupSize);

                Win32.POINT screenOrigin = new Win32.POINT(popupOrigin);
                Win32.ClientToScreen(source.Handle, ref screenOrigin);

                Win32.POINT wh = new Win32.POINT(popupSize);

                Win32.MoveWindow(((HwndSource)PresentationSource.FromVisual(this)).Handle, screenOrigin.x, screenOrigin.y, wh.x, wh.y, true);
            }
        }
    }
}
