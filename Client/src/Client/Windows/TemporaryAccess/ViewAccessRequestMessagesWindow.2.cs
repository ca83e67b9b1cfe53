/*
 * Shows the request message and authorization message of an access request in two text views. When
 * a vault request is passed, both messages come from it instead of from the access request entity.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.TemporaryAccess
{
	public class ViewAccessRequestMessagesWindow : BaseModalDialog
	{
		[Builder.Object] private readonly TextView txtRequestMessage;
		[Builder.Object] private readonly TextView txtAuthorizationMessage;

		public ViewAccessRequestMessagesWindow(AccessRequestEntity request, RepositoryAccessRequestEntity vaultRequest = null)
			: this(request, vaultRequest, BuilderHelper.CreateBuilder())
		{
		}

		private ViewAccessRequestMessagesWindow(AccessRequestEntity request, RepositoryAccessRequestEntity vaultRequest, Builder builder)
			: base(builder.GetRawOwnedObject("ViewAccessRequestMessagesWindow"))
		{
			builder.Autoconnect(this);
			this.Translate();

			// Missing messages become empty text through NullToEmpty before they go into the
			// buffers.
			this.txtRequestMessage.Buffer.Text = (vaultRequest == null ? request.RequestMessage : vaultRequest.RequestMessage).NullToEmpty();
			this.txtAuthorizationMessage.Buffer.Text = (vaultRequest == null ? request.AuthorizationMessage : vaultRequest.AuthorizationMessage).NullToEmpty();
		}
	}
}
