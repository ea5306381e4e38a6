using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRITEVEL.View
{
    /// <summary>
    /// Interaction logic for AdvanceResults.xaml: the detailed results screen, whose model is AdvanceResultsVM.
    /// </summary>
    public partial class AdvanceResults : UserControl
    {
        public AdvanceResults()
        {
            InitializeComponent();
        }

        /// <summary>
        /// "Click to copy": a click on one of the battery's values copies its text to the clipboard.
        /// </summary>
        private void copyValue(object sender, MouseButtonEventArgs e)
        {
            foreach (TextBlock value in ((Panel)sender).Children)
            {
                if (value.IsMouseOver)
                {
                    Clipboard.SetText(value.Text);
                }
            }
        }
    }
}
