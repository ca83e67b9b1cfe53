using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Preferences.SessionTypePreferences
{
	public partial class SessionTypeSessionTypePreferencesView
	{
		/// <summary>
		/// Shows the stored options, the values Save writes back.
		/// </summary>
		private void LoadSettings()
		{
			var options = OptionManager.Options;
			cbSessionEntryAction.PopulateLocalized(options.DefaultSessionAction);
			cbContactEntryAction.PopulateLocalized(options.DefaultContactAction);
			cbDocumentEntryAction.PopulateLocalized(options.DefaultDocumentAction);
			cbSynchronizerEntryAction.PopulateLocalized(options.DefaultSynchronizerAction);
			cbVPNEntryAction.PopulateLocalized(options.DefaultVPNAction);
			cbMacroEntryAction.PopulateLocalized(options.DefaultMacroAction);
			cbCredentialEntryAction.PopulateLocalized(options.DefaultCredentialEntryAction);
			cbGroupEntryAction.PopulateLocalized(options.DefaultGroupEntryAction);
			cbDataEntryAction.PopulateLocalized(options.DefaultDataEntryAction);
			cbDuplicateEntrySuffixMethod.PopulateLocalized(options.DuplicateEntrySuffixMethod);
			txtDuplicateEntrySuffix.Text = options.DuplicateEntrySuffix ?? string.Empty;
			txtStartAtFormat.Text = options.DuplicateEntryStartAtFormat ?? string.Empty;
			cbKeeperVaultCacheMode.PopulateLocalized(options.KeeperCacheMode);
		}
	}
}
