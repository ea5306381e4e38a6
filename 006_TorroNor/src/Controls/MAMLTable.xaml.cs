using System.Windows.Controls;

namespace TorroNor.Controls
{
    /// <summary>
    /// Interaction logic for MAMLTable.xaml. A table or list of a topic, laid out in MAMLGrid.
    /// </summary>
    public partial class MAMLTable : UserControl
    {
        public MAMLTable()
        {
            InitializeComponent();
        }
    }
}
