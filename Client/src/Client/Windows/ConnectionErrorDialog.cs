/*
 * Reports a connection failure in a modal dialog with the message, optional exception details and
 * an offline-mode button. The constructor decides once what appears: the offline button's label
 * and visibility, and whether a details button is shown. The details text area starts hidden, and
 * OnShowDetails toggles it.
 */
using System;
using Client.Dialogs;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

using Object = GLib.Object;

namespace Client.Windows
{
    public class ConnectionErrorDialog : BaseModalDialog
    {
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butDetails;
        [Builder.Object] private readonly Button butGoOffline;
        [Builder.Object] private readonly Label lblMessage;
        [Builder.Object] readonly TextView txtDetails;
        [Builder.Object] private readonly ScrolledWindow scrollDetails;

        public ConnectionErrorDialog(BaseConnectionDataSource connectionDataSource, string message, bool offlineModeAvailable, Exception ex = null)
            : this(connectionDataSource, message, ex, offlineModeAvailable, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionErrorDialog(BaseConnectionDataSource connectionDataSource, string message, Exception ex, bool offlineModeAvailable, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(ConnectionErrorDialog)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            lblMessage.Text = message;

            // While the data source is going online, the same button is labelled to stay offline
            // instead.
            butGoOffline.Label = connectionDataSource.IsGoingOnline ? UIResources.butStayOffline : UIResources.lblGoOffline;
            // The button needs three things: the engine must allow offline mode, the caller must
            // allow it, and the error must not be a UserSecurityConnectionException.
            butGoOffline.Visible = connectionDataSource.Engine.OfflineModeAvailable(true, null) && offlineModeAvailable && !(ex is UserSecurityConnectionException);

            // With a null exception, ex?.ToString() is null, so the details button stays hidden
            // and the buffer is left untouched.
            if (!string.IsNullOrEmpty(ex?.ToString()))
            {
                butDetails.Visible = true;
                txtDetails.Buffer.Text = ex.ToString();
            }
        }
        private void OnShowDetails(object sender, EventArgs args)
        {
            scrollDetails.Visible = !scrollDetails.Visible;

            // Collapsing the details resizes the window to its default size so it shrinks back.
            if (!scrollDetails.Visible)
            {
                Resize(DefaultWidth, DefaultHeight);
            }
        }
    }
}
