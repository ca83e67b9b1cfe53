namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Enumeration that define the various flags that can be set for an attachment
    /// </summary>
    public enum AttachmentFlags
    {
        /// <summary>
        /// Values are stored with attachments, so they must keep their numbers.
        /// </summary>
        None = 0,
        Encrypted = 1,
        CompressedEncrypted = 2,
        EncryptedWithCustomKey = 3,
        Stored = 4,
    }
}
