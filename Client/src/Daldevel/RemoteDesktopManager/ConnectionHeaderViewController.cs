/*
 * Fills the connection header's action bar with status icons and action buttons, then shows,
 * hides, tooltips and toggles them to match the current connection model. AwakeFromNib creates all
 * the buttons once and ends by calling SetControlStates. ConnectionDidChange and ToggleFavorite
 * call it again, so the icons follow the connection. Visibility is read from ConnectionModel,
 * while the click handlers act on the connection source given to the constructor. The button
 * fields are assigned only in AwakeFromNib, so SetControlStates needs that to have run first.
 */
using System;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Samples;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static AppKit.NSWorkspace;

namespace Daldevel.RemoteDesktopManager
{
	public partial class ConnectionHeaderViewController : ConnectionModelViewController
	{
		/// <summary>
		/// Each button field stays null until AwakeFromNib assigns it.
		/// </summary>
		NSButton btLock;
		NSButton btRunning;
		NSButton btCheckout;
		NSButton btStatus;
		NSButton btShortcut;
		NSButton btJump;
		NSButton btLocal;
		NSButton btUser;
		NSButton btAttachment;
		NSButton btTodo;
		NSButton btConsole;
		NSButton btEmbedded;
		NSButton btFavorite;
		/// <summary>
		/// Only the constructor that takes a source assigns this; the handle and coder constructors
		/// leave it unassigned.
		/// </summary>
		IConnectionSourceMac connectionSource;

		#region Properties

		/// <summary>
		/// Used only to enable or disable the user override button.
		/// </summary>
		bool IsOnline => !OfflineManager.IsOffline;
		/// <summary>
		/// Casts the base view, so the nib's root view must be a ConnectionHeaderView or the cast
		/// throws.
		/// </summary>
		public new ConnectionHeaderView View => (ConnectionHeaderView)base.View;

		IConnectionSourceMac Source {
			get => connectionSource;
			set => connectionSource = value;
		}
		#endregion

		#region Constructors
		public ConnectionHeaderViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ConnectionHeaderViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the nib named "ConnectionHeaderView" and keeps the source that the click handlers
		/// use.
		/// </summary>
		public ConnectionHeaderViewController(IConnectionSourceMac connectionSource) : base("ConnectionHeaderView") => Source = connectionSource;
		#endregion

		#region View Override

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			abIcons.Bordered = false;
			abIcons.AlignLeft = false;

			// AddIcon gives a button with no handler wired here, while AddActionButton and
			// AddToggleButton also attach the given handler.
			btLock = abIcons.AddIcon(Resources.LockTemplate);
			btLock.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btRunning = abIcons.AddIcon(Resources.ConnectTemplate);
			btRunning.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btCheckout = abIcons.AddIcon(Resources.CheckOutTemplate);
			btCheckout.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			// The image given here is replaced by the model's status image in SetControlStates;
			// ProportionallyDown shrinks a larger image but never enlarges a smaller one.
			btStatus = abIcons.AddIcon(ImageResources.RibbonStatusSmall, UIResources.lblDefault); 
			btStatus.ImageScaling = NSImageScale.ProportionallyDown;

			btShortcut = abIcons.AddIcon(Resources.ShortcutTemplate, UIResources.lblShortcut_ToolTip);
			btShortcut.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btJump = abIcons.AddIcon(Resources.JumpTemplate, UIResources.lblJump_Tooltip);
			btJump.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btLocal = abIcons.AddActionButton(LocalOverride, Resources.LocalSpecificTemplate, UIResources.lblEditEntryLocalMachineSpecificSettings_ToolTip);
			btLocal.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btUser = abIcons.AddActionButton(UserOverride, Resources.UserSpecificTemplate, UIResources.lblEditEntryUserSpecificSettings_ToolTip);
			btUser.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btAttachment = abIcons.AddActionButton(Attachment, Resources.AttachmentTemplate, UIResources.lblViewAttachments_ToolTip);
			btAttachment.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btTodo = abIcons.AddActionButton(Todo, Resources.TodoTemplate, UIResources.lblViewTodo_ToolTip);
			btTodo.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btEmbedded = abIcons.AddIcon(Resources.ConnectEmbeddedTemplate, UIResources.lblEmbedded_ToolTip);
			btEmbedded.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			btConsole = abIcons.AddIcon(Resources.ConnectConsoleTemplate, UIResources.lblConsole_ToolTip);
			btConsole.ImageScaling = NSImageScale.ProportionallyUpOrDown;

