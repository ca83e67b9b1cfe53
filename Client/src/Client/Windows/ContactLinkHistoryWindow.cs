/*
 * Shows and edits a connection's contact-link history as a sortable list. Each store row holds the
 * formatted local end date, the contact text, the description and the ContactLinkHistory object
 * itself, and that object column drives sorting, editing and the ContactLinkHistoryList result.
 * Add and Edit open a ContactLinkHistoryItemWindow and copy its values into rows, while Delete and
 * Clear remove rows after confirmation. Each change reruns SetControlStates, which disables every
 * editing button in view mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows
{
    public class ContactLinkHistoryWindow : BaseModalDialog
    {
        [UI] private readonly Button butAdd;
        [UI] private readonly Button butEdit;
        [UI] private readonly Button butDelete;
        [UI] private readonly Button butClear;
        [UI] private readonly Button butSave;
        [UI] private readonly TreeView tvContactListHistory;
		[UI] private readonly TreeModelSort sortContactListHistory;
		[UI] private readonly ListStore storeContactListHistory;

        private readonly Connection connection;
        private bool isViewMode = false;
        public ContactLinkHistoryWindow(Connection connection, ContactLinkHistory[] contactLinkHistoryList) : this(connection, contactLinkHistoryList, BuilderHelper.CreateBuilder())
        { }

        private ContactLinkHistoryWindow(Connection connection, ContactLinkHistory[] contactLinkHistoryList, Builder builder) : base(builder.GetRawOwnedObject("ContactLinkHistoryWindow"))
        {
	        builder.Autoconnect(this);
	        BuilderHelper.Translate(this);

	        this.connection = connection;

	        // Sort column 0 orders rows by the EndDateTime of the objects in column 3, treating a
	        // row without an object as equal to any other.
	        sortContactListHistory.SetSortFunc(0, (model, iter1, iter2) =>
	        {
		        if (!(model.GetValue(iter1, 3) is ContactLinkHistory p1) || !(model.GetValue(iter2, 3) is ContactLinkHistory p2))
			        return 0;

		        return p1.EndDateTime.CompareTo(p2.EndDateTime);
            });

            foreach (var contactLinkHistory in contactLinkHistoryList)
            {
	            // Column 1 shows the formatted contact name when ContactLinkID is set and falls
	            // back to the custom text otherwise; OnAdd and OnEdit repeat the same rule.
	            storeContactListHistory.AppendValues(
                    contactLinkHistory.EndDateTime.ToLocalTime().ToString(FormatManager.GetDateFormat(false)), !string.IsNullOrEmpty(contactLinkHistory.ContactLinkID)
                        ? ContactTypeManager.FormatContactName(Engine, contactLinkHistory.ContactLinkID)
                        : contactLinkHistory.ContactLinkCustom, contactLinkHistory.Description, contactLinkHistory
		        );
            }

            SetControlStates();
        }

        public ContactLinkHistory[] ContactLinkHistoryList
        {
			get
			{
				var list = new List<ContactLinkHistory>();

                // Returning false keeps the walk going over every row, so the result follows store
                // order rather than the sorted view order.
                storeContactListHistory.Foreach((model, path, iter) =>
				{
					if (model.GetValue(iter, 3) is ContactLinkHistory contactLinkHistory)
						list.Add(contactLinkHistory);

					return false;
				});

				return list.ToArray();
			}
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

        private void SetControlStates()
        {
            butClear.Sensitive = !IsViewMode && storeContactListHistory.IterNChildren() > 0;
            butAdd.Sensitive = !IsViewMode;
            // Edit needs exactly one selected row, while Delete accepts one or more.
            butEdit.Sensitive = !IsViewMode && tvContactListHistory.Selection.GetSelectedRows().Length == 1;
            butDelete.Sensitive = !IsViewMode && tvContactListHistory.Selection.GetSelectedRows().Length != 0;

            if (IsViewMode)
            {
                // In view mode the save button doubles as the close button.
                butSave.Label = UIResources.lblClose;
            }
        }

        private void OnAdd(object sender, EventArgs args)
        {
			if (IsViewMode) return;

            using var window = new ContactLinkHistoryItemWindow(Engine)
            {
                EndDateTime = DateTime.Now
            };

	        // Nothing is added unless the item dialog returns Ok; the using declaration disposes
	        // it when the method exits.
	        if (window.Run() != (int)ResponseType.Ok)
		        return;

	        var contactLinkHistory = new ContactLinkHistory
	        {
		        Description = window.Description,
		        ContactLinkID = window.ContactLinkID,
		        ContactLinkCustom = window.ContactLinkCustom,
		        EndDateTime = window.EndDateTime
	        };

	        storeContactListHistory.AppendValues(contactLinkHistory.EndDateTime.ToLocalTime().ToString(FormatManager.GetDateFormat(false)), !string.IsNullOrEmpty(contactLinkHistory.ContactLinkID) ? ContactTypeManager.FormatContactName(Engine, contactLinkHistory.ContactLinkID) : contactLinkHistory.ContactLinkCustom, contactLinkHistory.Description, contactLinkHistory);

	        SetControlStates();
        }

        private void OnEdit(object sender, EventArgs args)
        {
            if (IsViewMode) return;

            var selectionPaths = tvContactListHistory.Selection.GetSelectedRows();

			// Selection paths refer to the sorted model, so the iterator comes from
			// tvContactListHistory.Model and must be converted before writing to the underlying
			// store.
			if (selectionPaths.Length != 1 || !tvContactListHistory.Model.GetIter(out var iter, selectionPaths[0]) || !(tvContactListHistory.Model.GetValue(iter, 3) is ContactLinkHistory p))
                return;

            // ContactLinkCustom is assigned after ContactLinkID, so the entry ends with the stored
            // custom text even if selecting the contact row changed it.
            using var window = new ContactLinkHistoryItemWindow(Engine)
            {
                Description = p.Description,
                ContactLinkID = p.ContactLinkID,
                ContactLinkCustom = p.ContactLinkCustom,
                EndDateTime = p.EndDateTime
            };

	        if (window.Run() != (int)ResponseType.Ok)
		        return;

	        p.Description = window.Description;
	        p.ContactLinkCustom = window.ContactLinkCustom;
	        p.ContactLinkID = window.ContactLinkID;
	        p.EndDateTime = window.EndDateTime;

	        // The row is rewritten with the edited object and freshly derived display strings so
	        // the list reflects the new values.
	        storeContactListHistory.SetValues(sortContactListHistory.ConvertIterToChildIter(iter), p.EndDateTime.ToLocalTime().ToString(FormatManager.GetDateFormat(false)), !string.IsNullOrEmpty(p.ContactLinkID) ? ContactTypeManager.FormatContactName(Engine, p.ContactLinkID) : p.ContactLinkCustom, p.Description, p);

	        SetControlStates();
        }

        private void OnDelete(object sender, EventArgs args)
        {
	        if (IsViewMode) return;

	        // Paths are reversed so later rows are removed first, which keeps the earlier paths
	        // valid while rows are deleted.
	        var selectionPaths = tvContactListHistory.Selection.GetSelectedRows().Reverse().ToArray();

	        if (selectionPaths.Length < 1 || !UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteSelectedOwnerHistories))
                return;

	        foreach (var path in selectionPaths)
			{
				// Only rows carrying a ContactLinkHistory object are removed.
				if (tvContactListHistory.Model.GetIter(out var iter, path) && tvContactListHistory.Model.GetValue(iter, 3) is ContactLinkHistory)
                    tvContactListHistory.Model.Remove(ref iter);
			}

            SetControlStates();
        }

        private void OnClear(object sender, EventArgs args)
        {
            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteTheHistory))
                return;

            storeContactListHistory.Clear();
            SetControlStates();
        }

        private void OnContactActivated(object sender, RowActivatedArgs args)
        {
            // Activating a row reuses OnEdit, which acts on the current selection rather than the
            // activated path.
            OnEdit(sender, args);
        }

        private void OnContactChange(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
