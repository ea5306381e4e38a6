using System.Windows.Controls;

namespace PRITEVEL.View
{
    /// <summary>
    /// Interaction logic for Results.xaml: the basic results screen, whose model is ResultsVM.
    /// </summary>
    public partial class Results : UserControl
    {
        public Results()
        {
            InitializeComponent();
        }
    }
}
