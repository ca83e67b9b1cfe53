using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
	/// <summary>
	/// Where the entry takes its credentials from, as the editors choose it: a CredentialSourceMode read from and
	/// written to the entry's credential id by ConnectionDefinitionManager (an empty id is the entry's own
	/// credentials, SessionSpecific = 0; a credential entry's id is CredentialEntry = 1).
	/// </summary>
	public partial class ConnectionModel
	{
		// The modes the credential id stores and reads back, in the order the editors list them.
		internal static readonly CredentialSourceMode[] CredentialSourceModes =
		{
			CredentialSourceMode.SessionSpecific, CredentialSourceMode.CredentialEntry, CredentialSourceMode.Embedded, CredentialSourceMode.Inherited,
			CredentialSourceMode.MyDefault, CredentialSourceMode.Personal, CredentialSourceMode.PrivateVaultSearch, CredentialSourceMode.None,
		};

		/// <summary>The credential source choices, less those the data source and its settings exclude.</summary>
		internal static NSArray CreateCredentialModeChoices()
		{
			var excluded = CredentialTypeManager.CreateCredentialSourceModeDefaultExclusion();
			return UIHelper.GetEnumValuesIncluded(CredentialSourceModes.Where(m => !excluded.Contains(m)));
		}

		/// <summary>
		/// The credential id that stores mode, from the current one. A credential entry keeps the current id only when it
		/// is an entry's; the empty id it otherwise gets reads as SessionSpecific until an entry is chosen, so the caller
		/// remembers the choice while the id is empty.
		/// </summary>
		internal static string ToCredentialConnectionID(CredentialSourceMode mode, string currentID)
		{
			if (mode != CredentialSourceMode.CredentialEntry)
				return ConnectionDefinitionManager.GetCredentialConnectionIdFromCredentialSourceMode(mode, currentID) ?? string.Empty;
			return ConnectionDefinitionManager.GetCredentialSourceMode(currentID ?? string.Empty) == CredentialSourceMode.CredentialEntry ? currentID : string.Empty;
		}

		private CredentialSourceMode? _chosenCredentialSourceMode;

		private NSArray _availableCredentialModes;

		[Export("availableCredentialModes")]
		public NSArray AvailableCredentialModes => _availableCredentialModes ??= CreateCredentialModeChoices();

		/// <summary>The entry's credential source; a credential entry chosen before its entry reads as CredentialEntry.</summary>
		public CredentialSourceMode CredentialSourceMode
		{
			// Read under the key the pages observe; set through credentialSourceMode, whose setter selector it would share.
			[Export("CredentialSourceMode")]
			get
			{
				var id = ConnectionDefinitionManager.GetCredentialConnectionId(_connection);
				return string.IsNullOrEmpty(id) && _chosenCredentialSourceMode.HasValue ? _chosenCredentialSourceMode.Value : ConnectionDefinitionManager.GetCredentialSourceMode(id);
			}
			set
			{
				WillChangeValue("credentialSourceMode");
				WillChangeValue("credentialSourceModeValue");
				WillChangeValue("CredentialSourceMode");
				WillChangeValue("CredentialSourceModeValue");
				var id = ToCredentialConnectionID(value, ConnectionDefinitionManager.GetCredentialConnectionId(_connection));
				if (_connection.ConnectionType == ConnectionType.DataEntry)
					_connection.DataEntry.CredentialConnectionID = id;
				else
					_connection.CredentialConnectionID = id;
				_chosenCredentialSourceMode = value;
				DidChangeValue("CredentialSourceModeValue");
				DidChangeValue("CredentialSourceMode");
				DidChangeValue("credentialSourceModeValue");
				DidChangeValue("credentialSourceMode");
				OnPropertyChanged("CredentialSourceMode");
				OnPropertyChanged("CredentialSourceModeValue");
			}
		}

		/// <summary>The choice of AvailableCredentialModes that holds CredentialSourceMode; a null choice stores SessionSpecific.</summary>
		[Export("credentialSourceMode")]
		public EnumValueModel CredentialSourceModeValue
		{
			get => AvailableCredentialModes.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)CredentialSourceMode);
			set => CredentialSourceMode = value == null ? CredentialSourceMode.SessionSpecific : (CredentialSourceMode)value.Value;
		}

		// The same choice under the key other editors observe.
		[Export("credentialSourceModeValue")]
		private EnumValueModel CredentialSourceModeValueKey => CredentialSourceModeValue;

		// And under its own name, which most settings pages observe.
		[Export("CredentialSourceModeValue")]
		private EnumValueModel CredentialSourceModeValueName => CredentialSourceModeValue;
	}

	/// <summary>The VPN's credential source, over VPNCredentialConnectionID, with the entry's choices.</summary>
	public partial class VPNConnectionModel
	{
		private CredentialSourceMode? _chosenCredentialSourceMode;

		private NSArray _availableCredentialModes;

		[Export("availableCredentialModes")]
		public NSArray AvailableCredentialModes => _availableCredentialModes ??= ConnectionModel.CreateCredentialModeChoices();

		public CredentialSourceMode CredentialSourceMode
		{
			get
			{
				var id = vPNConnection?.VPNCredentialConnectionID;
				return string.IsNullOrEmpty(id) && _chosenCredentialSourceMode.HasValue ? _chosenCredentialSourceMode.Value : ConnectionDefinitionManager.GetCredentialSourceMode(id ?? string.Empty);
			}
			set
			{
				WillChangeValue("credentialSourceMode");
				WillChangeValue("credentialSourceModeValue");
				WillChangeValue("CredentialSourceMode");
				vPNConnection.VPNCredentialConnectionID = ConnectionModel.ToCredentialConnectionID(value, vPNConnection.VPNCredentialConnectionID);
				_chosenCredentialSourceMode = value;
				DidChangeValue("CredentialSourceMode");
				DidChangeValue("credentialSourceModeValue");
				DidChangeValue("credentialSourceMode");
				OnPropertyChanged("CredentialSourceMode");
				OnPropertyChanged("CredentialSourceModeValue");
			}
		}

		[Export("credentialSourceMode")]
		public EnumValueModel CredentialSourceModeValue
		{
			get => AvailableCredentialModes.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)CredentialSourceMode);
			set => CredentialSourceMode = value == null ? CredentialSourceMode.SessionSpecific : (CredentialSourceMode)value.Value;
		}

		[Export("credentialSourceModeValue")]
		private EnumValueModel CredentialSourceModeValueKey => CredentialSourceModeValue;
	}
}
