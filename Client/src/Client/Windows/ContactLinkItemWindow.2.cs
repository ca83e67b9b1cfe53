/*
 * Edits one contact link: a caption and a contact chosen from a combo box or typed as free text. A
 * caller sets the properties, runs the dialog and reads them back after an Ok response. The two
 * constructor pairs differ only in the engine: one passes it to the base dialog and loads the
 * contact list with the base's Engine. SetControlStates locks the inputs in view mode and keeps OK
 * enabled only while the combo's entry has text.
 */
using System;

using Gtk;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

using Client.Helpers;

namespace Client.Windows
{
    using UIHelper = Client.Helpers.UIHelper;

    public class ContactLinkItemWindow : BaseModalDialog
    {
        #region Widgets

#pragma warning disable CS0169,CS0649

        [Builder.Object] private readonly Entry txtCaption;
        [Builder.Object] private readonly ComboBox cbContact;
        [Builder.Object] private readonly ListStore storeContact;
        [Builder.Object] private readonly Button butOk;

#pragma warning restore CS0169,CS0649

        #endregion

        #region Local Fields

        private bool isViewMode;

        #endregion

        #region Constructors

        public ContactLinkItemWindow() : this(CreateFromBuilder())
        {
        }
        private ContactLinkItemWindow(Builder builder) : base(
            builder.GetRawOwnedObject("ContactLinkItemWindow"))
        {
            builder.Autoconnect(this);
            builder.Translate(this);

            UIHelper.LoadContactSessions(this.cbContact);

            this.SetControlStates();
        }

        /// <summary>
        /// The window on the given engine: the contact list is that engine's contacts.
        /// </summary>
        public ContactLinkItemWindow(ConnectionEngine engine) : this(engine, CreateFromBuilder())
        {
        }

        private ContactLinkItemWindow(ConnectionEngine engine, Builder builder) : base(engine,
            builder.GetRawOwnedObject("ContactLinkItemWindow"))
        {
            builder.Autoconnect(this);
            builder.Translate(this);

            // The contacts are loaded with this.Engine from the base dialog, not with the engine
            // parameter directly.
            UIHelper.LoadContactSessions(this.cbContact, this.Engine);

            this.SetControlStates();
        }

        #endregion

        #region Properties

        public bool IsViewMode
        {
            get => this.isViewMode;
            set
            {
                this.isViewMode = value;
                this.SetControlStates();
            }
        }

        /// <summary>
        /// Reads column 1 of storeContact as a Connection; it gives an empty string when no row is
        /// active or the value is not a Connection.
        /// </summary>
        public string ContactLinkID
        {
            get
            {
                if (!this.cbContact.GetActiveIter(out TreeIter iter))
                    return string.Empty;

                if (!(this.storeContact.GetValue(iter, 1) is Connection conn))
                    return string.Empty;

                return conn.ID.ToString();
            }
            set
            {
                var idValue = value.ToGuid();

                // Foreach stops at the first row with the matching ID; with no match, the active
                // row stays as it was.
                this.storeContact.Foreach(
                    (model, path, iter) =>
                    {
                        if (!(model.GetValue(iter, 1) is Connection conn))
                            return false;

                        if (conn.ID != idValue)
                            return false;

                        this.cbContact.SetActiveIter(iter);
                        return true;
                    });

            }
        }

        public string Description
        {
            // Description is stored in the caption entry.
            get => this.txtCaption.Text;
            set => this.txtCaption.Text = value;
        }

        public string ContactLinkCustom
        {
            // Gives the entry's text, which is either free text or the selected row's text.
            get => this.cbContact.Entry.Text;
            set => this.cbContact.Entry.Text = value;
        }

        #endregion

        #region Methods

        private void SetControlStates()
        {
            // The chained assignment locks both inputs together in view mode.
            this.txtCaption.Sensitive = this.cbContact.Sensitive = !this.IsViewMode;
            // OK depends only on the entry text, not on view mode.
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.cbContact.Entry.Text);
        }

        private void OnBrowseContact(object sender, EventArgs args)
        {
            ActionManager.BrowseContacts(this.cbContact);
        }

        private void OnValueChange(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // The same check as the button state, in case the handler runs while the entry is
            // empty.
            if (string.IsNullOrEmpty(this.cbContact.Entry.Text))
                return;

            // The dialog only responds here; the caller's Run returns Ok.
            this.Respond(ResponseType.Ok);
        }

        #endregion
    }
}
