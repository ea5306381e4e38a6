using System.Windows.Controls;

namespace PRITEVEL.View
{
    /// <summary>
    /// Interaction logic for Testing.xaml
    /// </summary>
    public partial class Testing : UserControl
    {
        /// <summary>
        /// The retest view. Its code-behind only loads the markup.
        /// </summary>
        public Testing()
        {
            InitializeComponent();
        }
    }
}
