namespace Daldevel.RemoteDesktopManager
{
    public enum SyncConnectionType
    {
        None,
        ActiveDirectory,
        AzureVMs,
        Bitwarden,
        BuiltIn,
        CSV,
        EC2,
        HyperV,
        Jamf,
        KeePassXML,
        Lansweeper,
        NetBox,
        Proxmox,
        RDM,
        RDMFile,
        ScreenConnect,
        Spiceworks,
        VMWare,
        KeePassXml = KeePassXML,
    }
}
