/*
 * Describes the TN3270 mainframe terminal connection type, which stores host, port, user name and
 * password in the connection's Terminal settings. It also exposes custom clipboard actions by
 * index: the constructor registers one action that copies the Terminal account and is enabled only
 * when an account is set. The execute, icon and text methods look the action up in that list by
 * index, and the copy path refreshes the entry, copies the value, records the copy and shows a
 * tray notification.
 */
using System.Collections.Generic;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class TN3270ConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public const int DefaultPort = 3270;

        /// <summary>
        /// The list index is the clipboard action index used by the three custom clipboard methods,
        /// and the constructor adds the account action at index 0.
        /// </summary>
        protected List<ConnectionCustomAction> ClipboardCustomActionList { get; } = new List<ConnectionCustomAction>();

        public TN3270ConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_TN3270, ConnectionType.TN3270,
                                                       SvgNames.TN3270)
        {
            SupportEmbedded = true;
            SupportLogCloseExternal = ConnectionLogCloseMode.Process;
            SupportNoCredentialLogon = true;
            SupportCredentials = true;
            SupportCredentialRepository = true;
            ConnectionCategory = ConnectionCategory.CommandLine;
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
            SupportExternal = false;
            SupportSessionRecording = true;

            ClipboardCustomActionList.Add(new ConnectionCustomAction(UIResources.lblAccount, SvgNames.CopyName,
                                                                     OnClipboardCopyAccountExecute,
                                                                     OnClipboadCopyAccountIsEnabled));
        }

        public override string[] Keywords
        {
            get { return new[] {"TN3270", "IBM", "MAINFRAME"}; }
        }

        /// <summary>
        /// An index past the last action is ignored; with the single account action, index 0 runs
        /// it and index 1 does nothing.
        /// </summary>
        public override void ExecuteCustomClipboard(Connection connection, int index)
        {
            ConnectionCustomAction[] list = ClipboardCustomActionList.ToArray();
            if (index > (list.Length - 1))
                return;
            list[index].Execute(connection);
        }

        public override string GetCustomClipboardSvgName(Connection connection, int index)
        {
            ConnectionCustomAction[] list = ClipboardCustomActionList.ToArray();
            if (index > (list.Length - 1))
                return null;
            return list[index].SvgName;
        }

        /// <summary>
        /// The label is built from the copy resource, a space and the action's text; an index past
        /// the end or an empty action text gives null.
        /// </summary>
        public override string GetCustomClipboardText(Connection connection, int index)
        {
            ConnectionCustomAction[] list = ClipboardCustomActionList.ToArray();
            if (index > (list.Length - 1))
                return null;
            string itemName = list[index].Text;
            if (string.IsNullOrEmpty(itemName))
                return null;
            return UIResources.lblCopy + " " + itemName;
        }

        public override int GetDefaultPort(Connection connection)
        {
            return DefaultPort;
        }

        public override string GetHost(Connection connection)
        {
            return connection.Terminal.Host;
        }

        public override string GetHostPassword(Connection connection,
                                               CredentialResolveMode resolving = CredentialResolveMode.CheckList)
        {
            return connection.Terminal.Password;
        }

        public override int GetHostPort(Connection connection)
        {
            return connection.Terminal.HostPort;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.Terminal.Username;
        }

        /// <summary>
        /// The port is appended only when it is positive. Example: host "server" with port 3270
        /// gives "server:3270", and with port 0 gives just "server".
        /// </summary>
        public override string GetHostWithPort(Connection connection)
        {
            int port = GetHostPort(connection);
            string strPort = port > 0 ? ":" + port : string.Empty;
            return GetHost(connection) + strPort;
        }

        public override string GetParameter(Connection connection)
        {
            return GetHostWithPort(connection);
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
                return;
            connection.Terminal.Host = host;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null)
                return false;
            connection.Terminal.Password = password;
            return true;
        }

        /// <summary>
        /// A null connection or a negative port is ignored, so the stored port keeps its previous
        /// value; zero is accepted.
        /// </summary>
        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null)
                return;
            if (port < 0)
                return;
            connection.Terminal.HostPort = port;
        }

        public override void SetHostUserName(Connection connection, string username)
        {
            if (connection == null)
                return;
            connection.Terminal.Username = username;
        }

        /// <summary>
        /// Splits text such as "server:992" into a trimmed host and the extracted port; if the
        /// extracted port is negative, SetHostPort leaves the old port in place.
        /// </summary>
        public override void SetHostWithPort(Connection connection, string host)
        {
            SetHost(connection, ConnectionBusinessHelper.TrimPort(host));
            SetHostPort(connection, ConnectionBusinessHelper.ExtractPort(host));
        }

        /// <summary>
        /// Returns false when the sender is not a ConnectionCustomAction, because the action's text
        /// and icon are needed for the record and the notification.
        /// </summary>
        protected static bool CopyToClipboardCustomData(object sender, Connection connection, string value,
                                                        bool isSensitive,
                                                        OpenSessionComment prompt = null)
        {
            var customAction = sender as ConnectionCustomAction;

            if (customAction == null)
                return false;

            // The caller passes the entry already refreshed and the value read from it.
            ClipboardManager.Copy(value, isSensitive);
            // The copy is recorded against the entry under the action's text, together with the
            // optional prompt comment.
            DataEntryConnectionTypeManager.TouchCopyCustomData(connection, customAction.Text, prompt);

            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
                                                  string.Format(MsgResources.CustomDataCopiedInTheClipboard,
                                                                customAction.Text),
                                                  ImageResources.GetSvgLargeImage(customAction.SvgName,
                                                                                  ImagePaletteType.Light));

            return true;
        }

        /// <summary>
        /// The account action is enabled only when the Terminal account is non-empty.
        /// </summary>
        private static bool OnClipboadCopyAccountIsEnabled(object sender, Connection connection)
        {
            return !string.IsNullOrEmpty(connection.Terminal.Account);
        }

        private static bool OnClipboardCopyAccountExecute(object sender, Connection connection)
        {
            // The account is copied as non-sensitive data, read from the refreshed entry.
            connection = ActionManager.DoRefreshBeforeCopyFromEntry(null, connection);
            return CopyToClipboardCustomData(sender, connection, connection.Terminal.Account, false);
        }
    }
}
