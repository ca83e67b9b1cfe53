/*
 * Edits a single contact-link history entry: a contact chosen from the combo or typed as free
 * text, a description and an end date. The contact combo is loaded with contact sessions and the
 * date defaults to now. Every value change reruns SetControlStates, so OK is enabled only while
 * the contact entry holds text. The caller sets and reads the properties around Run, and OnOk only
 * responds with Ok.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows
{
    public class ContactLinkHistoryItemWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Entry txtDescription;
        [Builder.Object] private readonly ComboBox cbContact;
        [Builder.Object] private readonly ListStore storeContact;
		[Builder.Object] private readonly Calendar calEndDate;
		[Builder.Object] private readonly Button butOk;

        private bool isViewMode = false;

        public ContactLinkHistoryItemWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder())
        { }

        private ContactLinkHistoryItemWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject("ContactLinkHistoryItemWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Starts at the current local time; callers overwrite it through EndDateTime.
            calEndDate.Date = DateTime.Now;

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

        public string ContactLinkCustom
        {
            get => cbContact.Entry.Text;
            set => cbContact.Entry.Text = value;
        }

        public string ContactLinkID
        {
            // Empty string unless the active row's second column holds a Connection, whose ID is
            // returned as text.
            get => cbContact.GetActiveIter(out var iter) && storeContact.GetValue(iter, 1) is Connection connection ? connection.ID.ToString() : string.Empty;
            set
            {
                var id = value.ToGuid();
                // Walks the store to the first row whose Connection ID equals the parsed value and
                // stops there; with no match the active row is left unchanged.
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
			get => txtDescription.Text;
			set => txtDescription.Text = value;
		}

		public DateTime EndDateTime
		{
			get => calEndDate.Date;
			set => calEndDate.Date = value;
		}

		private void SetControlStates()
        {
			// View mode disables editing, but OK still depends only on whether the contact text is
			// empty.
			txtDescription.Sensitive = cbContact.Sensitive = calEndDate.Sensitive = !IsViewMode;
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
