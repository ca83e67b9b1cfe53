/*
 * Builds the override editor for groups. LoadTabs adds a single credential tab, labelled from the
 * gbGeneral resource and created with the PAM option off. The base controller handles the rest
 * using the override, connection and mode given to its constructor.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	public class GroupOverrideViewController : BaseOverrideTabHostController
	{
		#region Constructors

		public GroupOverrideViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public GroupOverrideViewController (NSCoder coder) : base (coder)
		{
		}

		public GroupOverrideViewController(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode) : base(string.Empty, connectionOverride, connection, overrideMode)
		{
        }

        #endregion
		
        protected override void LoadTabs()
        {
            AddCredentialTab(Properties.UIResources.gbGeneral, new CredentialOverrideTabViewController(false));
        }
	}
}
