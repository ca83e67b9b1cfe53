using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The VPN settings' choices, as the VPN editor reads and sets them: the open and close modes and the VPN
	/// application (with its add-on subtype), each over the wrapped connection, and the chosen credential entry.
	/// </summary>
	public partial class VPNConnectionModel
	{
		private NSArray closeModeValues;
		private ConnectionModel vpnCredentialConnection;

		[Export("mode")]
		public EnumValueModel Mode
		{
			get => this.vPNConnection == null ? null : (this.modeValues ??= UIHelper.GetEnumValues<VPNMode>()).ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)this.vPNConnection.Mode);
			set
			{
				this.WillChangeValue("mode");
				this.vPNConnection.Mode = (VPNMode)value.Value;
				this.DidChangeValue("mode");
				this.OnPropertyChanged(nameof(Mode));
			}
		}

		[Export("closeMode")]
		public EnumValueModel CloseMode
		{
			get => this.vPNConnection == null ? null : (this.closeModeValues ??= UIHelper.GetEnumValues<VPNCloseMode>()).ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)this.vPNConnection.CloseMode);
			set
			{
				this.WillChangeValue("closeMode");
				this.vPNConnection.CloseMode = (VPNCloseMode)value.Value;
				this.DidChangeValue("closeMode");
				this.OnPropertyChanged(nameof(CloseMode));
			}
		}

		/// <summary>The entry's VPN application; its Id is the add-on subtype, which only Other keeps.</summary>
		[Export("application")]
		public AddOnValueModel Application
		{
			get
			{
				if (this.vPNConnection == null)
					return null;
				var choice = (this.applicationValues ??= UIHelper.GetEnumValues<VPNApplication>()).ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)this.vPNConnection.Application);
				return choice == null ? null : new AddOnValueModel(typeof(VPNApplication), choice.Name, choice.Text, this.vPNConnection.ApplicationSubType);
			}
			set
			{
				this.WillChangeValue("application");
				this.vPNConnection.Application = (VPNApplication)value.Value;
				this.vPNConnection.ApplicationSubType = value.Value == (int)VPNApplication.Other ? value.Id : string.Empty;
				this.DidChangeValue("application");
				this.OnPropertyChanged(nameof(Application));
			}
		}

		/// <summary>The VPN type chosen in the current category: the application it sets.</summary>
		[Export("currentCategoryVPNType")]
		public AddOnValueModel CurrentCategoryVPNType
		{
			get => this.Application;
			set
			{
				this.WillChangeValue("currentCategoryVPNType");
				this.Application = value;
				this.DidChangeValue("currentCategoryVPNType");
			}
		}

		/// <summary>The credential entry chosen for the VPN; setting it stores its id (none: empty).</summary>
		[Export("credentialConnection")]
		public ConnectionModel VPNCredentialConnection
		{
			get => this.vpnCredentialConnection;
			set
			{
				this.WillChangeValue("credentialConnection");
				this.vpnCredentialConnection = value;
				this.VPNCredentialConnectionID = value == null ? string.Empty : value.ID;
				this.DidChangeValue("credentialConnection");
			}
		}
	}
}
