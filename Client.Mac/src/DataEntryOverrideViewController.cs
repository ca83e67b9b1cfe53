/*
 * Override host for data entries that shows a single General tab holding the credential override
 * editor.
 */
using System;

using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public class DataEntryOverrideViewController : BaseOverrideTabHostController
    {
        public DataEntryOverrideViewController(IntPtr handle) : base(handle)
        {
        }
        
        [Export ("initWithCoder:")]
        public DataEntryOverrideViewController(NSCoder coder) : base (coder)
        {
        }

        public DataEntryOverrideViewController(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode) : base(string.Empty, connectionOverride, connection, overrideMode)
        {           
        }

        protected override void LoadTabs()
        {
            // False turns off the PAM credential options, so data entry overrides never offer
            // them.
            this.AddCredentialTab(UIResources.gbGeneral, new CredentialOverrideTabViewController(false));
        }
    }
}