			// The two images go with the toggle's on and off states, and SetControlStates sets
			// that state from the favorite list.
			btFavorite = abIcons.AddToggleButton(ToggleFavorite, ImageResources.RibbonFlagFavoriteSmall, ImageResources.RibbonUnflagFavoriteSmall);
			btFavorite.ImageScaling = NSImageScale.ProportionallyDown;

			// The model may not be set yet at load; in that case every button is hidden.
			SetControlStates();
		}

		public void SetControlStates()
		{
			// With no model or no connection, all thirteen buttons are hidden rather than left
			// showing a previous connection's state.
			if (ConnectionModel == null || ConnectionModel.Connection == null)
			{
				btLock.Hidden = true;
				btRunning.Hidden = true;
				btCheckout.Hidden = true;
				btStatus.Hidden = true;
				btShortcut.Hidden = true;
				btJump.Hidden = true;
				btLocal.Hidden = true;
				btUser.Hidden = true;
				btAttachment.Hidden = true;
				btTodo.Hidden = true;
				btEmbedded.Hidden = true;
				btConsole.Hidden = true;
				btFavorite.Hidden = true;
			}
			else
			{
				var connection = ConnectionModel.Connection;

				// Tooltips are set even when the icon is hidden, so they are already in place when
				// it appears.
				btLock.Hidden = !ConnectionStateManager.IsLockEditElsewhere(connection);
				btLock.ToolTip = ConnectionStateManager.GetLockEditToolTip(connection);
				btRunning.Hidden = !ConnectionStateManager.IsRunningElsewhere(connection);
				btRunning.ToolTip = ConnectionStateManager.GetRunningToolTip(connection);
				btCheckout.Hidden = !ConnectionStateManager.IsCheckedOut(connection);
				btCheckout.ToolTip = ConnectionStateManager.GetCheckOutToolTip(connection);

				// Hidden when the model has no status image.
				btStatus.Hidden = ConnectionModel.ImageStatus == null;
				btStatus.Image = ConnectionModel.ImageStatus;
				btStatus.ToolTip = ConnectionModel.StatusTitle;

				// Under OnlyOnRootConnection the icon shows only when IsShortcut and
				// IsShortcutRoot are both true. Under OnlyOnShortcut it shows when IsShortcut is
				// true and IsShortcutRoot is false. Any other mode leaves Hidden as the previous
				// call set it.
				switch (OptionManager.Options.ShortcutOverlayMode)
				{
					case ShortcutOverlayMode.OnlyOnRootConnection:
						btShortcut.Hidden = connection == null || !connection.IsShortcut || !connection.IsShortcutRoot;
						break;

					case ShortcutOverlayMode.OnlyOnShortcut:
						btShortcut.Hidden = connection == null || (!connection.IsShortcut || connection.IsShortcutRoot);
						break;

					case ShortcutOverlayMode.None:
						btShortcut.Hidden = true;
						break;
				}

				// Both first-authentication clues show the jump icon only when running as Remote
				// Desktop Manager and the connection is a jump; every other clue hides it.
				switch (OptionManager.Options.JumpDisplayClue)
				{
					case JumpDisplayClue.LauncherFirstAuthentication:
					case JumpDisplayClue.IconFirstAuthentication:
						btJump.Hidden = !ApplicationManager.IsRemoteDesktopManager || !connection.IsJump;
						break;

					default:
						btJump.Hidden = true;
						break;
				}

				// An OverrideMode of Both shows the local and user buttons together. Local shows
				// only the local button, and User only the user button.
				btLocal.Hidden = (connection.OverrideMode != ConnectionSettingOverrideMode.Local) && connection.OverrideMode != ConnectionSettingOverrideMode.Both;
				btUser.Hidden = (connection.OverrideMode != ConnectionSettingOverrideMode.User) && connection.OverrideMode != ConnectionSettingOverrideMode.Both;
				// Offline, the user override button stays visible but cannot be clicked.
				btUser.Enabled = IsOnline;
				// Shown only when the data source supports attachments, the private connection
				// service is not current, and the count is at least one; a count of zero hides it.
				btAttachment.Hidden = !ConnectionManager.DataSource.Attachment.IsSupported || Kernel.PrivateConnectionService.IsCurrent || connection == null || connection.Stats.AttachmentCount <= 0;
				btTodo.Hidden = !ConnectionManager.DataSource.Todo.IsSupported || Kernel.PrivateConnectionService.IsCurrent || connection == null || connection.Stats.TodoOpenCount <= 0;

				btConsole.Hidden = connection == null || !connection.Console;
				btEmbedded.Hidden = connection == null || !connection.OpenEmbedded;
				btFavorite.Hidden = !FavoriteManager.SupportLocalFavorite(connection);
				btFavorite.State = FavoriteManager.IsLocalFavorite(connection) ? NSCellStateValue.On : NSCellStateValue.Off;
			}
		}

