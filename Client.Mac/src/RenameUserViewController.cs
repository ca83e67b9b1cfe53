/*
 * Lets a dialog rename a user. The new name is exported as newName for binding, and each change
 * re-checks whether OK is enabled. On OK it puts the name on the entity and asks the security
 * manager to save it. On failure it restores the old name, shows a message and rejects the OK.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RenameUserViewController")]
	public class RenameUserViewController : BaseViewController
	{
		#region Fields

		private readonly ISecurityManager securityManager;
		private readonly string oldName;
		private readonly UserEntity user;
		private string newName;

		#endregion

		#region Constructors

		public RenameUserViewController(IntPtr handle) : base(handle) {}

		[Export("initWithCoder:")]
		public RenameUserViewController(NSCoder coder) : base(coder) {}

		public RenameUserViewController(UserEntity user, ISecurityManager manager) : base("RenameUserViewController", NSBundle.MainBundle)
		{
			// The old name is captured once, so later changes to the entity do not affect the
			// comparison.
			this.oldName = user.UserSecurity.Name;
			this.securityManager = manager;
			this.user = user;
		}

		#endregion

		#region Outlets

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (this.hvHeaderView != null)
			{
				this.hvHeaderView.Dispose();
				this.hvHeaderView = null;
			}
		}

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.hvHeaderView.Image = ImageResources.RibbonUsersLarge;
			this.hvHeaderView.Title = UIResources.FrmRenameUser_WizardTitle;

			if (this.DialogHost != null)
			{
			    // At load newName is still null, which NullToEmpty turns into "", so OK starts
			    // disabled. Only the emptiness test trims: "Admin " differs from "Admin" and
			    // enables OK, while "admin" matches ignoring case and keeps OK disabled.
			    this.DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(StringUtils.NullToEmpty(this.newName).Trim()) && !string.Equals(this.newName, this.oldName, StringComparison.OrdinalIgnoreCase);
			}
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// The name is set on the entity first because UpdateUserName receives the whole
			// entity.
			this.user.UserSecurity.Name = this.NewName;

			if (!this.securityManager.UpdateUserName(this.user))
			{
				// Restoring the old name keeps the in-memory entity in step with the failed save
				// before OK is rejected.
				this.user.UserSecurity.Name = this.OldName;
				Kernel.UIService.ShowValidationMessage(MsgResources.AnErrorOccuredUnableToUpdateTheUserName);
				return false;
			}
			return true;
		}

		#endregion

		#region Properties

		[Export("newName")]
		public string NewName
		{
			get
			{
				return this.newName;
			}
			set
			{
				this.WillChangeValue("newName");
				this.newName = value;
				this.DidChangeValue("newName");

				// DialogHost can be null before the controller is hosted, so the check is skipped
				// then and rerun in AwakeFromNib.
				if (this.DialogHost != null)
				{
				    this.DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(StringUtils.NullToEmpty(this.newName).Trim()) && !string.Equals(this.newName, this.oldName, StringComparison.OrdinalIgnoreCase);
			    }
            }
        }

		[Export("oldName")]
		public string OldName
		{
			get
			{
				return this.oldName;
			}
		}

		#pragma warning disable 109
		public new RenameUserView View
		{
			get
			{
				return (RenameUserView)base.View;
			}
		}
		#pragma warning restore 109

		#endregion
	}
}
