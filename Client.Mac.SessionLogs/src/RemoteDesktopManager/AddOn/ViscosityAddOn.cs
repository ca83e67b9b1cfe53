namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The Viscosity VPN add-on (it drives the Viscosity client by the connection name its entry holds). Its settings are
    /// a ViscosityConfiguration's XML in the VPN's AddOn.Properties; ViscosityVPNSettingsViewController is marked as its
    /// editor by this type. The add-on's own connect logic ships as a plug-in, which the first commit doesn't hold.
    /// </summary>
    public class ViscosityAddOn
    {
    }
}
