/*
 * Runs the SSH login dialog from the "SshLoginView" nib. AwakeFromNib only sets the header title
 * and image. UserName and Password are exported under "userName" and "password" so key-value
 * bindings can reach them. No code here fills or checks those values.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SshLoginViewController")]
	public class SshLoginViewController : BasePasswordViewController
	{
		#region Constructors

		public SshLoginViewController (nint handle) : base (handle) { }
		
		[Export ("initWithCoder:")]
		public SshLoginViewController (NSCoder coder) : base (coder) { }

		public SshLoginViewController() : base("SshLoginView")
		{

		}
		
		#endregion

		#region Properties

		/// <summary>
		/// Unlike the Secret Server controllers, these setters are plain auto-properties with no
		/// WillChangeValue or DidChangeValue calls.
		/// </summary>
		[Export ("password")]
		public string Password { get; set; }

		[Export("userName")]
		public string UserName { get; set; }


		public new SshLoginView View { get { return (SshLoginView)base.View; } }

		#endregion



		#region Methods

	    public override void AwakeFromNib()
	    {
	        base.AwakeFromNib();

			headerView.Title = UIResources.FrmSSHLogin_WizardTitle;
			headerView.Image = ImageResources.RibbonSshLarge;
		}
		#endregion

		#region Outlets

		[Outlet]
		private HeaderView headerView { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		#endregion
	}
}
