/*
 * Pairs a tab's label with the view controller it shows; both are set once at construction and
 * read-only afterward.
 */
using Daldevel.RemoteDesktopManager;

namespace Client
{
    public class TabPage<T> where T : BaseViewController
    {
        public string Label { get; private set; }
        public T ViewController { get; private set; }

        public TabPage(string label, T viewController)
        {
            this.Label = label;
            this.ViewController = viewController;
        }
    }
}
