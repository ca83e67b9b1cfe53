namespace Daldevel.RemoteDesktopManager
{
	public partial class AppleVPNSettingsViewController
	{
		/// <summary>
		/// Resets only the fields of this panel (the VPN service's name and the credentials); the method, the
		/// keystroke options and the advanced settings are left as they are, as the custom VPN page does.
		/// </summary>
		public override void SetToDefault()
		{
			ConnectionModel.VPN.AppleVPNName = string.Empty;
			ConnectionModel.VPN.UserName = string.Empty;
			ConnectionModel.VPN.Password = string.Empty;
			ConnectionModel.VPN.Secret = string.Empty;
		}
	}
}
