/*
 * A tab page whose controller type is fixed to BaseViewController.
 */
namespace Client
{
    public class TabPage : TabPage<BaseViewController>
    {
        public TabPage(string label, BaseViewController viewController) : base (label, viewController)
        {
        }
    }
}
