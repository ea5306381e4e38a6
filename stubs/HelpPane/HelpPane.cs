// Stand-in for the Windows Help and Support pane's COM interop (Interop.HelpPane). The pane can't be
// had: DisplayTask writes out the topic it was asked to show and opens nothing.
using System;

namespace HelpPane
{
    public interface IHxHelpPane
    {
        void DisplayTask(string bstrURL);
    }

    public interface HxHelpPane : IHxHelpPane
    {
    }

    public class HxHelpPaneClass : HxHelpPane
    {
        public void DisplayTask(string bstrURL)
        {
            Console.WriteLine("Help pane topic: " + bstrURL);
        }
    }
}