		/// <summary>
		/// Works on a copy, so the given image is untouched. SourceAtop paints the tint only where
		/// the copy already has opaque pixels. Clearing Template stops AppKit from recolouring the
		/// result.
		/// </summary>
		public NSImage TintImageWithColor(NSImage image, NSColor tint)
		{
			NSImage copy = image.Copy() as NSImage;
			CoreGraphics.CGRect r = new CoreGraphics.CGRect(0, 0, image.Size.Width, image.Size.Height);

			// Drawing goes into the copy only between LockFocus and UnlockFocus, so the two calls
			// must stay paired around the fill.
			copy.LockFocus();
			tint.Set();
			NSGraphics.RectFill(r, NSCompositingOperation.SourceAtop);
			copy.UnlockFocus();
			copy.Template = false;

			return copy;
		}

		#endregion

		#region Datasource

		/// <summary>
		/// The base handling runs before the refresh, so SetControlStates reads the updated model.
		/// </summary>
		protected override void ConnectionDidChange()
		{
			base.ConnectionDidChange();
			SetControlStates();
		}

		#endregion

		#region Events

		void LocalOverride(object sender, EventArgs e)
		{
			// The enterprise check comes before the connection lookup and fails silently;
			// UserOverride follows the same order.
			if (!Kernel.RegistrationService.ValidateEnterprise())
			{
				return;
			}

			// The connection comes from the source, not from ConnectionModel, which only drives
			// visibility.
			var connection = Source.CurrentConnectionWithGroup;
			if (connection == null)
			{
				return;
			}

			Kernel.ConnectionOverrideService.EditConnectionOverride(connection, OverrideMode.Local);
		}

		void UserOverride(object sender, EventArgs e)
		{
			if (!Kernel.RegistrationService.ValidateEnterprise())
			{
				return;
			}

			var connection = Source.CurrentConnectionWithGroup;
			if (connection == null)
			{
				return;
			}

			Kernel.ConnectionOverrideService.EditConnectionOverride(connection, OverrideMode.User);
		}

		/// <summary>
		/// Any exception is passed to ErrorManager instead of escaping the button action.
		/// </summary>
		private void ToggleFavorite(object sender, EventArgs e)
		{
			try
			{
				if (ConnectionModel == null || ConnectionModel.Connection == null)
				{
					return;
				}
				// The current favorite state picks add or remove, and the refresh afterwards
				// updates the toggle's state.
				if (FavoriteManager.IsLocalFavorite(ConnectionModel.Connection))
				{
					ActionManager.RemoveFromLocalFavorite(Source);
				}
				else
				{
					ActionManager.AddToLocalFavorite(Source);
				}
				SetControlStates();
			}
			catch (Exception ex)
			{
				ErrorManager.HandleError(ex);
			}
		}

		void Attachment(object sender, EventArgs e)
		{
			if (ConnectionModel != null)
			{
				var vc = new AttachmentListViewController(true);
				// The new controller's "Record" binding follows this controller's "Record" key
				// path, so it shows the same record.
				vc.Bind(new NSString("Record"), this, "Record", ObjectHelper.NSDictionaryEmpty);
				EmbeddedViewManager.OpenEmbeddedForm(Source.CurrentConnectionWithGroup, vc);
			}
		}

		void Todo(object sender, EventArgs e)
		{
			if (Source.CurrentConnectionWithGroup == null)
			{
				return;
			}

			if (ConnectionModel != null)
			{
				var vc = new EmbeddedTodoViewController(Source.CurrentConnectionWithGroup);
				EmbeddedViewManager.OpenEmbeddedForm(Source.CurrentConnectionWithGroup, vc);
				vc.TodoTableView?.RefreshData(new TodoFilter {ConnectionID = vc.Connection.ID});
			}
		}

		#endregion
	}
}
