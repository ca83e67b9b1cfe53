/*
 * Shows the SFTP proxy settings tab for a data source. ShowPassword is exported to key-value
 * coding as showPassword, so bindings can reach it by that key.
 */
using System;

using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SFTPProxySettingsTabViewController")]
	public class SFTPProxySettingsTabViewController : BgalvoTecSourceViewController
	{
		#region Constructors

		public SFTPProxySettingsTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SFTPProxySettingsTabViewController (NSCoder coder) : base (coder)
		{
		}

        public SFTPProxySettingsTabViewController(Daldevel.RemoteDesktopManager.Business.DataSources.SFTPConnectionDataSource model) 
            : base(SFTPProxySettingsTabView.DefaultNibName, NSBundle.MainBundle, model)
        {

        }

		#endregion

		#region Properties

		public new SFTPProxySettingsTabView View {
			get {
				return (SFTPProxySettingsTabView)base.View;
			}
		}

		[Export("showPassword")]
		public bool ShowPassword { get; set; }

		#endregion


		/// <summary>
		/// ShowPassword is set to false before the base nib setup runs, so the password starts out
		/// hidden.
		/// </summary>
		public override void AwakeFromNib()
		{
			ShowPassword = false;

			base.AwakeFromNib();
		}
	}
}
