/*
 * Lists the contact link history entries of a connection in a sortable tree view and lets the user
 * add, edit, delete or clear them. Each store row holds three display strings in columns 0–2 and
 * the ContactLinkHistory object itself in column 3. Add and Edit open a
 * ContactLinkHistoryItemWindow. Edit changes the stored object in place, and
 * ContactLinkHistoryList reads the objects back from column 3. SetControlStates runs after every
 * change so the buttons match view mode, the row count and the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Interop;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Client.Helpers;
using Client.Utils;

namespace Client.Windows
{
    public class ContactLinkHistoryWindow : BaseModalDialog
    {
        #region Widgets

#pragma warning disable CS0169,CS0649

        [UI] private readonly Button butAdd;
        [UI] private readonly Button butEdit;
        [UI] private readonly Button butDelete;
        [UI] private readonly Button butClear;
        [UI] private readonly Button butSave;
        [UI] private readonly TreeView tvContactListHistory;
        [UI] private readonly TreeModelSort sortContactListHistory;
        [UI] private readonly ListStore storeContactListHistory;

#pragma warning restore CS0169,CS0649

#endregion

        #region Local Fields
     
        private readonly Connection connection;
        private bool isViewMode;

        #endregion

        #region Constructors

        public ContactLinkHistoryWindow(Connection connection, ContactLinkHistory[] contactLinkHistoryList) : this(connection, contactLinkHistoryList, CreateFromBuilder())
        {
        }

        private ContactLinkHistoryWindow(Connection connection, ContactLinkHistory[] contactLinkHistoryList, Builder builder) : base(
            builder.GetRawOwnedObject("ContactLinkHistoryWindow"))
        {
            builder.Autoconnect(this);
            builder.Translate(this);

            this.connection = connection;
            // Sort column 0 compares the EndDateTime of the column-3 objects rather than the
            // formatted date text, so the order is by date and not alphabetical. A row without an
            // object compares equal.
            this.sortContactListHistory.SetSortFunc(0, (model, iter1, iter2) =>
            {
                if (!(model.GetValue(iter1, 3) is ContactLinkHistory contactListHistoryItem1))
                    return 0;
                if (!(model.GetValue(iter2, 3) is ContactLinkHistory contactListHistoryItem2))
                    return 0;

                return contactListHistoryItem1.EndDateTime.CompareTo(contactListHistoryItem2.EndDateTime);
            });

            foreach (ContactLinkHistory clh in contactLinkHistoryList)
            {
                // The contact column shows the formatted contact name when ContactLinkID is set,
                // otherwise the free text in ContactLinkCustom; dates are shown in local time.
                this.storeContactListHistory.AppendValues(
                    clh.EndDateTime.ToLocalTime().ToString(FormatManager.GetDateFormat(false)),
                    !string.IsNullOrEmpty(clh.ContactLinkID) ? ContactTypeManager.FormatContactName(clh.ContactLinkID) : clh.ContactLinkCustom, clh.Description,
                    clh);
            }

            this.SetControlStates();
        }

        #endregion

        #region Properties

        public ContactLinkHistory[] ContactLinkHistoryList
        {
            get
            {
                var list = new List<ContactLinkHistory>();
                // Returning false makes Foreach visit every row, so the array holds the objects in
                // store order, not in the sorted order the view shows.
                this.storeContactListHistory.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, 3) is ContactLinkHistory contactListHistoryItem)
                        list.Add(contactListHistoryItem);

                    return false;
                });

                return list.ToArray();
            }
        }

        public bool IsViewMode
        {
            get => this.isViewMode;
            set
            {
                this.isViewMode = value;
                this.SetControlStates();
            }
        }

        #endregion

        #region Methods

        private void SetControlStates()
        {
            // Clear needs at least one row, Edit exactly one selected row and Delete at least one.
            this.butClear.Sensitive = !this.IsViewMode && this.storeContactListHistory.IterNChildren() > 0;
            this.butAdd.Sensitive = !this.IsViewMode;
            this.butEdit.Sensitive = !this.IsViewMode && this.tvContactListHistory.Selection.GetSelectedRows().Length == 1;
            this.butDelete.Sensitive = !this.IsViewMode && this.tvContactListHistory.Selection.GetSelectedRows().Length != 0;

            // In view mode the save button only closes, so it is relabelled.
            if (this.IsViewMode)
                this.butSave.Label = UIResources.lblClose;
        }

        private void OnAdd(object sender, EventArgs args)
        {
            if (this.IsViewMode)
                return;

            // The item dialog starts at the current time; `using var` disposes it when the method
            // returns.
            using var contactListHistoryWindow = new ContactLinkHistoryItemWindow { EndDateTime = DateTime.Now };

            if (contactListHistoryWindow.Run() != (int)ResponseType.Ok)
                return;

            // ContactLinkID is an empty string here when the user typed free text instead of
            // choosing a listed contact.
            var clh = new ContactLinkHistory()
            {
                Description = contactListHistoryWindow.Description, ContactLinkID = contactListHistoryWindow.ContactLinkID,
                ContactLinkCustom = contactListHistoryWindow.ContactLinkCustom, EndDateTime = contactListHistoryWindow.EndDateTime
            };

            this.storeContactListHistory.AppendValues(clh.EndDateTime.ToLocalTime().ToString(FormatManager.GetDateFormat(false)),
                !string.IsNullOrEmpty(clh.ContactLinkID) ? ContactTypeManager.FormatContactName(clh.ContactLinkID) : clh.ContactLinkCustom, clh.Description, clh);

            this.SetControlStates();
        }

        private void OnEdit(object sender, EventArgs args)
        {
            if (this.IsViewMode)
                return;

            var paths = this.tvContactListHistory.Selection.GetSelectedRows();
            // Selection paths refer to the view's model, the sort model, so iter is a sort-model
            // iter.
            if (paths.Length != 1 || !this.tvContactListHistory.Model.GetIter(out TreeIter iter, paths[0])) return;

            if (!(this.tvContactListHistory.Model.GetValue(iter, 3) is ContactLinkHistory clh))
                return;

            // Object initializers run in order, so ContactLinkID selects its row first and
            // ContactLinkCustom then sets the entry text.
            using var contactListHistoryWindow = new ContactLinkHistoryItemWindow
            {
                Description = clh.Description, ContactLinkID = clh.ContactLinkID,
                ContactLinkCustom = clh.ContactLinkCustom, EndDateTime = clh.EndDateTime
            };

            if (contactListHistoryWindow.Run() != (int)ResponseType.Ok)
                return;

            // The object from column 3 is changed in place, so ContactLinkHistoryList returns the
            // same edited instance.
            clh.Description = contactListHistoryWindow.Description;
            clh.ContactLinkCustom = contactListHistoryWindow.ContactLinkCustom;
            clh.ContactLinkID = contactListHistoryWindow.ContactLinkID;
            clh.EndDateTime = contactListHistoryWindow.EndDateTime;

            // SetValues works on the ListStore, so the sort-model iter is first converted to the
            // matching child row.
            this.storeContactListHistory.SetValues(this.sortContactListHistory.ConvertIterToChildIter(iter),
                clh.EndDateTime.ToLocalTime().ToString(FormatManager.GetDateFormat(false)), !string.IsNullOrEmpty(clh.ContactLinkID) ? ContactTypeManager.FormatContactName(clh.ContactLinkID) : clh.ContactLinkCustom,
                clh.Description, clh);
            this.SetControlStates();
        }

        private void OnDelete(object sender, EventArgs args)
        {
            if (this.IsViewMode)
                return;

            var paths = this.tvContactListHistory.Selection.GetSelectedRows();

            if (paths.Length < 1 || !UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteSelectedOwnerHistories))
                return;

            // Rows are removed from the highest path down so that earlier removals don't shift
            // paths still to be used. With rows 1 and 3 selected, removing 1 first would turn row
            // 3 into row 2.
            foreach (var path in paths.Reverse())
            {
                if (this.tvContactListHistory.Model.GetIter(out TreeIter iter, path) &&
                    this.tvContactListHistory.Model.GetValue(iter, 3) is ContactLinkHistory)
                    this.tvContactListHistory.Model.Remove(ref iter);
            }

            this.SetControlStates();
        }

        private void OnClear(object sender, EventArgs args)
        {
            // There is no view-mode check here; in view mode the clear button is insensitive after
            // SetControlStates.
            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteTheHistory))
                return;

            this.storeContactListHistory.Clear();
            this.SetControlStates();
        }

        private void OnContactActivated(object sender, RowActivatedArgs args)
        {
            // OnEdit acts on the current selection; it ignores the activated row passed in args.
            this.OnEdit(sender, args);
        }

        private void OnContactChange(object sender, EventArgs args)
        {
            // Selection changes refresh the Edit and Delete buttons.
            this.SetControlStates();
        }

        #endregion
    }
}
