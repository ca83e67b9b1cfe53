namespace Daldevel.RemoteDesktopManager
{
    public enum GenericCsvImportMode
    {
        CreateLogin,
        Credential,
        CsvTemplate,
        Custom,
        Generic,
        GenericFull,
        GenericLogin,
        Host,
        Note,
        Password,
        SecureGateway,
        SshKey,
        Template,
        Typical,
        UsernameTunnel,
        UsernameTunnelAuthentificationCode,
        UseTemplate,
        Website,
        Username = Generic,
    }
}
