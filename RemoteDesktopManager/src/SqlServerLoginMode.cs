namespace Daldevel.RemoteDesktopManager
{
    public enum SqlServerLoginMode
    {
        AzureActiveDirectoryIntegrated,
        AzureActiveDirectoryInteractive,
        AzureActiveDirectoryManagedIdentity,
        AzureActiveDirectoryPassword,
        AzureAuthenticationActiveDirectoryDefault,
        AzureAuthenticationActiveDirectoryDeviceCode,
        AzureAuthenticationActiveDirectoryPassword,
        Custom,
        CustomLogin,
        DBLogin,
        IntegratedSecurity,
        Password,
        SqlServerAuthentication,
        Sspi,
        UserPassword,
        WindowsAuthentication,
    }
}
