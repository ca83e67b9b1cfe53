/*
 * Override host for groups that shows a single General tab holding the credential override editor.
 */
using System;

using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public class GroupOverrideViewController : BaseOverrideTabHostController
    {
        public GroupOverrideViewController(IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public GroupOverrideViewController(NSCoder coder) : base (coder)
        {
        }

        public GroupOverrideViewController(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode) : base(string.Empty, connectionOverride, connection, overrideMode)
        {
        }

        protected override void LoadTabs()
        {
            // False turns off the PAM credential options, so group overrides never offer them.
            this.AddCredentialTab(UIResources.gbGeneral, new CredentialOverrideTabViewController(false));
        }
    }
}
