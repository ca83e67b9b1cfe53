using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [RegisterAttribute("SshLoginView")]
	public partial class SshLoginView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public SshLoginView(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public SshLoginView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}

    [RegisterAttribute("SshLoginViewController")]    
	public partial class SshLoginViewController : BasePasswordViewController
	{
		#region Constructors
		
		// Called when created from unmanaged code
		public SshLoginViewController(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public SshLoginViewController(NSCoder coder) : base(coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public SshLoginViewController() : base("SshLoginView")
		{
		}

        #endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			this.headerView.Title = UIResources.FrmSSHLogin_WizardTitle;
			this.headerView.Image = ImageResources.RibbonSshLarge;
		}
		
		#region Properties

		/// <summary>
		/// Setter raises no change notification, so a value assigned in code does not update a
		/// bound field.
		/// </summary>
		string _password;
		
		[Export("password")]
		public string Password 
		{
			get { return _password; }
			set { _password = value; }
		}
		
		/// <summary>
		/// Also has no change notification; bindings see only values entered through the view.
		/// </summary>
		string _userName;
		
		[Export("userName")]
		public string UserName 
		{
			get { return _userName; }
			set { _userName = value; }
		}
		
		public new SshLoginView View
		{
			get
			{
				return (SshLoginView)base.View;
			}	
		}
		
		#endregion
	}
}
