/*
 * A password page whose LoadView sets the header title and lock image and prepares a Clear button,
 * then hands over to the base controller. The button reaches the base through
 * AdditionalDialogControls. Password and the force-clear flag are exported for Cocoa key-value
 * access.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("OfflinePasswordViewController")]
	public partial class OfflinePasswordViewController : BasePasswordViewController
	{
		#region Fields

		private readonly NSButton _clearButton = new NSButton();
		private string _password;
		private bool _forceClear;

		#endregion

		#region Constructors

		public OfflinePasswordViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public OfflinePasswordViewController(NSCoder coder) : base(coder)
		{
		}

		public OfflinePasswordViewController() : base(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37344))
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Each read returns a new array, but it always holds the same button instance.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				return new[] { _clearButton };
			}
		}
        
		[Outlet]
		HeaderView headerView { get; set; }

		/// <summary>
		/// Read only once, in LoadView, to decide the Clear button's visibility, so it has to be
		/// set before the view loads.
		/// </summary>
		[Export("isForceClearVisible")]
		public bool IsForceClearVisible
		{
			get { return _forceClear; }
			set { _forceClear = value; }
		}

		[Export("password")]
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

		/// <summary>
		/// Hides the base View with a typed cast; throws InvalidCastException if the loaded view is
		/// not an OfflinePasswordView.
		/// </summary>
		public OfflinePasswordView View
		{
			get { return (OfflinePasswordView)base.View; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// The button is configured before base.LoadView runs.
		/// </summary>
		public override void LoadView()
		{
			headerView.Title = UIResources.FrmOfflinePassword_WizardTitle;
			headerView.Image = ImageResources.RibbonLockLarge;

			_clearButton.Title = UIResources.butClear;
			_clearButton.BezelStyle = NSBezelStyle.Rounded;
			_clearButton.Bordered = true;
			_clearButton.Font = NSFont.SystemFontOfSize(13);
			_clearButton.SetButtonType(NSButtonType.MomentaryPushIn);
			// Offline files are deleted only after confirmation, but the dialog host, if any, is
			// closed whether the user confirms or declines.
			_clearButton.Activated += (sender, e) =>
			{
				if (Kernel.UIService.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToDelete))
				{
					OfflineManager.ClearAllOfflineFiles();
				}

				if (DialogHost != null)
				{
					DialogHost.Close();
				}
			};

			_clearButton.Hidden = !IsForceClearVisible;

			base.LoadView();
		}

		#endregion
	}
}
