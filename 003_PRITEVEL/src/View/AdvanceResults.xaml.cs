using System.Windows.Controls;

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
    }
}
