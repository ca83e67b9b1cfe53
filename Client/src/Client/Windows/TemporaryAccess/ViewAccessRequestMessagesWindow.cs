/*
 * Shows the request and authorization messages of an access request in two text views. Both are
 * taken from the vault request when one is passed, and a null message is shown as empty text.
 */
using System;
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Client.Windows.TemporaryAccess;
using Daldevel.Utils;

namespace Client.Windows.TemporaryAccess
{
    public class ViewAccessRequestMessagesWindow : BaseModalDialog
    {
        [Builder.Object] private readonly TextView txtRequestMessage = null;
        [Builder.Object] private readonly TextView txtAuthorizationMessage = null;

        public ViewAccessRequestMessagesWindow(AccessRequestEntity request, RepositoryAccessRequestEntity vaultRequest = null)
         : this(request, vaultRequest, BuilderHelper.CreateBuilder())
        {
            
        }
        
        private ViewAccessRequestMessagesWindow(AccessRequestEntity request, RepositoryAccessRequestEntity vaultRequest, Builder builder)
            : base(builder.GetRawOwnedObject("ViewAccessRequestMessagesWindow"))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);

            // The source is chosen once for both messages, not per field. A vault request with a
            // null message shows empty text even when the plain request has one.
            this.txtRequestMessage.Buffer.Text = (vaultRequest == null ? request.RequestMessage : vaultRequest.RequestMessage).NullToEmpty();
            this.txtAuthorizationMessage.Buffer.Text = (vaultRequest == null ? request.AuthorizationMessage : vaultRequest.AuthorizationMessage).NullToEmpty();
        }
    }
}
