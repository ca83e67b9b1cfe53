namespace Daldevel.RemoteDesktopManager
{
    public enum SecureAttachmentType
    {
        File,
        Password,
        Connection,
        ConnectionObjects,
        Credential,
        Document,
        Attachment,
        BigFile,
        FileAttachment,
        FileTransfer,
        MultiEntryConnection,
        PrivateConnectionAttachment,
        PwdEntry,
        RdmFile,
        RemotePlatform,
        StandardEntry,
        TemporaryAccess,
        UsernamePasswordAttachment,
        Connections = Connection,
    }
}
