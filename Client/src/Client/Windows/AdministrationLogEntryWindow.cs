/*
 * Shows one connection log record in a modal dialog. The constructor copies each field of the
 * record into its own text box once, and nothing is read back.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows
{
	public class AdministrationLogEntryWindow : BaseModalDialog
	{
		[Builder.Object] private readonly TextView txtMessage = null;
		[Builder.Object] private readonly Entry txtDate = null;
		[Builder.Object] private readonly Entry txtUsername = null;
		[Builder.Object] private readonly Entry txtDatabaseUsername = null;
		[Builder.Object] private readonly Entry txtHost = null;
		[Builder.Object] private readonly Entry txtMessageType = null;
		[Builder.Object] private readonly Entry txtApplication = null;
		[Builder.Object] private readonly Entry txtVersion = null;

		public AdministrationLogEntryWindow(ConnectionLogEntity logEntity) : this(logEntity, BuilderHelper.CreateBuilder())
		{
		}

		private AdministrationLogEntryWindow(ConnectionLogEntity logEntity, Builder builder) : base(builder.GetRawOwnedObject("AdministrationLogEntryWindow"))
		{
			builder.Autoconnect((object)this);
			BuilderHelper.Translate(this);

			// Null fields become empty strings, so every box gets a value.
			txtDate.Text = FormatManager.FormatDateTime(logEntity.StartDateTime) ?? string.Empty;
			txtApplication.Text = logEntity.Application ?? string.Empty;
			txtVersion.Text = logEntity.Version ?? string.Empty;
			// A missing message type falls back to 0 before the enum cast, so the text shown is
			// the localized name of whatever value 0 is in ConnectionLogMessage.
			txtMessageType.Text = LocalizationManager.GetEnumText((ConnectionLogMessage) logEntity.MessageType.GetValueOrDefault());
			txtDatabaseUsername.Text = logEntity.LoggedUserName ?? string.Empty;
			txtUsername.Text = logEntity.Username ?? string.Empty;
			txtHost.Text = logEntity.MachineName ?? string.Empty;
			txtMessage.Buffer.Text = logEntity.Message ?? string.Empty;
		}
	}
}
