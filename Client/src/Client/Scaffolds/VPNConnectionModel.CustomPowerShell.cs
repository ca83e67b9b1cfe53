using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
	/// <summary>
	/// The custom PowerShell VPN's settings, as its page reads and sets them: each step's embedded script, its mode
	/// (the embedded script or a linked entry) and its linked entry's id, over the wrapped connection.
	/// </summary>
	public partial class VPNConnectionModel
	{
		private NSArray customPowerShellVPNModeValues;

		[Export("embeddedConnectScript")]
		public string EmbeddedConnectScript
		{
			get => vPNConnection == null ? null : vPNConnection.EmbeddedConnectScript ?? string.Empty;
			set
			{
				if (vPNConnection.EmbeddedConnectScript != value)
				{
					WillChangeValue("embeddedConnectScript");
					vPNConnection.EmbeddedConnectScript = value;
					DidChangeValue("embeddedConnectScript");
					OnPropertyChanged("EmbeddedConnectScript");
				}
			}
		}

		[Export("embeddedDisconnectScript")]
		public string EmbeddedDisconnectScript
		{
			get => vPNConnection == null ? null : vPNConnection.EmbeddedDisconnectScript ?? string.Empty;
			set
			{
				if (vPNConnection.EmbeddedDisconnectScript != value)
				{
					WillChangeValue("embeddedDisconnectScript");
					vPNConnection.EmbeddedDisconnectScript = value;
					DidChangeValue("embeddedDisconnectScript");
					OnPropertyChanged("EmbeddedDisconnectScript");
				}
			}
		}

		[Export("customPowerShellVPNConnectLinkID")]
		public string CustomPowerShellVPNConnectLinkID
		{
			get => vPNConnection == null ? null : vPNConnection.CustomPowerShellVPNConnectLinkID ?? string.Empty;
			set
			{
				if (vPNConnection.CustomPowerShellVPNConnectLinkID != value)
				{
					WillChangeValue("customPowerShellVPNConnectLinkID");
					vPNConnection.CustomPowerShellVPNConnectLinkID = value;
					DidChangeValue("customPowerShellVPNConnectLinkID");
					OnPropertyChanged("CustomPowerShellVPNConnectLinkID");
				}
			}
		}

		[Export("customPowerShellVPNDisconnectLinkID")]
		public string CustomPowerShellVPNDisconnectLinkID
		{
			get => vPNConnection == null ? null : vPNConnection.CustomPowerShellVPNDisconnectLinkID ?? string.Empty;
			set
			{
				if (vPNConnection.CustomPowerShellVPNDisconnectLinkID != value)
				{
					WillChangeValue("customPowerShellVPNDisconnectLinkID");
					vPNConnection.CustomPowerShellVPNDisconnectLinkID = value;
					DidChangeValue("customPowerShellVPNDisconnectLinkID");
					OnPropertyChanged("CustomPowerShellVPNDisconnectLinkID");
				}
			}
		}

		[Export("customPowerShellVPNModeValues")]
		public NSArray CustomPowerShellVPNModeValues => this.customPowerShellVPNModeValues ??= UIHelper.GetEnumValues<CustomPowerShellVPNMode>();

		[Export("customPowerShellVPNConnectModeValue")]
		public EnumValueModel CustomPowerShellVPNConnectModeValue
		{
			get => vPNConnection == null ? null : CustomPowerShellVPNModeValues.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)vPNConnection.CustomPowerShellVPNConnectMode);
			set
			{
				WillChangeValue("customPowerShellVPNConnectModeValue");
				vPNConnection.CustomPowerShellVPNConnectMode = (CustomPowerShellVPNMode)value.Value;
				DidChangeValue("customPowerShellVPNConnectModeValue");
				OnPropertyChanged(nameof(CustomPowerShellVPNConnectModeValue));
			}
		}

		[Export("customPowerShellVPNDisconnectModeValue")]
		public EnumValueModel CustomPowerShellVPNDisconnectModeValue
		{
			get => vPNConnection == null ? null : CustomPowerShellVPNModeValues.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)vPNConnection.CustomPowerShellVPNDisconnectMode);
			set
			{
				WillChangeValue("customPowerShellVPNDisconnectModeValue");
				vPNConnection.CustomPowerShellVPNDisconnectMode = (CustomPowerShellVPNMode)value.Value;
				DidChangeValue("customPowerShellVPNDisconnectModeValue");
				OnPropertyChanged(nameof(CustomPowerShellVPNDisconnectModeValue));
			}
		}
	}
}
