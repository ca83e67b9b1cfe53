/*
 * Shows a data source's connection-log options on a GTK settings page, fills the widgets from the
 * data source's edit settings, and writes them back when Save is called. The constructor loads
 * every widget first, then SetControlStates works out visibility and sensitivity from the checkbox
 * states, and OnChecked runs that again whenever a checkbox toggles. Save and SetControlStates
 * share one rule for each prompt (open, close, credentials viewed): its two "required" options
 * only count while the prompt is checked. They are greyed out in the UI and saved as false while
 * the prompt is off.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Gtk;

namespace Client.Views.SystemSettings.CommonSystemSettings
{
	public class LogsSystemSettingsView : BaseSystemSettingsView
	{
// ReSharper disable InconsistentNaming
		private const int COMBO_BOX_VALUE = 1;

#pragma warning disable 0649
		[Builder.Object] private readonly Box boxFlagAsClosed;
		[Builder.Object] private readonly Box boxFlagAsClosedDays;

		[Builder.Object] private readonly ComboBox cbConnectionLogUserType;
		[Builder.Object] private readonly ListStore storeConnectionLogUserType;

		[Builder.Object] private readonly SpinButton sbFlagAsClosedDays;

		[Builder.Object] private readonly CheckButton chkAutomaticFlagAsClosedAfter;
		[Builder.Object] private readonly CheckButton chkOpenCommentPrompt;
		[Builder.Object] private readonly CheckButton chkOpenCommentIsRequired;
		[Builder.Object] private readonly CheckButton chkOpenTicketNumberIsRequired;
		[Builder.Object] private readonly CheckButton chkCloseCommentPrompt;
		[Builder.Object] private readonly CheckButton chkCloseCommentIsRequired;
		[Builder.Object] private readonly CheckButton chkCloseTicketNumberIsRequired;
		[Builder.Object] private readonly CheckButton chkPromptForCommentOnCredentialsViewed;
		[Builder.Object] private readonly CheckButton chkCredentialsViewedCommentIsRequired;
		[Builder.Object] private readonly CheckButton chkCredentialsViewedTicketNumberIsRequired;
#pragma warning restore 0649
		// ReSharper restore InconsistentNaming

		private ConnectionLogUserType CurrentConnectionLogUserType
		{
			// Returns the enum's default value when the combo has no active row, so Save still
			// gets a value when nothing is selected.
			get
			{
				if (!cbConnectionLogUserType.GetActiveIter(out var iter))
				{
					return default;
				}

				return (ConnectionLogUserType)storeConnectionLogUserType.GetValue(iter, COMBO_BOX_VALUE);
			}
		}

		/// <summary>
		/// Taken from the data source's log at construction; when false, SetControlStates hides the
		/// whole flag-as-closed box, but Save still writes the values of its widgets.
		/// </summary>
		private bool isFlagAsClosedAutomaticallySupported;

		public LogsSystemSettingsView(BaseConnectionDataSource dataSource)
			: this(dataSource, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/SystemSettings/CommonSystemSettings/LogsSystemSettingsView.cs"))
		{
		}

		private LogsSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder)
			: base(builder.GetRawOwnedObject(nameof(LogsSystemSettingsView)))
		{
			// The [Builder.Object] fields stay null until Autoconnect binds them, and every
			// following line uses them, so this must run first.
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			var settings = dataSource.GetEditDataSourceSettings();

			isFlagAsClosedAutomaticallySupported = dataSource.Log.IsFlagAsClosedAutomaticallySupported;
			chkAutomaticFlagAsClosedAfter.Active = settings.FlagAsClosedAutomatically;
			sbFlagAsClosedDays.Value = settings.FlagAsClosedAutomaticallyDays;

			// The predicate picks which localized entry becomes active: the one equal to the
			// stored log user type.
			WidgetUtils.PopulateLocalized(cbConnectionLogUserType, value => value == settings.ConnectionLogUserType);

			chkOpenCommentPrompt.Active = settings.OpenCommentPrompt;
			chkOpenCommentIsRequired.Active = settings.OpenCommentIsRequired;
			chkOpenTicketNumberIsRequired.Active = settings.TicketNumberIsRequiredOnOpen;

			chkCloseCommentPrompt.Active = settings.CloseCommentPrompt;
			chkCloseCommentIsRequired.Active = settings.CloseCommentIsRequired;
			chkCloseTicketNumberIsRequired.Active = settings.TicketNumberIsRequiredOnClose;

			chkPromptForCommentOnCredentialsViewed.Active = settings.CredentialViewedPrompt;
			chkCredentialsViewedCommentIsRequired.Active = settings.CredentialViewedCommentIsRequired;
			chkCredentialsViewedTicketNumberIsRequired.Active = settings.TicketNumberIsRequiredOnCredentialViewed;

			// Runs last because it reads the Active states assigned just above.
			SetControlStates();
		}

		public override bool Save(DataSourceSettings settings)
		{
			settings.FlagAsClosedAutomatically = chkAutomaticFlagAsClosedAfter.Active;
			// The day count is kept only while the option is on; otherwise a fixed 2 is stored,
			// e.g. unchecked with the spin button at 30 saves 2.
			settings.FlagAsClosedAutomaticallyDays = chkAutomaticFlagAsClosedAfter.Active ? sbFlagAsClosedDays.ValueAsInt : 2;

			settings.ConnectionLogUserType = CurrentConnectionLogUserType;

			settings.OpenCommentPrompt = chkOpenCommentPrompt.Active;
			// A required flag whose prompt is off is forced to false even if its checkbox is still
			// ticked but greyed out, e.g. prompt off with comment-required ticked saves
			// OpenCommentIsRequired as false.
			if (chkOpenCommentPrompt.Active)
			{
				settings.OpenCommentIsRequired = chkOpenCommentIsRequired.Active;
				settings.TicketNumberIsRequiredOnOpen = chkOpenTicketNumberIsRequired.Active;
			}
			else
			{
				settings.OpenCommentIsRequired = false;
				settings.TicketNumberIsRequiredOnOpen = false;
			}

			settings.CloseCommentPrompt = chkCloseCommentPrompt.Active;
			if (chkCloseCommentPrompt.Active)
			{
				settings.CloseCommentIsRequired = chkCloseCommentIsRequired.Active;
				settings.TicketNumberIsRequiredOnClose = chkCloseTicketNumberIsRequired.Active;
			}
			else
			{
				settings.CloseCommentIsRequired = false;
				settings.TicketNumberIsRequiredOnClose = false;
			}

			settings.CredentialViewedPrompt = chkPromptForCommentOnCredentialsViewed.Active;
			if (chkPromptForCommentOnCredentialsViewed.Active)
			{
				settings.CredentialViewedCommentIsRequired = chkCredentialsViewedCommentIsRequired.Active;
				settings.TicketNumberIsRequiredOnCredentialViewed = chkCredentialsViewedTicketNumberIsRequired.Active;
			}
			else
			{
				settings.CredentialViewedCommentIsRequired = false;
				settings.TicketNumberIsRequiredOnCredentialViewed = false;
			}

			return true;
		}

		private void SetControlStates()
		{
			boxFlagAsClosed.Visible = isFlagAsClosedAutomaticallySupported;
			// The day count can only be edited while automatic flagging is checked, matching Save,
			// which ignores the spin button otherwise.
			boxFlagAsClosedDays.Sensitive = chkAutomaticFlagAsClosedAfter.Active;

			// Each pair of "required" checkboxes follows its prompt checkbox, the same condition
			// Save uses to decide whether to keep or clear them.
			chkOpenCommentIsRequired.Sensitive = chkOpenCommentPrompt.Active;
			chkOpenTicketNumberIsRequired.Sensitive = chkOpenCommentPrompt.Active;

			chkCloseCommentIsRequired.Sensitive = chkCloseCommentPrompt.Active;
			chkCloseTicketNumberIsRequired.Sensitive = chkCloseCommentPrompt.Active;

			chkCredentialsViewedCommentIsRequired.Sensitive = chkPromptForCommentOnCredentialsViewed.Active;
			chkCredentialsViewedTicketNumberIsRequired.Sensitive = chkPromptForCommentOnCredentialsViewed.Active;
		}

		/// <summary>
		/// Has the event-handler signature for checkbox toggles; recomputing every state keeps the
		/// dependent widgets in step with whichever checkbox changed.
		/// </summary>
		private void OnChecked(object sender, EventArgs args)
		{
			SetControlStates();
		}
	}
}
