using System;
using System.ComponentModel;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// A script dashboard entry's settings (ScriptDashboardConnection) under the keys its settings page binds: which
	/// vaults' scripts it shows and how the shared and system ones are chosen.
	/// </summary>
	public class ScriptDashboardConnectionModel : NSObject
	{
		private readonly ScriptDashboardConnection scriptDashboardConnection;

		private NSArray availableScriptModes;

		public ScriptDashboardConnectionModel(ScriptDashboardConnection scriptDashboardConnection)
		{
			this.scriptDashboardConnection = scriptDashboardConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[Export("availableScriptModes")]
		public NSArray AvailableScriptModes => availableScriptModes ??= UIHelper.GetEnumValues<ScriptDashboardScriptsMode>();

		[Export("includeSharedVaultEntries")]
		public bool IncludeSharedVaultEntries
		{
			get => scriptDashboardConnection.IncludeSharedVaultEntries;
			set { WillChangeValue("includeSharedVaultEntries"); scriptDashboardConnection.IncludeSharedVaultEntries = value; DidChangeValue("includeSharedVaultEntries"); OnPropertyChanged(nameof(IncludeSharedVaultEntries)); }
		}

		[Export("includeSystemVaultEntries")]
		public bool IncludeSystemVaultEntries
		{
			get => scriptDashboardConnection.IncludeSystemVaultEntries;
			set { WillChangeValue("includeSystemVaultEntries"); scriptDashboardConnection.IncludeSystemVaultEntries = value; DidChangeValue("includeSystemVaultEntries"); OnPropertyChanged(nameof(IncludeSystemVaultEntries)); }
		}

		[Export("includeUserVaultEntries")]
		public bool IncludeUserVaultEntries
		{
			get => scriptDashboardConnection.IncludeUserVaultEntries;
			set { WillChangeValue("includeUserVaultEntries"); scriptDashboardConnection.IncludeUserVaultEntries = value; DidChangeValue("includeUserVaultEntries"); OnPropertyChanged(nameof(IncludeUserVaultEntries)); }
		}

		/// <summary>
		/// The choice of AvailableScriptModes that holds the shared scripts' mode; a null choice stores AllEntries.
		/// </summary>
		[Export("sharedScriptMode")]
		public EnumValueModel SharedScriptMode
		{
			get => AvailableScriptModes.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int)scriptDashboardConnection.SharedScriptsMode);
			set { WillChangeValue("sharedScriptMode"); scriptDashboardConnection.SharedScriptsMode = value == null ? default : (ScriptDashboardScriptsMode)value.Value; DidChangeValue("sharedScriptMode"); OnPropertyChanged(nameof(SharedScriptMode)); }
		}

		/// <summary>
		/// The choice of AvailableScriptModes that holds the system scripts' mode; a null choice stores AllEntries.
		/// </summary>
		[Export("systemScriptMode")]
		public EnumValueModel SystemScriptMode
		{
			get => AvailableScriptModes.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int)scriptDashboardConnection.SystemScriptsMode);
			set { WillChangeValue("systemScriptMode"); scriptDashboardConnection.SystemScriptsMode = value == null ? default : (ScriptDashboardScriptsMode)value.Value; DidChangeValue("systemScriptMode"); OnPropertyChanged(nameof(SystemScriptMode)); }
		}

		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
