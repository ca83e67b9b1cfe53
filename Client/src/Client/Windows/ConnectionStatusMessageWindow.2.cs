/*
 * Shows a connection's status message in a modal dialog, with the connection's name and large
 * image as its header. The constructor uses the engine resolved for the connection and shows the
 * user-and-date button only when the current user has an ID. The name and image properties only
 * write to their widgets, while Message normalises text through StringUtils.ReplaceXmlLine on
 * write. ReadOnly disables further editing.
 */
#nullable enable

using Client.Helpers;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;

namespace Client.Windows
{
    public class ConnectionStatusMessageWindow : BaseModalDialog
    {
#pragma warning disable CS0649
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtConnectionName;

        [Gtk.Builder.Object]
        private readonly Gtk.TextView txtMessage;

        [Gtk.Builder.Object]
        private readonly Gtk.Image imgHeader;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butAddUserDate;
#pragma warning restore

        public ConnectionStatusMessageWindow(Connection connection, string message)
            : this(connection, message, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionStatusMessageWindow(Connection connection, string message, Gtk.Builder builder)
            : base(EngineCurrencyManager.EngineOrDefault(connection), builder.GetRawOwnedObject(nameof(ConnectionStatusMessageWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            ConnectionName = connection.Name;
            Message = message;
            HeaderImage = ImageManager.GetLargeImage(connection);
            // Matches the guard in OnAddUserDate, which needs a user ID to find the name.
            butAddUserDate.Visible = Engine.Context.User.UserID.HasValue;
        }

        public string ConnectionName
        {
            set
            {
                txtConnectionName.Text = value;
            }
        }

        public Image HeaderImage
        {
            set { imgHeader.Pixbuf = value.ToPixbuf(); }
        }

        public string Message
        {
            get { return txtMessage.Buffer.Text; }
            // Text passes through ReplaceXmlLine before display, so the getter can return
            // something different from what was set.
            set { txtMessage.Buffer.Text = StringUtils.ReplaceXmlLine(value); }
        }

        /// <summary>
        /// The controls stay visible but can no longer be used.
        /// </summary>
        public void ReadOnly()
        {
            txtMessage.Sensitive = false;
            butAddUserDate.Sensitive = false;
        }

        public void OnAddUserDate(object sender, EventArgs args)
        {
            if (Engine.Context.User.UserID == null)
            {
                return;
            }

            // Appends one line of "user name : formatted current date" after the existing message.
            txtMessage.Buffer.Text += Environment.NewLine + UserManager.GetUserNameByUserInfoID((Guid)Engine.Context.User.UserID) + " : " + FormatManager.FormatDate(DateTime.Now);
        }
    }
}
