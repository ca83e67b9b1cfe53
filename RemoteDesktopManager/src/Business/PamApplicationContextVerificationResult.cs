namespace Daldevel.RemoteDesktopManager.Business
{
    public enum PamApplicationContextVerificationResult
    {
        Ok,
        Valid,
        Success,
        Supported,
        NotCompatible,
        ClientApplicationContextUnsupported,
        ConnectionNotSupported,
        ConnectionTypeUnsupported,
        DaldevelLoginCredentialNotSupported,
        DataSourceNoPamUsage,
        DataSourceNotCompatible,
        DataSourceNotCompatibleBrarovan,
        DataSourceNotCompatibleManagement,
        DataSourceNotCompatibleRemote,
        GatewayApplicationContextUnsupported,
        ManagementToolNotSupported,
        PamConnectoinTypePoliciesNotAvailable,
        PamNotSupported,
        RemoteManagementNotSupported,
        ServerApplicationContextUnsupported,
    }
}
