/*
 * Edits a connection's log-event settings: a prompt for browser extension links, plus an open
 * section and a credentials-viewed section, each with a logs mode combo and checkboxes for
 * prompting and for requiring a comment or ticket number. LoadSettings fills the controls from
 * Connection.Events and populates both combos with an extra Inherited entry. The toggle and
 * mode-change handlers only refresh control states, and SaveInConnection writes the values back.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Utils;
using Gtk;

namespace Client.Views.Connections
{
	public partial class ConnectionDataEntryLogSettingsView
		: BaseConnectionSettingsView
	{
#pragma warning disable 169
#pragma warning disable 649

		/// <summary>
		/// Index of the model column from which CurrentOpenLogsMode and CurrentViewLogsMode read
		/// the LogsMode value.
		/// </summary>
		private const int COMBO_BOX_VALUE = 1;

		[Builder.Object] private readonly CheckButton chkOpenCommentPromptOnBrowserExtensionLink;
		[Builder.Object] private readonly CheckButton chkOpenCommentPrompt;
		[Builder.Object] private readonly CheckButton chkOpenCommentIsRequired;
		[Builder.Object] private readonly CheckButton chkOpenTicketNumberIsRequired;
		[Builder.Object] private readonly CheckButton chkPromptForCommentOnCredentialsViewed;
		[Builder.Object] private readonly CheckButton chkCredentialsViewedCommentIsRequired;
		[Builder.Object] private readonly CheckButton chkCredentialsViewedTicketNumberIsRequired;
		[Builder.Object] private readonly ComboBox cbOpenLogsMode;
		[Builder.Object] private readonly ComboBox cbViewLogsMode;
		[Builder.Object] private readonly SizeGroup sgOpenLogs;
		[Builder.Object] private readonly SizeGroup sgViewLogs;

#pragma warning restore 169
#pragma warning restore 649

		public ConnectionDataEntryLogSettingsView(Connection connection)
			: base(connection, ConnectionEditMode.Edit, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionDataEntryLogSettingsView.cs")
		{
			LoadSettings();
			SetControlStates();
		}

		/// <summary>
		/// With no active item the mode falls back to Inherited, so an empty selection is saved as
		/// inherited.
		/// </summary>
		private LogsMode CurrentOpenLogsMode
		{
			get
			{
				return cbOpenLogsMode.GetActiveIter(out var iter)
					? (LogsMode)cbOpenLogsMode.Model.GetValue(iter, COMBO_BOX_VALUE)
					: LogsMode.Inherited;
			}
		}

		private LogsMode CurrentViewLogsMode
		{
			get
			{
				return cbViewLogsMode.GetActiveIter(out var iter)
					? (LogsMode)cbViewLogsMode.Model.GetValue(iter, COMBO_BOX_VALUE)
					: LogsMode.Inherited;
			}
		}

		public override bool SaveInConnection(Connection connectionToSave)
		{
			connectionToSave.Events.OpenCommentPromptOnBrowserExtensionLink = chkOpenCommentPromptOnBrowserExtensionLink.Active;

			connectionToSave.Events.OpenLogsMode = CurrentOpenLogsMode;
			// Inherited clears all three open flags regardless of what the checkboxes show.
			if (connectionToSave.Events.OpenLogsMode == LogsMode.Inherited)
			{
				connectionToSave.Events.OpenCommentPrompt = false;
				connectionToSave.Events.OpenCommentIsRequired = false;
				connectionToSave.Events.TicketNumberIsRequiredOnOpen = false;
			}
			else
			{
				connectionToSave.Events.OpenCommentPrompt = chkOpenCommentPrompt.Active;
				// The open requirements are kept only when their checkbox is both checked and
				// enabled. The view section instead requires its prompt checkbox to be checked: a
				// checked comment-required box with the prompt unchecked saves as false.
				connectionToSave.Events.OpenCommentIsRequired = chkOpenCommentIsRequired.Active && chkOpenCommentIsRequired.Sensitive;
				connectionToSave.Events.TicketNumberIsRequiredOnOpen = chkOpenTicketNumberIsRequired.Active && chkOpenTicketNumberIsRequired.Sensitive;
			}

			connectionToSave.Events.ViewLogsMode = CurrentViewLogsMode;
			if (connectionToSave.Events.ViewLogsMode == LogsMode.Inherited)
			{
				connectionToSave.Events.CredentialViewedPrompt = false;
				connectionToSave.Events.CredentialViewedCommentIsRequired = false;
				connectionToSave.Events.TicketNumberIsRequiredOnCredentialViewed = false;
			}
			else
			{
				connectionToSave.Events.CredentialViewedPrompt = chkPromptForCommentOnCredentialsViewed.Active;
				connectionToSave.Events.CredentialViewedCommentIsRequired = chkCredentialsViewedCommentIsRequired.Active && chkPromptForCommentOnCredentialsViewed.Active;
				connectionToSave.Events.TicketNumberIsRequiredOnCredentialViewed = chkCredentialsViewedTicketNumberIsRequired.Active && chkPromptForCommentOnCredentialsViewed.Active;
			}

			return true;
		}

		private void LoadSettings()
		{
			// The same one-entry dictionary is passed to both combos, so each offers a localized
			// Inherited choice.
			var logsOptions = new Dictionary<LogsMode, string>
			{
				{ LogsMode.Inherited, UIResources.lblInherited }
			};

			// Prompt on browser extension link
			chkOpenCommentPromptOnBrowserExtensionLink.Active = Connection.Events.OpenCommentPromptOnBrowserExtensionLink;

			// Open logs section
			chkOpenCommentPrompt.Active = Connection.Events.OpenCommentPrompt;
			chkOpenCommentIsRequired.Active = Connection.Events.OpenCommentIsRequired;
			chkOpenTicketNumberIsRequired.Active = Connection.Events.TicketNumberIsRequiredOnOpen;
			// The stored OpenLogsMode is selected.
			cbOpenLogsMode.PopulateLocalized(value => (int)value == (int)Connection.Events.OpenLogsMode, additionalItems: logsOptions);

			// View logs section
			chkPromptForCommentOnCredentialsViewed.Active = Connection.Events.CredentialViewedPrompt;
			chkCredentialsViewedCommentIsRequired.Active = Connection.Events.CredentialViewedCommentIsRequired;
			chkCredentialsViewedTicketNumberIsRequired.Active = Connection.Events.TicketNumberIsRequiredOnCredentialViewed;

			// Same rule as the open section: the stored ViewLogsMode is selected.
			cbViewLogsMode.PopulateLocalized(value => (int)value == (int)Connection.Events.ViewLogsMode, additionalItems: logsOptions);
		}

		#region Events

		/// <summary>
		/// All three handlers only recompute the control states from the current checkboxes and
		/// combos.
		/// </summary>
		private void OnPromptOpenToggle(object sender, EventArgs args)
		{
			SetControlStates();
		}

		private void OnPromptCredentialsViewedToggle(object sender, EventArgs args)
		{
			SetControlStates();
		}

		private void OnLogsModeChanged(object sender, EventArgs args)
		{
			SetControlStates();
		}

		#endregion
	}
}
