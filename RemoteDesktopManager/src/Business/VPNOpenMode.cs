namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How a host entry's VPN applies to the entry it opens (a sub-entry or a template): the opened entry's own VPN
    /// (Always), none (Never), the host's (Optionnal), or only the host's gateway (UseTemplate).
    /// </summary>
    public enum VPNOpenMode
    {
        Always,
        Never,
        Optionnal,
        UseTemplate,
    }
}
