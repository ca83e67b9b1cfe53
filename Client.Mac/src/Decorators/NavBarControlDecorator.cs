/*
 * Wraps a navigation view controller that the decorator creates for itself when constructed.
 */
using Daldevel.RemoteDesktopManager.Presenters;

namespace Daldevel.RemoteDesktopManager.Decorators
{
    public class NavBarControlDecorator : BaseControlDecorator
    {
        private NavigationViewController m_navigationViewController;

        public NavBarControlDecorator()
        {
            this.NavigationViewController = new NavigationViewController();
        }

        public NavigationViewController NavigationViewController
        {
            get { return m_navigationViewController; }
            // Only the constructor assigns this, so the controller stays the same for the
            // decorator's lifetime.
            private set { m_navigationViewController = value; }
        }
    }
}
