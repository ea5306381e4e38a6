using System.Windows.Controls;

namespace TorroNor.Controls
{
    /// <summary>
    /// Interaction logic for MAMLPara.xaml. A paragraph of a topic: its text goes into paraText.
    /// </summary>
    public partial class MAMLPara : UserControl
    {
        public MAMLPara()
        {
            InitializeComponent();
        }
    }
}
