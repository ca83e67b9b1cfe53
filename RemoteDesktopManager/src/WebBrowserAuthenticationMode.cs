namespace Daldevel.RemoteDesktopManager
{
    public enum WebBrowserAuthenticationMode
    {
        None,
        Default,
        AutoFillAndSubmit,
        AutoFillOnly,
        Basic,
        BasicAuthentication,
        CredentialMapping,
        CredSsp,
        Form,
        HTMLAuthentication,
        HtmlControlId,
        Manual,
        NTLM,
        UsesFormAuthentication,
        WindowsAuthentication,
    }
}
