/*
 * Implements the authentication browser interface with no behavior. Empty add and remove accessors
 * discard every handler, so OnClosing and OnNavigating never fire, and Open, Close and
 * SetObjectForScripting do nothing.
 */
using Daldevel.IdentityModel;

namespace Daldevel.RemoteDesktopManager.Managers.Browser
{
    public class UselessBrowserWindow: IDaldevelAuthenticationBrowser
    {
        public event DaldevelAuthenticationBrowserClosingEventHandler OnClosing
        {
			add { }
			remove { }
		}
        public event DaldevelAuthenticationBrowserNavigatingEventHandler OnNavigating
        {
			add { }
			remove { }
		}

        public void Close()
        {
        }

        public void Open(string url)
        {
        }

        public void SetObjectForScripting(object forScripting)
        {
        }
	}
}
