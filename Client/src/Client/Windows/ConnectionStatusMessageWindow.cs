/*
 * Shows a connection's name, large image and an editable status message in a modal dialog. The
 * constructor fills these through the ConnectionName, HeaderImage and Message properties. ReadOnly
 * disables editing, and OnAddUserDate appends a user-and-date stamp to the message.
 */
using System;
using Client.Helpers;
using Daldevel;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows
{
    public class ConnectionStatusMessageWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Entry txtConnectionName;
        [Builder.Object] private readonly TextView txtMessage;
        [Builder.Object] private readonly Gtk.Image imgHeader;
        [Builder.Object] private readonly Button butAddUserDate;

        public ConnectionStatusMessageWindow(Connection connection, string message) : this(connection, message, BuilderHelper.CreateBuilder()) { }

        private ConnectionStatusMessageWindow(Connection connection, string message, Builder builder) : base(builder.GetRawOwnedObject(nameof(ConnectionStatusMessageWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();
            ConnectionName = connection?.Name ?? string.Empty;
            // The name box is hidden when the connection is null or has an empty name.
            txtConnectionName.Visible = ConnectionName != string.Empty;

            Message = message;
            HeaderImage = ImageManager.GetLargeImage(Engine, connection);
            // The stamp button is shown only when there is a current user ID; OnAddUserDate checks
            // this again before it writes.
            butAddUserDate.Visible = Engine.Context.User.UserID.HasValue;
        }

        public string ConnectionName
        {
            get => txtConnectionName.Text;
            set => txtConnectionName.Text = value;
        }

        public Daldevel.Drawing.Image HeaderImage
        {
            set => imgHeader.Pixbuf = (Gdk.Pixbuf)value;
        }

        public string Message
        {
            get => txtMessage.Buffer.Text;
            // The setter passes the text through ReplaceXmlLine before storing it, so the getter
            // may return text that differs from what was assigned, including any later edits.
            set => txtMessage.Buffer.Text = value.ReplaceXmlLine();
        }

        public void ReadOnly()
        {
            txtMessage.Sensitive = false;
            butAddUserDate.Sensitive = false;
        }

        public void OnAddUserDate(object sender, EventArgs args)
        {
            if (Engine.Context.User.UserID == null) return;
            // Appends one line break, then the user name looked up by the current user ID, then
            // today's date from FormatDate.
            txtMessage.Buffer.Text += Environment.NewLine + Engine.Context.User.GetUserNameByUserInfoID(Engine.Context.User.UserID.Value) +
                                      " : " + FormatManager.FormatDate(DateTime.Now);
        }
    }
}
