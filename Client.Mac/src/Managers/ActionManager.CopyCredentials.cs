using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The copy helpers ActionManager.CheckInAndCopy calls for credential entries and for the other entries (WithInherit): the
    /// value the entry's credentials resolve to (its own, its folder's or its credential entry's), copied securely
    /// and recorded as viewed.
    /// </summary>
    public static partial class ActionManager
    {
        private static void CopyCredentialDomain(Connection connection) => CopyCredentialDomainWithInherit(connection);

        private static void CopyCredentialDomainWithInherit(Connection connection)
            => CopyResolvedValue(connection, null, c => ConnectionManager.ExtractDomain(c, true), DataEntryConnectionTypeManager.TouchCopyDomain,
                MsgResources.DomainWasCopiedInTheClipboard, ImageResources.RibbonCopyDomainLarge);

        private static void CopyPasswordCredentialHelpWithInherit(Connection connection)
            => CopyResolvedValue(connection, null, c => ConnectionManager.ExtractPassword(c, true), DataEntryConnectionTypeManager.TouchCopyPassword,
                MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);

        private static void CopyCredentialSerial(Connection connection)
            => CopyResolvedValue(connection, null, ConnectionManager.ExtractSerial, (c, comment, description) => DataEntryConnectionTypeManager.TouchCopySerial(c, comment),
                MsgResources.SerialWasCopiedInTheClipboard, ImageResources.RibbonCopySerialLarge);

        private static void CopyUsernameCredentialHelp(Connection connection, OpenSessionComment prompt) => CopyUserNameCredentialHelpWithInherit(connection, prompt);

        private static void CopyUserNameCredentialHelpWithInherit(Connection connection, OpenSessionComment prompt)
            => CopyResolvedValue(connection, prompt, c => ConnectionManager.ExtractUserName(c, true), DataEntryConnectionTypeManager.TouchCopyUserName,
                MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);

        private static void CopyUsernameAndPasswordCredentialHelpWithInherit(Connection connection)
        {
            OpenSessionComment comment = ConnectionManager.GetMessagePasswordViewed(connection);
            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
                return;
            if (ClipboardManager.CopySecure(new[] { ConnectionManager.ExtractUserName(connection, true), ConnectionManager.ExtractPassword(connection, true) }))
            {
                DataEntryConnectionTypeManager.TouchCopyUserName(connection, comment);
                DataEntryConnectionTypeManager.TouchCopyPassword(connection, comment);
                UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameAndPasswordWereCopiedToTheClipboard,
                    ImageResources.RibbonCopyUserNamePasswordLarge);
            }
        }

        private static void CopyResolvedValue(Connection connection, OpenSessionComment comment, Func<Connection, string> extract,
            Action<Connection, OpenSessionComment, string> touch, string message, Daldevel.Drawing.Image image)
        {
            comment ??= ConnectionManager.GetMessagePasswordViewed(connection);
            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
                return;
            if (ClipboardManager.CopySecure(extract(connection)))
            {
                touch(connection, comment, null);
                UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, message, image);
            }
        }
    }
}
