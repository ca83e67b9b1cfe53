/*
 * Edits one contact link history entry: a contact picked in a combo box or typed as free text, a
 * description and an end date. A caller sets the properties after construction, runs the dialog,
 * and reads the same properties back when it responds Ok. SetControlStates runs from the
 * constructor, the IsViewMode setter and OnValueChange. It locks the inputs in view mode and keeps
 * OK enabled only while the combo's entry has text.
 */
using System;

using Gtk;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Cache;
using Daldevel.RemoteDesktopManager.Interop;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

using Client.Helpers;

namespace Client.Windows
{
    using UIHelper = Client.Helpers.UIHelper;

    public class ContactLinkHistoryItemWindow : BaseModalDialog
    {
        #region Widgets

#pragma warning disable CS0169,CS0649

        [Builder.Object] private readonly Entry txtDescription;
        [Builder.Object] private readonly ComboBox cbContact;
        [Builder.Object] private readonly ListStore storeContact;
        [Builder.Object] private readonly Calendar calEndDate;
        [Builder.Object] private readonly Button butOk;

#pragma warning restore CS0169,CS0649

#endregion

        #region Local Fields

        private bool isViewMode;

        #endregion

        #region Constructors

        public ContactLinkHistoryItemWindow() : this(CreateFromBuilder())
        {
        }

        private ContactLinkHistoryItemWindow(Builder builder) : base(
            builder.GetRawOwnedObject("ContactLinkHistoryItemWindow"))
        {
            builder.Autoconnect(this);
            builder.Translate(this);

            // The date defaults to now; callers such as ContactLinkHistoryWindow overwrite it
            // through EndDateTime.
            this.calEndDate.Date = DateTime.Now;

            // ContactLinkID below expects column 1 of storeContact to hold a Connection for each
            // row.
            UIHelper.LoadContactSessions(this.cbContact);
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

        public string ContactLinkCustom
        {
            // This returns whatever the combo entry shows, either free text or the text of the
            // selected row.
            get => this.cbContact.Entry.Text;
            set => this.cbContact.Entry.Text = value;
        }

        public string ContactLinkID
        {
            get
            {
                // With no active row, for example after free text that matches no row, the ID is
                // an empty string.
                if (!this.cbContact.GetActiveIter(out TreeIter iter))
                    return string.Empty;

                if (!(this.storeContact.GetValue(iter, 1) is Connection conn))
                    return string.Empty;

                return conn.ID.ToString();
            }
            set
            {
                var idValue = value.ToGuid();

                // Foreach stops at the first row whose Connection ID matches; if none matches, the
                // active row is left unchanged.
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
            get => this.txtDescription.Text;
            set => this.txtDescription.Text = value;
        }

        public DateTime EndDateTime
        {
            get => this.calEndDate.Date;
            set => this.calEndDate.Date = value;
        }

        #endregion

        #region Methods


        private void SetControlStates()
        {
            // The chained assignment gives all three inputs the same sensitivity.
            this.cbContact.Sensitive = this.txtDescription.Sensitive = this.calEndDate.Sensitive = !this.IsViewMode;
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

            this.Respond(ResponseType.Ok);
        }

        #endregion
    }
}
