using System.Windows.Controls;

namespace TorroNor.Controls
{
    /// <summary>
    /// Interaction logic for MAMLAccordion.xaml. An FAQ entry of a topic: the question is MAMLExpander's header, the answer is built into MAMLAnswer.
    /// </summary>
    public partial class MAMLAccordion : UserControl
    {
        public MAMLAccordion()
        {
            InitializeComponent();
        }
    }
}
