namespace Daldevel.RemoteDesktopManager
{
    public enum SecureMessagePermission
    {
        AllUser,
        CanSendMessagesWithAttachments,
        CanSendMessagesWithoutAttachments,
        SendMessagesWithAttachment,
        SendMessagesWithoutAttachment,
    }
}
