/*
 * Drives a macOS dialog for managing a connection's handbook pages: adding pages from a template,
 * deleting, renaming, reordering and marking one page as default. Pages are held as wrapper
 * objects in a list that is exposed to Cocoa key-value observing as handbookPages, and every
 * assignment to that property re-sorts the pages through HandbookManager and builds fresh
 * wrappers. Edit handlers change the list or a page, set the shared changed flag and call
 * RefreshPages, which reassigns the pages and restores the selection by page name. Selection
 * changes go through TriggerSelectionChanged, which recomputes the three exported enable flags.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using System.Drawing;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionHandbookPagesViewController")]
    public class ConnectionHandbookPagesViewController : BaseViewController
    {
        /// <summary>
        /// Built in code rather than loaded from the nib; ViewDidLoad configures it and
        /// AdditionalDialogControls hands it to the dialog host, where a click closes the dialog
        /// with Abort.
        /// </summary>
        readonly NSButton btnInsert = new NSButton();

        public ConnectionHandbookPagesView View
        {
            get {return (ConnectionHandbookPagesView)base.View; }
        }

        public ConnectionHandbookPagesViewController(IntPtr handle) : base(handle)
		{
            
		}
        
		[Export("initWithCoder:")]
		public ConnectionHandbookPagesViewController(NSCoder coder) : base(coder)
		{
			
		}

		public ConnectionHandbookPagesViewController(Connection connection, ConnectionHandbookPage[] handbookPages) 
			: base("ConnectionHandbookPagesViewController", NSBundle.MainBundle)
		{
			// Assigning through the property setter sorts the pages and fills items; the wrappers
			// built here are read only for their Page and then replaced.
			HandbookPages = handbookPages.Select(_ => new ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper(_)).ToArray();
			this.connection = connection;
		}

        private NSArrayController pages;
        [Outlet]
        NSArrayController acPages
        {
            get { return pages; }
            set { pages = value; }
        }

        private HeaderView header;
        [Outlet]
        HeaderView headerView
        {
            get { return header; }
            set { header = value; }
        }

		/// <summary>
		/// Returns the first selected wrapper, or null when the array controller has no selection;
		/// with several rows selected, the rest are ignored.
		/// </summary>
		public ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper SelectedItem
		{
			get
			{
				if (acPages.SelectedObjects == null) return null;
				if (acPages.SelectedObjects.Length == 0) return null;

				return acPages.SelectedObjects[0] as ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper;
			}
		}

        private readonly Connection connection;
        private bool enableRenameDelete;
		
		/// <summary>
		/// Each enable flag brackets its assignment with WillChangeValue and DidChangeValue so that
		/// observers of the exported key see the new value.
		/// </summary>
		[Export("enableRenameDelete")]
        public bool EnableRenameDelete
        {
            get { return enableRenameDelete; }
            set
            {
                WillChangeValue("enableRenameDelete");
                enableRenameDelete = value;
                DidChangeValue("enableRenameDelete");
            }
        }

        private bool enableSetAsDefault;
        [Export("enableSetAsDefault")]
        public bool EnableSetAsDefault
        {
            get { return enableSetAsDefault; }
            set
            {
                WillChangeValue("enableSetAsDefault");
                enableSetAsDefault = value;
                DidChangeValue("enableSetAsDefault");
            }
        }

        private bool enableSort;
        [Export("enableSort")]
        public bool EnableSort
        {
            get { return enableSort; }
            set
            {
                WillChangeValue("enableSort");
                enableSort = value;
                DidChangeValue("enableSort");
            }
        }

        /// <summary>
        /// Backing list for HandbookPages; the move handlers reorder it in place before
        /// RefreshPages reassigns it.
        /// </summary>
        private List<ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper> items;
        [Export("handbookPages")]
		public ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper[] HandbookPages
        {
            get { return items.ToArray(); }
            set
            {
                WillChangeValue("handbookPages");
                // Unwraps the pages, rebuilds their sort priority, sorts them and wraps each one
                // again, so wrapper references held before the assignment no longer appear in
                // items.
                List<ConnectionHandbookPage> pages = value.Select(_ => _.Page).ToList();
                HandbookManager.RebuildSortPriority(pages);
                pages = HandbookManager.SortPages(pages).ToList();
                items = pages.Select(_ => new ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper(_)).ToList();
                DidChangeValue("handbookPages");
            }
        }

        private NSIndexSet selectionIndexes;
        [Export ("selectionIndexes")]
        private NSIndexSet SelectionIndexes
        {
            get { return selectionIndexes; }
            set
            {
                // The enable flags are recomputed before observers are told the selection changed.
                WillChangeValue("selectionIndexes");
                selectionIndexes = value;
                TriggerSelectionChanged();
                DidChangeValue("selectionIndexes");
            }
        }
        
        public override void ViewDidLoad()
        {
            btnInsert.Title = UIResources.butInsert;
            btnInsert.BezelStyle = NSBezelStyle.Rounded;
            btnInsert.Bordered = true;
            btnInsert.Font = NSFont.SystemFontOfSize(13);
            btnInsert.SetButtonType(NSButtonType.MomentaryPushIn);
            btnInsert.Activated += (sender, e) => DialogHost.Close(System.Windows.Forms.DialogResult.Abort);

            headerView.Title = UIResources.FrmConnectionHandbookPages_WizardTitle;
            headerView.Image = ImageResources.RibbonDocumentLarge;
            
            // Sets the enable flags for the initial selection state once the view is loaded.
            TriggerSelectionChanged();
        }

        public override IEnumerable<NSControl> AdditionalDialogControls => new[] {btnInsert};

        private bool changed;

        [Action("butAddClick:")]
        void btnAdd_Clicked(NSObject sender)
        {
            ConnectionHandbookNewPageViewController viewController = new ConnectionHandbookNewPageViewController(RootConnectionManager.RootConnection);
            // Nothing is added if the sheet is not confirmed with OK or the name is empty.
            if (DialogHelper.RunSheetForController(viewController) != System.Windows.Forms.DialogResult.OK) return;
            if (string.IsNullOrEmpty(viewController.PageName)) return;

            // Names are compared case-insensitively against each page's DisplayName, while the new
            // name is stored in Name.
            if (HandbookPages.Any(_ => _.Page.DisplayName.ToUpper() == viewController.PageName.ToUpper()))
            {
                Kernel.UIService.ShowMessage(MsgResources.ThisNameAlreadyExists);
                return;
            }

            // Starts from the default page for the chosen template type; for Custom, the chosen
            // template's Data replaces the default data when a template was picked.
            ConnectionHandbookPage currentPage = Managers.HandbookManager.GetConnectionDefaultPage(connection, viewController.TemplateType, Engine);
            currentPage.Name = viewController.PageName;

            if (viewController.TemplateType == HandbookTemplateType.Custom)
            {
                if (viewController.Template != null)
                {
                    currentPage.Data = viewController.Template.Data;
                }
            }

            List<ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper> pageCollection = HandbookPages.ToList();
            ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper item = new ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper(currentPage);
            pageCollection.Add(item);
            changed = true;
            // The setter re-wraps every page, so the wrapper created above is not in items; the
            // new row is found by reference on its Page and then selected.
            HandbookPages = pageCollection.ToArray();
            acPages.SelectedObjects = new NSObject[] {items.First(_ => ReferenceEquals(_.Page, currentPage))};
        }

        [Action("butDeleteClick:")]
        void btnDelete_Clicked(NSObject sender)
        {
            ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper pageToRemove = SelectedItem;
            if (DialogHelper.ShowQuestion(string.Format(MsgResources.AreYouSureYouWantToDelete, pageToRemove.Page.DisplayName)))
            {
                // HandbookPages returns the current wrappers from items, so filtering by reference
                // removes exactly the selected one before the setter re-sorts the rest.
                HandbookPages = HandbookPages.Where(_ => !ReferenceEquals( _, pageToRemove )).ToArray();
                changed = true;
            }
        }

        [Action("butMoveDownClick:")]
        void btnMoveDown_Clicked(NSObject sender)
        {
            ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper pageMoved = SelectedItem;
            int pageIndex = items.IndexOf(pageMoved);
            if (pageIndex < items.Count - 1)
            {
                // Inserts before removing, so the index skips past the original copy. Example:
                // [A,B,C] with B at 1 becomes [A,B,C,B] after inserting at 3, then [A,C,B] after
                // removing index 1.
                items.Insert(pageIndex + 2, pageMoved);
                items.RemoveAt(pageIndex);
            }
            // The flag is set even when the last page could not move.
            changed = true;
            RefreshPages();
        }

        [Action("butMoveUpClick:")]
        void btnMoveUp_Clicked(NSObject sender)
        {
            ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper pageMoved = SelectedItem;
            int pageIndex = items.IndexOf(pageMoved);
            if (pageIndex > 0)
            {
                // Example: [A,B,C] with B at 1 becomes [B,A,B,C] after inserting at 0; the
                // original copy shifts to index 2, and removing it leaves [B,A,C].
                items.Insert(pageIndex - 1, pageMoved);
                items.RemoveAt(pageIndex + 1);
            }
            changed = true;
            RefreshPages();
        }

        [Action("butRenameClick:")]
        void btnRename_Clicked(NSObject sender)
        {
            if (SelectedItem == null) return;

            ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper item = SelectedItem;
            // The dialog starts with the page's current Name; the duplicate check that follows
            // also covers the selected page itself.
            string newName = Kernel.UIService.ShowTextFieldDialog(item.Page.Name, null, null);
            if (string.IsNullOrEmpty(newName)) return;

            if (HandbookPages.Any(_ => _.Page.DisplayName.ToUpper() == newName.ToUpper()))
            {
                Kernel.UIService.ShowMessage(MsgResources.ThisNameAlreadyExists);
                return;
            }

            item.Page.Name = newName;
            changed = true;
            RefreshPages();
        }

        [Action("butSetAsDefaultClick:")]
        void btnSetAsDefault_Clicked(NSObject sender)
        {
            // Clears the flag on every page first, so that only the selected page is left marked
            // as Default.
            foreach (ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper handbookPage in items)
            {
                if (handbookPage.Page.Default)
                {
                    handbookPage.Page.Default = false;
                }
            }

            SelectedItem.Page.Default = true;
            changed = true;

            // The refresh also disables the set-as-default action, because the selected page is
            // now the default.
            RefreshPages();
        }

        /// <summary>
        /// Every edit handler sets this flag; callers can read it after the dialog closes and reset
        /// it.
        /// </summary>
        public bool Changed
        {
            get { return changed; }
            set { changed = value; }
        }

        void RefreshPages()
        {
            // Captured before reassigning because the setter replaces every wrapper, which makes
            // the old reference useless for reselection.
            ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper selectedItem = SelectedItem;

            // Assigning the property to itself re-sorts the pages and raises the change
            // notifications.
            HandbookPages = HandbookPages;

            TriggerSelectionChanged();

            if (selectedItem != null)
            {
                // Reselects by Page.Name; if two pages share a name, the first one in sorted order
                // is chosen.
                ConnectionHandbookViewController.ConnectionHandbookPageMacWrapper newItem = HandbookPages.FirstOrDefault(_ => _.Page.Name == selectedItem.Page.Name);
                if (newItem != null)
                {
					acPages.SelectedObjects = new NSObject[] {newItem};
                }
            }
        }

        void TriggerSelectionChanged()
        {
            EnableRenameDelete = SelectedItem != null;
            // Setting a default is offered only when the selected page is not already the default.
            EnableSetAsDefault = SelectedItem != null && !SelectedItem.Page.Default;
            EnableSort = SelectedItem != null;
        }

        /// <summary>
        /// Disposes the native outlet objects and clears the references so that the controller
        /// stops using them.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                ((NSObject)headerView).Dispose();
                headerView = null;
            }

            if (acPages != null)
            {
                ((NSObject)acPages).Dispose();
                acPages = null;
            }
        }
    }

	/// <summary>
	/// Registered under this name for the Objective-C runtime; both constructors only pass the
	/// native handle or coder on to BaseView.
	/// </summary>
	[Register ("ConnectionHandbookNewPageView")]
	public class ConnectionHandbookNewPageView : BaseView
	{
		public ConnectionHandbookNewPageView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionHandbookNewPageView (NSCoder coder) : base (coder)
		{

		}
	}
}
