/*
 * Shows a temporary-access request's two messages in text views: the public constructor creates a
 * builder, and the private one binds the widgets, translates them and then fills both buffers.
 */
using Builder = Gtk.Builder;
using Window = Gtk.Window;

using Client.Helpers;

using Gdk;
using Gtk;

using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Operation;
using Daldevel.RemoteDesktopManager.Properties;
using ExtensionUtils = Daldevel.Utils.ExtensionUtils;

namespace Client.Windows.TemporaryAccess
{
    /// <summary>
    /// Read-only view of the request and authorization messages of a temporary-access request;
    /// request must not be null.
    /// </summary>
    public class ViewTemporaryAccessMessagesWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Gtk.TextView txtRequestMessage;
        [Builder.Object] private readonly Gtk.TextView txtAuthorizationMessage;

        public ViewTemporaryAccessMessagesWindow(AccessRequestEntity request) : this(request, BuilderHelper.CreateBuilder()) { }

        private ViewTemporaryAccessMessagesWindow(AccessRequestEntity request, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Must run first, because it fills the two text-view fields that the lines below
            // dereference.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // A null message is replaced by an empty string, so that view shows blank.
            this.txtRequestMessage.Buffer.Text = request.RequestMessage ?? string.Empty;
            this.txtAuthorizationMessage.Buffer.Text = request.AuthorizationMessage ?? string.Empty;
        }
    }
}
