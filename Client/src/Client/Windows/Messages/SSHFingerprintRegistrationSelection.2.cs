/*
 * Asks in a modal dialog what to do about an SSH host fingerprint. Each handler sets a response
 * and hides the dialog, and the caller reads that response. Authorize-and-remember gives Accept,
 * authorize-one-time gives Ok, and both cancel and abort give Cancel. The message is kept in
 * Message and shown in the label.
 */
using System;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters.Widgets;

using Gdk;

using Client.Helpers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;

using Window = Gdk.Window;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Messages
{
	public class SSHFingerprintRegistrationSelection : BaseModalDialog
	{
		[UI] readonly Button butAbandonTheConnection = null;
		[UI] readonly Button butCancel = null;
        [UI] readonly Button butCarryOnConnectingWithoutRegisteringTheFingerprint = null;
        [UI] readonly Button butRegisterFingerprintAndCarryOnConnecting = null;
		[UI] readonly Image imgDialog = null;
        [UI] readonly Label lblMessage = null;

        public SSHFingerprintRegistrationSelection(string message) : this(message, BuilderHelper.CreateBuilder())
		{
		}

        private SSHFingerprintRegistrationSelection(string message, Builder builder) : base(builder.GetRawOwnedObject("SSHFingerprintRegistrationSelection"))
		{
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Message is copied to the label only here, so setting the property later does not
            // update what is displayed.
            Message = message;
            lblMessage.Text = message;
        }

		#region Properties

        public string Message { get; set; }

        #endregion Properties

        void OnCancel(object sender, EventArgs args)
		{
            Respond(ResponseType.Cancel);
            Hide();
		}

        void OnButAuthorizeOneTime(object sender, EventArgs args)
		{
            Respond(ResponseType.Ok);
            Hide();
		}

        /// <summary>
        /// Accept is the only response that distinguishes remembering the fingerprint from a
        /// one-time authorization, which gives Ok.
        /// </summary>
        void OnButAuthorizeAndRemember(object sender, EventArgs args)
		{
            Respond(ResponseType.Accept);
            Hide();
		}

        /// <summary>
        /// Aborting gives the same Cancel response as OnCancel, so a caller cannot tell the two
        /// apart by the response alone.
        /// </summary>
        void OnButAbortConnection(object sender, EventArgs args)
		{
            Respond(ResponseType.Cancel);
            Hide();
		}
	}
}
