/*
 * Edits an in-memory list of contact link history entries that a table shows through the
 * acOwnerHistory array controller. Add, edit and delete change the unfiltered list and then call
 * RefreshOwnerHistoryList. That method rebuilds the array controller's content as OwnerHistoryItem
 * wrappers, keeping only entries that match the bound filter text. Add and edit run
 * OwnerLinkHistoryConfigurationViewController as a sheet and copy its result back. AwakeFromNib
 * wires the action bar and observes the filter, so each filter change rebuilds the table. Callers
 * read the result through ContactLinkHistoryList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("OwnerLinkHistoryViewController")]
    public class OwnerLinkHistoryViewController : BaseViewController
    {
        /// <summary>
        /// Holds every entry, including ones hidden by the current filter; the table only ever
        /// shows a filtered projection of it.
        /// </summary>
        private readonly List<ContactLinkHistory> contactLinkHistoryList = new List<ContactLinkHistory>();
        private string filter;

        public OwnerLinkHistoryViewController(NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public OwnerLinkHistoryViewController(NSCoder coder) : base(coder) { }

        public OwnerLinkHistoryViewController(ConnectionEngine engine, ContactLinkHistory[] contactLinkHistoryList) : base(engine, "OwnerLinkHistoryView", NSBundle.MainBundle)
        {
            // The entries are copied into this controller's own list, so adding to or removing
            // from it leaves the caller's array unchanged.
            this.contactLinkHistoryList.AddRange(contactLinkHistoryList);
        }
        /// <summary>
        /// Returns a new array of all entries, filtered or not, so callers get the full edited
        /// list.
        /// </summary>
        public ContactLinkHistory[] ContactLinkHistoryList => contactLinkHistoryList.ToArray();

        public new OwnerLinkHistoryView View => (OwnerLinkHistoryView)base.View;


        /// <summary>
        /// Exported for binding from the view; the WillChange/DidChange calls fire the observer
        /// registered in AwakeFromNib, which rebuilds the table.
        /// </summary>
        [Export("filter")]
        private string Filter
        {
            get => filter;
            set
            {
                this.WillChangeValue("filter");
                filter = value;
                this.DidChangeValue("filter");
            }
        }

        #region Methods
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            var header = new HeaderView();
            header.TranslatesAutoresizingMaskIntoConstraints = false;
            header.Title = UIResources.gbContactLinkHistoryItem;
            header.Image = ImageResources.ContactCustomerLarge;
            header.EmbedUnder(customView);

            abOwnerLinkHistory.AddActionButton(AddOwnerHistory, NSImage.ImageNamed("NSAddTemplate"), UIResources.lblAdd);
            var deleteButton = abOwnerLinkHistory.AddActionButton(DeleteOwnerHistory, NSImage.ImageNamed("NSRemoveTemplate"), UIResources.lblDelete);
            // Delete and Edit are enabled only while the array controller has a selection, through
            // a transformer on its selectionIndexes.
            deleteButton.Bind("enabled", acOwnerHistory, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });
            var editButton = abOwnerLinkHistory.AddActionButton(EditOwnerHistory, NSImage.ImageNamed("NSActionTemplate"), UIResources.lblEdit);
            editButton.Bind("enabled", acOwnerHistory, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });
            
            // With the Initial option the observer also runs once right away, so the list is built
            // again right after this call.
            RefreshOwnerHistoryList();
            ObservingHandler.StartObserving(this, "self.filter", NSKeyValueObservingOptions.Initial, new ObservingHandler.SimpleObserveValueEventHandler(RefreshOwnerHistoryList));
        }

        private void AddOwnerHistory(object sender, EventArgs args)
        {
            // A null entry tells the configuration sheet to create a new one.
            var controller = new OwnerLinkHistoryConfigurationViewController(Engine, null);

            try
            {
                if (DialogHelper.RunSheetForController(controller) == DialogResult.Cancel)
                    return;
                // The new entry is appended to the unfiltered list, and the last arranged row is
                // then selected; with 3 rows shown after the refresh, index 2 is selected.
                contactLinkHistoryList.Add(controller.Contact);
                RefreshOwnerHistoryList();
                acOwnerHistory.SelectionIndex = (nuint)Convert.ToUInt64(acOwnerHistory.ArrangedObjects().Length-1);
            }
            finally
            {
                // The sheet's controller is released on every path, including cancel and
                // exceptions.
                controller.Release();
            }
        }
        private void DeleteOwnerHistory(object sender, EventArgs args)
        {
            // Any answer other than Yes aborts before the list is touched.
            if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedItem) != DialogResult.Yes)
                return;

            if (acOwnerHistory.SelectedObjects[0] == null)
                return;

            // The index is kept so that a neighbouring row can be selected after the rebuild.
            var oldIndex = acOwnerHistory.SelectionIndex;
            if (acOwnerHistory.SelectedObjects[0] is OwnerHistoryItem owner
                && owner.OwnerHistory is { } ownerHistory)
                contactLinkHistoryList.Remove(ownerHistory);
            RefreshOwnerHistoryList();

            // Deleting index 3 out of 5 rows leaves 4 rows, and 3 <= 4, so index 2 (the row above)
            // is selected. Deleting index 0 reselects index 0, which is now the next row, unless
            // no rows remain; in that case no selection is set.
            if (oldIndex > 0 && oldIndex <= Convert.ToUInt64(acOwnerHistory.ArrangedObjects().Length))
            {
                acOwnerHistory.SelectionIndex = oldIndex - 1;
            }
            else if(oldIndex == 0  && oldIndex != Convert.ToUInt64(acOwnerHistory.ArrangedObjects().Length))
            {
                acOwnerHistory.SelectionIndex = oldIndex;
            }
        }
        private void EditOwnerHistory(object sender, EventArgs args)
        {
            if (acOwnerHistory.SelectedObjects[0] == null)
                return;

            // Captured before the rebuild so the same position can be reselected once the content
            // is replaced.
            var lastSelectedIndex = acOwnerHistory.SelectionIndex;
            var ownerHistoryItem = acOwnerHistory.SelectedObjects[0] as OwnerHistoryItem;

            // Fields are copied one by one from the sheet's Contact onto the selected entry
            // instead of replacing the entry in the list.
            if(ownerHistoryItem.OwnerHistory is { } ownerHistory)
            {
                var controller = new OwnerLinkHistoryConfigurationViewController(Engine, ownerHistory);

                try
                {
                    if (DialogHelper.RunSheetForController(controller) == DialogResult.Cancel)
                        return;
                    ownerHistory.EndDateTime = controller.Contact.EndDateTime;
                    ownerHistory.ContactLinkCustom = controller.Contact.ContactLinkCustom;
                    ownerHistory.Description = controller.Contact.Description;
                    ownerHistory.ContactLinkID = controller.Contact.ContactLinkID;
                    RefreshOwnerHistoryList();
                    acOwnerHistory.SelectionIndex = lastSelectedIndex;
                }
                finally
                {
                    controller.Release();
                }
            }
            
            
        }
        /// <summary>
        /// An empty or null filter shows every entry. Otherwise an entry matches on a
        /// case-insensitive substring of its formatted ContactLinkID, its EndDateTime text or its
        /// Description. The match uses the formatted ContactLinkID even for rows whose displayed
        /// contact comes from ContactLinkCustom.
        /// </summary>
        private void RefreshOwnerHistoryList()
        {
            if (contactLinkHistoryList != null)
            {
                var contactLinkHistoryFiltered = contactLinkHistoryList.Where(
                x => (string.IsNullOrEmpty(filter) ||
                    ContactTypeManager.FormatContactName(x.ContactLinkID).ToLower().Contains(filter.ToLower()) ||
                    x.EndDateTime.ToString().ToLower().Contains(filter.ToLower()) ||
                    x.Description.ToLower().Contains(filter.ToLower()))).ToArray();

                // The old rows are cleared and a fresh array of wrappers is assigned, so every
                // refresh rebuilds all rows.
                acOwnerHistory.Clear();
                var content = new NSMutableArray();

                foreach (var ownerHistory in contactLinkHistoryFiltered)
                {
                    content.Add(new OwnerHistoryItem(Engine, ownerHistory));
                }

                acOwnerHistory.Content = content;
            }
        }
        #endregion
        #region Actions

        [Outlet]
        private Client.Controls.ActionBar abOwnerLinkHistory { get; set; }
        [Outlet]
        private NSArrayController acOwnerHistory { get; set; }
        [Outlet]
        private NSView customView { get; set; }

        /// <summary>
        /// Double-click edits only when exactly one row is selected; it reuses the Edit button's
        /// handler.
        /// </summary>
        [Action("DoubleClickTableView:")]
        private void DoubleClickTableView(NSObject sender)
        {
            if (acOwnerHistory.SelectedObjects == null || acOwnerHistory.SelectedObjects.Length != 1)
                return;
            EditOwnerHistory(null, null);
        }
#endregion
        #region OutLet Form Controls

        /// <summary>
        /// Disposes each outlet that is set and nulls it, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.abOwnerLinkHistory != null)
            {
                this.abOwnerLinkHistory.Dispose();
                this.abOwnerLinkHistory = null;
            }

            if (this.acOwnerHistory != null)
            {
                this.acOwnerHistory.Dispose();
                this.acOwnerHistory = null;
            }

            if (this.customView != null)
            {
                this.customView.Dispose();
                this.customView = null;
            }

        }
        #endregion
        #region Bindings
        /// <summary>
        /// A KVO-compliant row object exposing contact, date and ownerDescription to the table
        /// bindings. It keeps the source entry in OwnerHistory so that edit and delete can reach
        /// the item in the underlying list.
        /// </summary>
        private class OwnerHistoryItem : NSObject
        {
            private string contact;
            private string date;
            private string description;

            public OwnerHistoryItem(ConnectionEngine engine, ContactLinkHistory ownerHistory)
            {
                OwnerHistory = ownerHistory;
                this.Date = ownerHistory.EndDateTime.ToString();
                // Shows the formatted ContactLinkID when one is set; otherwise it falls back to
                // the free-text ContactLinkCustom.
                this.Contact = !String.IsNullOrEmpty(ownerHistory.ContactLinkID) ? ContactTypeManager.FormatContactName(ownerHistory.ContactLinkID) : ownerHistory.ContactLinkCustom;
                this.OwnerDescription = ownerHistory.Description;
            }
            [Export("contact")]
            public string Contact
            {
                get => contact;
                set
                {
                    this.WillChangeValue("contact");
                    contact = value;
                    this.DidChangeValue("contact");
                }
            }
            [Export("date")]
            public string Date
            {
                get => date;
                set
                {
                    this.WillChangeValue("date");
                    // Keeps only the text before the first space of the incoming string, which
                    // drops the time part of the default date-time text.
                    var splitDate = value.Split(' ');
                    date = splitDate[0];
                    this.DidChangeValue("date");
                }
            }
            [Export("ownerDescription")]
            public string OwnerDescription
            {
                get => description;
                set
                {
                    this.WillChangeValue("ownerDescription");
                    description = value;
                    this.DidChangeValue("ownerDescription");
                }
            }

            public ContactLinkHistory OwnerHistory { get; set; }

        }
        #endregion
    }
}
