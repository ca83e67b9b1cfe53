/*
 * Builds the override editor for data entries. Its only tab is a credential override tab, titled
 * from gbGeneral and created with the PAM option off. The base class builds everything else from
 * the override, connection and mode passed in.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	public class DataEntryOverrideViewController : BaseOverrideTabHostController
	{
		public DataEntryOverrideViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataEntryOverrideViewController (NSCoder coder) : base (coder)
		{
		}
		
		public DataEntryOverrideViewController(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode) : base(string.Empty, connectionOverride, connection, overrideMode)
		{
		}

        protected override void LoadTabs()
        {
			AddCredentialTab(Properties.UIResources.gbGeneral, new CredentialOverrideTabViewController(false));
		}
	}
}
