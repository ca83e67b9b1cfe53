/*
 * Picks a contact link with a caption: a contact chosen from the loaded contact sessions or typed
 * as free text. Each value change reruns SetControlStates, which disables editing in view mode and
 * keeps OK enabled only while the contact entry has text. OnOk responds with Ok under the same
 * condition. The caller reads ContactLinkID, ContactLinkCustom and Description after Run.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows
{
	public class ContactLinkItemWindow : BaseModalDialog
	{
		[Builder.Object] private readonly Entry txtCaption;
		[Builder.Object] private readonly ComboBox cbContact;
		[Builder.Object] private readonly ListStore storeContact;
		[Builder.Object] private readonly Button butOk;

		private bool isViewMode = false;

		public ContactLinkItemWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder())
		{ }

		private ContactLinkItemWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject("ContactLinkItemWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			UIHelper.LoadContactSessions(cbContact, Engine, null);

			SetControlStates();

		}

		public bool IsViewMode
		{
			get => isViewMode;
			set
			{
				isViewMode = value;
				SetControlStates();
			}
		}

		public string ContactLinkID
		{
			// Gives an empty string when no row is active or its second column holds no
			// Connection.
			get => cbContact.GetActiveIter(out var iter) && storeContact.GetValue(iter, 1) is Connection connection ? connection.ID.ToString() : string.Empty;
			set
			{
				// Selects the first row whose Connection ID matches the parsed value and stops the
				// walk; an unmatched ID leaves the current selection as it was.
				var id = value.ToGuid();
				storeContact.Foreach((model, _, iter) =>
				{
					if (!(model.GetValue(iter, 1) is Connection connection))
						return false;

					if (connection.ID != id)
						return false;

					cbContact.SetActiveIter(iter);
					return true;
				});
			}
		}

		public string Description
		{
			// Description is stored in the caption entry.
			get => txtCaption.Text;
			set => txtCaption.Text = value;
		}

		public string ContactLinkCustom
		{
			get => cbContact.Entry.Text;
			set => cbContact.Entry.Text = value;
		}

		private void SetControlStates()
		{
			txtCaption.Sensitive = cbContact.Sensitive = !IsViewMode;

			butOk.Sensitive = !string.IsNullOrEmpty(cbContact.Entry.Text);
		}

		private void OnBrowseContact(object sender, EventArgs args)
		{
			ActionManager.BrowseContacts(Engine, cbContact, true);
		}

		private void OnValueChange(object sender, EventArgs args)
		{
			SetControlStates();
		}

		private void OnOk(object sender, EventArgs args)
		{
			if (string.IsNullOrEmpty(cbContact.Entry.Text))
				return;

			Respond(ResponseType.Ok);
		}
	}
}
