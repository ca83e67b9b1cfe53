/*
 * Attaches a single NavigationViewController to a nav-bar control decorator built on
 * BaseControlDecorator, creating it when the decorator is constructed.
 */
using Daldevel.Mac.UI;
using Daldevel.RemoteDesktopManager.Controls.Forms.Screen;
using Daldevel.RemoteDesktopManager.GenericConsole.Constants;
using Daldevel.RemoteDesktopManager.UI.GenericConsole.Constants;
using Daldevel.DataSource.Business.TypeHandle;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data.Entities;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.GenericConsole;
using Foundation;

namespace Daldevel.RemoteDesktopManager.Decorators
{
        public class NavBarControlDecorator : BaseControlDecorator
        {
            public NavBarControlDecorator()
            {
                // Built here so the property is already non-null once construction finishes.
                NavigationViewController = new NavigationViewController();
            }

            /// <summary>
            /// Private setter: other code can read the controller but not replace it.
            /// </summary>
            public NavigationViewController NavigationViewController { get; private set; }
        }
}
