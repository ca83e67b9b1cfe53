/*
 * A GTK preferences page for three groups of settings: the default action for each entry type, how
 * duplicated entries are named, and the Keeper vault cache mode. The private constructor builds
 * the page from a Builder object, fills the [UI] fields, translates them, loads the current
 * settings and then sets which duplicate-naming widgets are visible. Save stops at IsValid, and
 * only if that passes does it copy every combo and text value into OptionManager.Options. Changing
 * the duplicate method calls SetControlStates again, so only the suffix field or only the start-at
 * format field is shown. Clearing the Keeper cache happens at once and does not wait for Save.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Managers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Text.RegularExpressions;

namespace Client.Views.Preferences.SessionTypePreferences
{
	public partial class SessionTypeSessionTypePreferencesView : BasePreferencesView, ISettingPage
	{
		/// <summary>
		/// Column of each combo model that every getter reads to get the enum value behind the
		/// selected row.
		/// </summary>
		private const int COMBOBOX_COLUMN_VALUE = 1;

		[UI]
		private readonly ComboBox cbSessionEntryAction;

		[UI]
		private readonly ComboBox cbContactEntryAction;

		[UI]
		private readonly ComboBox cbVPNEntryAction;

		[UI]
		private readonly ComboBox cbDocumentEntryAction;

		[UI]
		private readonly ComboBox cbSynchronizerEntryAction;

		[UI]
		private readonly ComboBox cbMacroEntryAction;

		[UI]		
		private readonly ComboBox cbCredentialEntryAction;

		[UI]
		private readonly ListStore storeCredentialEntryAction;

		[UI]
		private readonly ComboBox cbGroupEntryAction;

		[UI]
		private readonly ListStore storeGroupEntryAction;

		[UI]
		private readonly ComboBox cbDataEntryAction;

		[UI]
		private readonly ListStore storeDataEntryAction;

		[UI]
		private readonly ComboBox cbDuplicateEntrySuffixMethod;

        [UI]
        private readonly Label lblSuffix;

        [UI]
        private readonly Label lblStartAtNumberFormat;

        [UI]
        private readonly Entry txtDuplicateEntrySuffix;

        [UI]
        private readonly Entry txtStartAtFormat;

		[UI]
        private readonly ComboBox cbKeeperVaultCacheMode;

        [UI]
        private readonly ListStore storeKeeperCacheMode;

        [UI]
        private readonly Button butClearKeeperCache;

        /// <summary>
        /// Creates a new builder for each instance and passes it to the private constructor.
        /// </summary>
        public SessionTypeSessionTypePreferencesView() : this(BuilderHelper.CreateBuilder())
		{
		}
		
		private SessionTypeSessionTypePreferencesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(SessionTypeSessionTypePreferencesView)))
		{
			// This must run first because Translate, LoadSettings and SetControlStates all use the
			// [UI] fields that Autoconnect fills.
			builder.Autoconnect(this);
			
			BuilderHelper.Translate(this);

			Name = "sessionType";
			Title = UIResources.lblTypes;

			// Settings load before SetControlStates so that the visibility follows the saved
			// duplicate method and not the default.
			LoadSettings();
			SetControlStates();
		}

		/// <summary>
		/// Reads the value column of the active row in storeDataEntryAction, or returns DoNothing
		/// if no row is active; the next two properties work the same way with their own stores.
		/// </summary>
		private DefaultEntryAction DataEntryAction
		{
			get
			{
				if (cbDataEntryAction.GetActiveIter(out var iter))
				{
					return (DefaultEntryAction)storeDataEntryAction.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return DefaultEntryAction.DoNothing;
            }
		}

		private DefaultEntryAction CredentialEntryAction
		{
			get
			{
				if (cbCredentialEntryAction.GetActiveIter(out var iter))
				{
					return (DefaultEntryAction)storeCredentialEntryAction.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return DefaultEntryAction.DoNothing;
			}
		}

		private DefaultEntryAction GroupEntryAction
		{
			get
			{
				if (cbGroupEntryAction.GetActiveIter(out var iter))
				{
					return (DefaultEntryAction)storeGroupEntryAction.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return DefaultEntryAction.DoNothing;
			}
		}

        /// <summary>
        /// Reads the combo's own Model instead of a ListStore field, and returns Increment if no
        /// row is active; that fallback also makes IsValid pass and shows the suffix field.
        /// </summary>
        private DuplicateEntrySuffixMethod CurrentDuplicationEntrySuffixMethod
        {
            get
            {
                if (cbDuplicateEntrySuffixMethod.GetActiveIter(out var iter))
                {
                    return (DuplicateEntrySuffixMethod)cbDuplicateEntrySuffixMethod.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return DuplicateEntrySuffixMethod.Increment;
            }
        }

        /// <summary>
        /// Returns Zip if no cache mode row is active.
        /// </summary>
        private KeeperCacheMode CurrentKeeperCacheMode
        {
            get
            {
                if (cbKeeperVaultCacheMode.GetActiveIter(out var iter))
                {
                    return (KeeperCacheMode)cbKeeperVaultCacheMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return KeeperCacheMode.Zip;
            }
        }

        /// <summary>
        /// If validation fails it returns false before any option changes, so a rejected save
        /// leaves no half-written options. Both text fields are saved whichever one is visible.
        /// </summary>
        public bool Save()
		{
			if (!IsValid())
				return false;

			OptionManager.Options.DefaultSessionAction = WidgetUtils.GetSelectedValue<DefaultEntryAction>(cbSessionEntryAction, -1);
			OptionManager.Options.DefaultContactAction = WidgetUtils.GetSelectedValue<DefaultEntryAction>(cbContactEntryAction, -1);
			OptionManager.Options.DefaultDocumentAction = WidgetUtils.GetSelectedValue<DefaultEntryAction>(cbDocumentEntryAction, -1);
			OptionManager.Options.DefaultSynchronizerAction = WidgetUtils.GetSelectedValue<DefaultEntryAction>(cbSynchronizerEntryAction, -1);
			OptionManager.Options.DefaultVPNAction = WidgetUtils.GetSelectedValue<DefaultEntryAction>(cbVPNEntryAction, -1);
			OptionManager.Options.DefaultMacroAction = WidgetUtils.GetSelectedValue<DefaultEntryAction>(cbMacroEntryAction, -1);
			OptionManager.Options.DefaultCredentialEntryAction = CredentialEntryAction;
			OptionManager.Options.DefaultGroupEntryAction = GroupEntryAction;
			OptionManager.Options.DefaultDataEntryAction = DataEntryAction;
			OptionManager.Options.DuplicateEntrySuffixMethod = CurrentDuplicationEntrySuffixMethod;
            OptionManager.Options.DuplicateEntrySuffix = txtDuplicateEntrySuffix.Text;
            OptionManager.Options.DuplicateEntryStartAtFormat = txtStartAtFormat.Text;
			OptionManager.Options.KeeperCacheMode = CurrentKeeperCacheMode;

			return true;
		}

        /// <summary>
        /// Only the start-at format is checked, and only when the method is not Increment. The
        /// suffix text is never validated.
        /// </summary>
        private bool IsValid()
        {
            if (CurrentDuplicationEntrySuffixMethod == DuplicateEntrySuffixMethod.Increment)
                return true;

            if (!ValidateSuffix(txtStartAtFormat.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.DuplicateStartAtNumberFormatIsNotValid);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows exactly one field-and-label pair: the suffix for Increment, the start-at format
        /// for any other method.
        /// </summary>
        private void SetControlStates()
        {
            bool increment = CurrentDuplicationEntrySuffixMethod == DuplicateEntrySuffixMethod.Increment;

            txtDuplicateEntrySuffix.Visible = increment;
            lblSuffix.Visible = increment;
            txtStartAtFormat.Visible = !increment;
            lblStartAtNumberFormat.Visible = !increment;
        }

        private bool ValidateSuffix(string suffix)
        {
            if (string.IsNullOrEmpty(suffix))
                return false;

            // A right-to-left search finds the last run of digits. For example, "Copy (01)"
            // matches "01" and is valid, while "Copy" has no match, gives an empty Value and is
            // rejected. Only the presence of digits is checked.
            return !string.IsNullOrEmpty(Regex.Match(suffix, "\\d+", RegexOptions.RightToLeft).Value);
        }

        private void OnMethodChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

		/// <summary>
		/// The cache is cleared at once, even if the dialog is later cancelled, and the button is
		/// disabled afterwards.
		/// </summary>
		private void OnClickedKeeperClearCache(object sender, EventArgs args)
		{
			KeeperManager.ClearCache();
			butClearKeeperCache.Sensitive = false;
		}
    }
}
