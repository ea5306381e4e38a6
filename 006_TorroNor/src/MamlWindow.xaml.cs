using System.Windows;
using TorroNor.Controls;

namespace TorroNor
{
    /// <summary>
    /// Interaction logic for MamlWindow.xaml: the window a topic is built into by MamlParser.
    /// </summary>
    public partial class MamlWindow : Window
    {
        /// <summary>
        /// parameters are the extra name=value arguments; a version=TEXT one is shown at the foot.
        /// </summary>
        public MamlWindow(string[] parameters)
        {
            InitializeComponent();
            foreach (string item in parameters)
            {
                if (item.Split('=')[0].ToLower() == "version")
                {
                    txtVersion.Text = item.Substring(item.IndexOf('=') + 1);
                }
            }
        }

        private void lnkExpand_Click(object sender, RoutedEventArgs e)
        {
            setExpanded(true);
        }

        private void lnkCollapse_Click(object sender, RoutedEventArgs e)
        {
            setExpanded(false);
        }

        /// <summary>
        /// Opens or closes every FAQ entry of the topic, and shows the link that does the other.
        /// </summary>
        private void setExpanded(bool expanded)
        {
            foreach (UIElement element in MAMLContent.Children)
            {
                MAMLAccordion entry = element as MAMLAccordion;
                if (entry != null)
                {
                    entry.MAMLExpander.IsExpanded = expanded;
                }
            }
            lnkExpand.Visibility = expanded ? Visibility.Hidden : Visibility.Visible;
            lnkCollapse.Visibility = expanded ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Shows the topic before the linked one again, from the parser that showed it.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            int last = MamlParser.contentList.Count - 1;
            if (last >= 0)
            {
                MamlParser previous = MamlParser.contentList[last];
                MamlParser.contentList.RemoveAt(last);
                Application.Current.Properties["xmlDoc"] = previous.xmlDoc;
                previous.parseMAML(-1, this, previous.xmlDoc.DocumentElement);
            }
            if (MamlParser.contentList.Count == 0)
            {
                btnBack.Visibility = Visibility.Collapsed;
            }
        }
    }
}
