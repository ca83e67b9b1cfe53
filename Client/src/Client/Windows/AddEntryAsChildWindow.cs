/*
 * Asks, in a modal dialog that shows the connection's name and large image, whether to create a
 * sub-connection of that connection or a separate new entry. Each button sends its own response
 * and then hides the dialog: Cancel for cancel, Reject for a new entry and Accept for a
 * sub-connection. Callers therefore have to map these three codes rather than test for Ok.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Client.Views.Controls;
using Action = System.Action;

namespace Client.Windows {

    public class AddEntryAsChildWindow : BaseModalDialog {
        [Builder.Object] private readonly Image imgConnectionImage = null;
        [Builder.Object] private readonly Label lblMessage          = null;

        public AddEntryAsChildWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private AddEntryAsChildWindow(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("AddEntryAsChildWindow")) {
            builder.Autoconnect((object)this);
            BuilderHelper.Translate(this);

            lblMessage.Text = string.Format(MsgResources.PleaseChooseEitherToCreateASubConnectionOfXOrANewSession, connection.Name);
            imgConnectionImage.Pixbuf = connection.GetLargeImage().ToPixbuf();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        private void OnNewEntry(object sender, EventArgs args)
        {
            // Reject here means create a new entry, not a refusal.
            Respond(ResponseType.Reject);
            Hide();
        }

        private void OnNewSubConnection(object sender, EventArgs args)
        {
            Respond(ResponseType.Accept);
            Hide();
        }
    }

}
