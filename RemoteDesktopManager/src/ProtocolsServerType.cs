namespace Daldevel.RemoteDesktopManager
{
    public enum ProtocolsServerType
    {
        None,
        Box,
        DefaultUtf8,
        DefaultWindows1252,
        FileZillaCS,
        Ftp,
        Linux,
        Microsoft,
        OpenSSH,
        Other,
        ProtocolServerMicrosoft,
        ProtocolServerWayk,
        SCP,
        SerNet,
        Sftp,
        TightVNC,
        UnixServer,
        WellConnectum,
        WindowsServer,
        SFTP = Sftp,
    }
}
