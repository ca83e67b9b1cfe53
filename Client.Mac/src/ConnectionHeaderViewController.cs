using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Windows.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

using Client.Controls;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using NSGraphics = Client.NSGraphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionHeaderViewController")]
	public class ConnectionHeaderViewController : ConnectionModelViewController
	{
		/// <summary>
		/// These fields are null until AwakeFromNib assigns them, and SetControlStates dereferences
		/// every one of them.
		/// </summary>
		private NSButton btnLockIcon;
		private NSButton btnRunningIcon;
		private NSButton btnCheckOutIcon;
		private NSButton btnStatus;
		private NSButton btnShortCut;
		private NSButton btnJump;
		private NSButton btnLocal;
		private NSButton btnUser;
		private NSButton btnAttachment;
		private NSButton btnTodo;
		private NSButton btnConnectEmbedded;
		private NSButton btnConsole;
		private NSButton btnFavorite;

		#region Constructor
		public ConnectionHeaderViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionHeaderViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the "ConnectionHeaderView" nib and keeps the source whose
		/// CurrentConnectionWithGroup the click handlers act on.
		/// </summary>
		public ConnectionHeaderViewController (IConnectionSourceMac connectionSource) : base ("ConnectionHeaderView")
		{
			this.Source = connectionSource;
		}

		#endregion

	    #region UI

		[Outlet]
		private ActionBar abIcons { get; set; }

		/// <summary>
		/// Disposes the outlet and nulls it, so a repeated call finds null and does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (abIcons != null)
			{
				abIcons.Dispose ();
				abIcons = null;
			}
		}

        /// <summary>
        /// The explicit cast throws InvalidCastException if the loaded view is not a
        /// ConnectionHeaderView.
        /// </summary>
        public ConnectionHeaderView View
        {
            get
            {
                return (ConnectionHeaderView) base.View;
            }
        }

        #endregion

        private bool IsOnline
        {
            get
            {
                return !OfflineManager.IsOffline;
            }
        }

        private IConnectionSourceMac Source { get; set; }

        #region Base Class Override

        public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			abIcons.Bordered = false;
			abIcons.AlignLeft = false;

			// The first three icons are passive indicators with empty tooltips here;
			// SetControlStates later fills in their tooltips from ConnectionStateManager.
			btnLockIcon = abIcons.AddIcon (Resources.LockTemplate, string.Empty);
			btnLockIcon.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btnRunningIcon = abIcons.AddIcon (Resources.ConnectTemplate, string.Empty);
			btnRunningIcon.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btnCheckOutIcon = abIcons.AddIcon (Resources.CheckOutTemplate, string.Empty);
			btnCheckOutIcon.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			// ProportionallyDown shrinks a large status image but never enlarges a small one,
			// unlike the UpOrDown scaling used on the template icons.
			btnStatus = abIcons.AddIcon (ImageResources.RibbonStatusSmall, UIResources.lblDefault);
			btnStatus.ImageScaling = NSImageScale.ProportionallyDown;

			btnShortCut = abIcons.AddIcon (Resources.ShortcutTemplate, UIResources.lblShortcut_ToolTip);
			btnShortCut.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btnJump = abIcons.AddIcon (Resources.JumpTemplate, UIResources.lblJump_Tooltip);
			btnJump.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			// The Local and User override buttons follow the same steps: they stop if the
			// enterprise check fails or there is no current connection, and they differ only in
			// the OverrideMode they pass.
			btnLocal = abIcons.AddActionButton ((o, e) =>
			{
				if (!Kernel.RegistrationService.ValidateEnterprise ())
				{
					return;
				}

				Connection connection = this.Source.CurrentConnectionWithGroup;
				if (connection == null)
				{
					return;
				}

				Kernel.ConnectionOverrideService.EditConnectionOverride (connection, OverrideMode.Local);
			}, Resources.LocalSpecificTemplate, UIResources.lblEditEntryLocalMachineSpecificSettings_ToolTip);
			btnLocal.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btnUser = abIcons.AddActionButton ((o, e) =>
			{
				if (!Kernel.RegistrationService.ValidateEnterprise ())
				{
					return;
				}

				Connection connection = this.Source.CurrentConnectionWithGroup;
				if (connection == null)
				{
					return;
				}

				Kernel.ConnectionOverrideService.EditConnectionOverride (connection, OverrideMode.User);
			}, Resources.UserSpecificTemplate, UIResources.lblEditEntryUserSpecificSettings_ToolTip);
			btnUser.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			// The list's "Connection" binding points at this controller's "Connection" key, so the
			// list follows the bound connection, while the embedded form is opened for the
			// source's current connection.
			btnAttachment = abIcons.AddActionButton ((o, e) =>
			{
				if (ConnectionModel != null)
				{
					AttachmentListViewController controller = new AttachmentListViewController (true);
					controller.Bind ((NSString)"Connection", this, "Connection", ObjectHelper.NSDictionaryEmpty);
					EmbeddedViewManager.OpenEmbeddedForm (this.Source.CurrentConnectionWithGroup, controller);
				}
			}, Resources.AttachmentTemplate, UIResources.lblViewAttachments_ToolTip);
			btnAttachment.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btnTodo = abIcons.AddActionButton ((o, e) =>
			{
				if (this.Source.CurrentConnectionWithGroup == null)
				{
					return;
				}

				if (ConnectionModel != null)
				{
					EmbeddedTodoViewController controller = new EmbeddedTodoViewController (this.Source.CurrentConnectionWithGroup);
					EmbeddedViewManager.OpenEmbeddedForm (this.Source.CurrentConnectionWithGroup, controller);
					if (controller.TodoTableView != null)
					{
						controller.TodoTableView.RefreshData (new TodoFilter ()
						{
							ConnectionID = controller.Connection.ID
						});
					}
				}
			}, Resources.TodoTemplate, UIResources.lblViewTodo_ToolTip);
			btnTodo.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btnConnectEmbedded = abIcons.AddIcon (Resources.ConnectEmbeddedTemplate, UIResources.lblEmbedded_ToolTip);
			btnConnectEmbedded.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btnConsole = abIcons.AddIcon (Resources.ConnectConsoleTemplate, UIResources.lblConsole_ToolTip);
			btnConsole.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			// The toggle reads the current local-favorite membership and flips it, then reruns
			// SetControlStates so that btnFavorite.State matches. Any exception goes to
			// ErrorManager instead of escaping the click.
			btnFavorite = abIcons.AddToggleButton ((sender, e) =>
			{
				try
				{
					if (ConnectionModel == null || ConnectionModel.Connection == null)
					{
						return;
					}

					if (FavoriteManager.IsLocalFavorite (ConnectionModel.Connection))
					{
						ActionManager.RemoveFromLocalFavorite (Source);
					}
					else
					{
						ActionManager.AddToLocalFavorite (Source);
					}

					this.SetControlStates ();
				}
				catch (Exception ex)
				{
					ErrorManager.HandleError (ex);
				}
			}, ImageResources.RibbonFlagFavoriteSmall, ImageResources.RibbonUnflagFavoriteSmall, string.Empty);
			btnFavorite.ImageScaling = NSImageScale.ProportionallyDown;

			// This first pass sets the icons' visibility before any connection change arrives.
			SetControlStates();
		}

		public void SetControlStates ()
		{
			// With no model or no connection, every icon is hidden, including the action buttons,
			// so none of them can be clicked.
			if (this.ConnectionModel == null || this.ConnectionModel.Connection == null)
			{
				this.btnLockIcon.Hidden = true;
				this.btnRunningIcon.Hidden = true;
				this.btnCheckOutIcon.Hidden = true;
				this.btnStatus.Hidden = true;
				this.btnShortCut.Hidden = true;
				this.btnJump.Hidden = true;
				this.btnLocal.Hidden = true;
				this.btnUser.Hidden = true;
				this.btnAttachment.Hidden = true;
				this.btnTodo.Hidden = true;
				this.btnConnectEmbedded.Hidden = true;
				this.btnConsole.Hidden = true;
				this.btnFavorite.Hidden = true;
			}
			else
			{
				var connection = this.ConnectionModel.Connection;

				this.btnLockIcon.Hidden = !ConnectionStateManager.IsLockEditElsewhere (connection);
				this.btnLockIcon.ToolTip = ConnectionStateManager.GetLockEditToolTip (connection);
				this.btnRunningIcon.Hidden = !ConnectionStateManager.IsRunningElsewhere(connection);
				this.btnRunningIcon.ToolTip = ConnectionStateManager.GetRunningToolTip(connection, Engine);
				
				this.btnCheckOutIcon.Hidden = !ConnectionStateManager.IsCheckedOut(connection, false);
				this.btnCheckOutIcon.ToolTip = ConnectionStateManager.GetCheckOutToolTip(connection);

				// The image and tooltip are assigned even when the status image is null, in which
				// case the button is hidden.
				this.btnStatus.Hidden = this.ConnectionModel.ImageStatus == null;
				this.btnStatus.Image = this.ConnectionModel.ImageStatus;
				this.btnStatus.ToolTip = this.ConnectionModel.StatusTitle;

				// In OnlyShortcutRoot mode, a shortcut that is the shortcut root is hidden and a
				// non-root shortcut is shown. Any mode not listed here leaves Hidden as the
				// previous call left it.
				switch (OptionManager.Options.ShortcutOverlayMode)
				{
					case ShortcutOverlayMode.AllShortcuts:
						this.btnShortCut.Hidden = connection == null || !connection.IsShortcut;
						break;
					case ShortcutOverlayMode.OnlyShortcutRoot:
						this.btnShortCut.Hidden = !(connection != null && connection.IsShortcut) || connection.IsShortcutRoot;
						break;
					case ShortcutOverlayMode.None:
						this.btnShortCut.Hidden = true;
						break;
				}

				// Both listed clues show the jump icon only when
				// ApplicationManager.IsRemoteDesktopManager is set and the connection is a jump.
				// Every other value hides it.
				switch (OptionManager.Options.JumpDisplayClue)
				{
					case JumpDisplayClue.AllJumpConnection:
					case JumpDisplayClue.OnlyJumpState:
						this.btnJump.Hidden = !ApplicationManager.IsRemoteDesktopManager || !connection.IsJump;
						break;
					default:
						this.btnJump.Hidden = true;
						break;
				}
				
				// With OverrideMode LocalUser, both btnLocal and btnUser are shown; with Local,
				// only btnLocal is shown; with User, only btnUser is shown.
				this.btnLocal.Hidden = connection.OverrideMode != ConnectionSettingOverrideMode.Local && connection.OverrideMode != ConnectionSettingOverrideMode.LocalUser;
				this.btnUser.Hidden = connection.OverrideMode != ConnectionSettingOverrideMode.User && connection.OverrideMode != ConnectionSettingOverrideMode.LocalUser;

				// When offline, the User button stays visible but is disabled.
				this.btnUser.Enabled = !OfflineManager.IsOffline;

				this.btnAttachment.Hidden = !(
					ConnectionManager.DataSource.Attachment.IsSupported
					&& (!Kernel.PrivateConnectionService.IsCurrent && connection != null && connection.Stats.AttachmentCount > 0)
				);
				
				this.btnTodo.Hidden = !(
					ConnectionManager.DataSource.Todo.IsSupported
					&& (!Kernel.PrivateConnectionService.IsCurrent && connection != null && connection.Stats.TodoOpenCount > 0)
				);

				this.btnConsole.Hidden = connection == null || !connection.Console;
				this.btnConnectEmbedded.Hidden = connection == null || !connection.OpenEmbedded;

				// The button is hidden where local favorites are unsupported, and its State
				// mirrors current membership.
				this.btnFavorite.Hidden = !FavoriteManager.SupportLocalFavorite(connection);
				this.btnFavorite.State = FavoriteManager.IsLocalFavorite(connection) ? NSCellStateValue.On : NSCellStateValue.Off;
			}
		}

		/// <summary>
		/// Fills the image bounds with the tint using SourceIn, so only the image's non-transparent
		/// pixels take the colour. Clearing Template stops AppKit from recolouring the result as a
		/// template image.
		/// </summary>
		public NSImage TintImageWithColor(NSImage image, NSColor tint)
		{
			var imageCopy = image.Copy() as NSImage;
			var imageBounds = new CoreGraphics.CGRect(0, 0, image.Size.Width, image.Size.Height);

			imageCopy.LockFocus();
			tint.Set();
			NSGraphics.RectFill(imageBounds, NSCompositingOperation.SourceIn);
			imageCopy.UnlockFocus();
			imageCopy.Template = false;

			return imageCopy;
		}

		/// <summary>
		/// The base handling runs first, then the icons are recomputed for the new connection.
		/// </summary>
		protected override void ConnectionDidChange()
		{
			base.ConnectionDidChange();
			this.SetControlStates();
		}

		#endregion
	}
}
