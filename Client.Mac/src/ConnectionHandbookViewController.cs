/*
 * Drives a macOS view for editing, previewing and versioning the Markdown handbook pages of one
 * connection. LoadConnectionInControls resets the controls and loads the pages, history and
 * private attachments from the data source, then fills the page popup and selects a page. Choosing
 * a page in that popup copies its Markdown into the editor, filters the history list to that page
 * and re-renders the previews. An edit sets Changed and restarts a 500 ms stopwatch, and a single
 * background task waits for that pause before copying the text into the selected page and
 * rendering HTML in the WebKit views on the main thread. Save stamps the pages with the current
 * user names and writes the whole list back under a lock. Nested classes handle the fullscreen
 * window, the split view, the page popup, the text view events and link clicks in the previews.
 */
using Daldevel.RemoteDesktopManager.Properties;
using AppKit;
using Foundation;
using RemoteDesktopManager;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this name so the Objective-C runtime can create the controller and connect
    /// its outlets and actions.
    /// </summary>
    [Register ("ConnectionHandbookViewController")]
	public class ConnectionHandbookViewController : Client.BaseViewController
    {
        #region IObserver
        /// <summary>
        /// Receives the key-value notices that ViewDidLoad registers on the history array
        /// controller. Only the "selectedObjects" key is acted on, so selecting history rows
        /// refreshes the compare, delete and edit flags.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if ((string)keyPath == "selectedObjects")
            {
                UpdateButtonStates();
            }
        }

        #endregion // IObserver

        #region Property

        /// <summary>
        /// Wraps a page in an NSObject so Cocoa bindings can read it through exported keys: "text"
        /// returns the page's ToString and "textWithDefault" its name with the default indicator.
        /// </summary>
        public class ConnectionHandbookPageMacWrapper : NSObject
        {
            public ConnectionHandbookPageMacWrapper(ConnectionHandbookPage page)
            {
                Page = page;
            }

	        public ConnectionHandbookPage Page { get; set; }

            [Export("text")]
            public string Text => Page.ToString();

            [Export("textWithDefault")]
            public string TextWithDefault => Page.DisplayNameWithDefaultIndicator;
        }

        /// <summary>
        /// Exposes a history record's fields as string keys for the history table. The array
        /// controller's selected objects are instances of this class, and the delete, compare and
        /// revert handlers cast them back to read History.
        /// </summary>
        class ConnectionHandbookPageHistoryWrapper : NSObject
        {
            private ConnectionHandbookPageHistory m_history;

            public ConnectionHandbookPageHistoryWrapper(ConnectionHandbookPageHistory history)
            {
                History = history;
            }

            public ConnectionHandbookPageHistory History
            {
                get { return m_history; }
                set { m_history = value; }
            }

            [Export ("historyType")]
            public string HistoryType => History.HistoryTypeDescription;

            [Export ("modifiedDate")]
            public string ModifiedDate => History.ModifiedDate.ToString();

            [Export ("modifiedLoggedUserName")]
            public string ModifiedLoggedUserName => History.ModifiedLoggedUsername;

            [Export ("modifiedUserName")]
            public string ModifiedUserName => History.ModifiedUsername;

            [Export ("name")]
            public string Name => History.DisplayName;
        }

        #endregion // Property

        #region Variables

        /// <summary>
        /// Array controller bound to HandbookPagesHistory. Its selection drives UpdateButtonStates
        /// and is read by delete, compare and revert.
        /// </summary>
        [Outlet]
        NSArrayController acHistory { get; set; }

        [Outlet]
        NSButton butMaximize { get; set; }

        /// <summary>
        /// Page selector filled from m_lstHandbookPages. Its selected page is the page that the
        /// editor, the history list and the previews refer to.
        /// </summary>
        [Outlet]
        CustomPopButton cbPreviewPages { get; set; }

        [Outlet]
        NSSplitView splitview { get; set; }

        [Outlet]
        NSTabView tabControl { get; set; }

        [Outlet]
        NSTabViewItem tpEditor { get; set; }

        [Outlet]
        NSTabViewItem tpHistory { get; set; }

        [Outlet]
        CustomTextView txtEditor { get; set; }

        [Outlet]
        WebView wbPreview { get; set; }

        [Outlet]
        WebView wbSideBySide { get; set; }

        private string m_txtButMaximizeToolTip;
        private bool m_blnChanged;
        private Connection m_connection;
        private bool m_blnEnableCompare;
        /// <summary>
        /// Set while the code itself loads a page's text into the editor, so OnTextDidChange does
        /// not treat the load as a user edit.
        /// </summary>
        private bool m_isApplicationChangingCurrentPage;
        private bool m_blnEnableDelete;
        private bool m_blnEnableEdit;
        /// <summary>
        /// Separate window that holds the view while maximized. A non-null value means maximized,
        /// and OKWindowDelegate sets it back to null when that window closes.
        /// </summary>
        private NSWindow m_okWindow;
        /// <summary>
        /// Stores the return of RunModalForWindow after the modal loop ends. OKWindowDelegate
        /// passes the value held at close time to StopModalWithCode.
        /// </summary>
        private nint m_intPreviousResult;
        /// <summary>
        /// Wrappers shown in the history table; after RefreshHistoryList it holds only the records
        /// of the selected page.
        /// </summary>
        private ConnectionHandbookPageHistoryWrapper[] m_lstHistory;
        /// <summary>
        /// Non-null while a wait for an edit pause is running, so further keystrokes only restart
        /// the stopwatch instead of starting another task.
        /// </summary>
        private Task m_previewTask;
        /// <summary>
        /// Whether the side-by-side preview pane is shown; toggled by SplitButtonAction and stored
        /// in the options.
        /// </summary>
        private bool m_blnIsViewSplit;
        /// <summary>
        /// Private Markdown attachments of the connection, passed to HandbookManager.ProcessImage
        /// when rendering.
        /// </summary>
        private readonly List<AttachmentItem> m_lstAttachments = new List<AttachmentItem>();
        /// <summary>
        /// Serializes Save calls so two saves cannot interleave their writes of the page list.
        /// </summary>
        private readonly object m_objLockSaving = new object();
        /// <summary>
        /// Measures the time since the last keystroke; WaitForEditPause polls it until 500 ms pass
        /// without a reset.
        /// </summary>
        private readonly Stopwatch m_previewDelay = new Stopwatch();
        /// <summary>
        /// Working copy of the connection's pages, including unsaved edits. Save writes this whole
        /// list, and RefreshHandbookPageList keeps it in sorted order.
        /// </summary>
        private List<ConnectionHandbookPage> m_lstHandbookPages = new List<ConnectionHandbookPage>();

        /// <summary>
        /// Recomputes the flags bound to the toolbar: compare needs at least one selected history
        /// row, delete needs an administrator, and edit needs the ManageDocument right on the
        /// current connection.
        /// </summary>
        private void UpdateButtonStates()
        {
            bool hasSecurityRights = SecurityRoleManager.HasAccess(m_connection, SecurityRoleRight.ManageDocument);
            EnableCompare = this.acHistory.SelectedObjects.Length >= 1;
            EnableDelete = SecurityManager.IsAdministrator;
            EnableEdit = hasSecurityRights;
            
        }

        #region Exported Bindings

        /// <summary>
        /// Each exported setter wraps the assignment in WillChangeValue/DidChangeValue so that
        /// bound controls are told of the new value.
        /// </summary>
        [Export("butMaximizeToolTip")]
        public string ButMaximizeToolTip
        {
            get { return m_txtButMaximizeToolTip; }
            set
            {
                WillChangeValue("butMaximizeToolTip");
                m_txtButMaximizeToolTip = value;
                DidChangeValue("butMaximizeToolTip");
            }
        }

        /// <summary>
        /// Bound dirty flag. It is set by edits, page-list changes and new pages, and cleared after
        /// a successful save or a fresh load.
        /// </summary>
        [Export ("changed")]
        public bool Changed
        {
            get { return m_blnChanged; }
            set
            {
                WillChangeValue("changed");
                m_blnChanged = value;
                DidChangeValue("changed");
            }
        }

        /// <summary>
        /// Typed access to the base controller's view; the cast throws if the view loaded from the
        /// interface file is of another class.
        /// </summary>
        public new ConnectionHandbookView View => (ConnectionHandbookView)base.View;

        [Export("enableCompare")]
        bool EnableCompare
        {
            get { return m_blnEnableCompare; }
            set
            {
                WillChangeValue("EnableCompare");
                m_blnEnableCompare = value;
                DidChangeValue("EnableCompare");
            }
        }

        [Export("enableDelete")]
        bool EnableDelete
        {
            get { return m_blnEnableDelete; }
            set
            {
                WillChangeValue("EnableDelete");
                m_blnEnableDelete = value;
                DidChangeValue("EnableDelete");
            }
        }

        [Export("enableEdit")]
        bool EnableEdit
        {
            get { return m_blnEnableEdit; }
            set
            {
                WillChangeValue("EnableEdit");
                m_blnEnableEdit = value;
                DidChangeValue("EnableEdit");
            }
        }
     
        /// <summary>
        /// History records bound to the table. The array is always replaced as a whole and never
        /// modified in place.
        /// </summary>
        [Export("handbookPagesHistory")]
        ConnectionHandbookPageHistoryWrapper[] HandbookPagesHistory
        {
            get { return m_lstHistory; }
            set
            {
                WillChangeValue("HandbookPagesHistory");
                m_lstHistory = value;
                DidChangeValue("HandbookPagesHistory");
            }
        }

        #endregion // Exported Bindings

        /// <summary>
        /// Of the three constructors, only this native-handle one subscribes to
        /// CurrentConnectionChanged, and Release unsubscribes it.
        /// </summary>
        public ConnectionHandbookViewController(IntPtr handle) : base(handle)
        {
			Daldevel.RemoteDesktopManager.Managers.ConnectionManager.CurrentConnectionChanged += OnCurrentConnectionChanged;
        }

        /// <summary>
        /// Loads the view from the "ConnectionHandbookView" interface file in the main bundle.
        /// </summary>
        public ConnectionHandbookViewController () : base("ConnectionHandbookView", NSBundle.MainBundle)
        {
        }

		[Export("initWithCoder:")]
		public ConnectionHandbookViewController(NSCoder coder) : base(coder)
        {}

        #endregion // Variables

        #region Action

        [Action("butBoldClick:")]
        private void OnBoldButtonClick(NSObject sender)
        {
            // Wraps the selected text in bold tags, e.g. selecting "key" yields "<b>key</b>"; with
            // an empty selection an empty tag pair is inserted at the cursor.
            OnFormatClick("<b>", "</b>");
        }

        [Action("butBulletedListClick:")]
        private void OnBulletedListButtonClick(NSObject sender)
        {
            // Prefixes the current lines with "*" through OnListButtonCLick; no space is added
            // after the marker.
            OnListButtonCLick("*");
        }

        [Action("butCodeClick:")]
        private void OnCodeButtonClick(NSObject sender)
        {
            MarkdownLanguageSelectionViewController dialog = new MarkdownLanguageSelectionViewController();

            // Cancelling the language sheet leaves the text unchanged. On OK the selection becomes
            // a fenced block whose opening fence carries the language, e.g. "```sql\n" + text +
            // "```".
            if (DialogHelper.RunSheetForController(dialog, View.Window) != DialogResult.OK)
                return;

            OnFormatClick("```" + dialog.SelectedLanguage + "\n", "```");
        }

        [Action("butCompareClick:")]
        private void OnCompareButtonClick(NSObject sender)
        {
            Compare();
        }

        [Action("butDeleteAllClick:")]
        private void OnDeleteAllClick(NSObject sender)
        {
            // Asks once, then deletes each record in HandbookPagesHistory. That array normally
            // holds only the selected page's records, so the current page's history is what gets
            // removed.
            if (!DialogHelper.ShowQuestion(string.Format(MsgResources.DoYouReallyWantToDeleteXY, UIResources.lblAll.ToLower(), string.Empty)))
                return;

            foreach (var item in HandbookPagesHistory)
            {
                Kernel.DataSourceService.DataSource.Handbook.DeleteHandbookPageHistory(item.History);
            }

            HandbookPagesHistory = new ConnectionHandbookPageHistoryWrapper[0];
            RefreshHistoryList();
        }

        [Action("butDeleteClick:")]
        private void OnDeleteHistoryClick(NSObject sender)
        {
            // Only the first selected row is deleted, even when several rows are selected.
            if (acHistory.SelectedObjects.Length == 0)
                return;

            var history = ((ConnectionHandbookPageHistoryWrapper)acHistory.SelectedObjects[0]).History;
            if (!DialogHelper.ShowQuestion(string.Format(MsgResources.DoYouReallyWantToDeleteX, history.DisplayName)))
                return;

            // Drops the record locally by reference, deletes it in the data source, and then
            // reloads the list from the data source.
            HandbookPagesHistory = HandbookPagesHistory.Where(item => item.History != history).ToArray();
            Kernel.DataSourceService.DataSource.Handbook.DeleteHandbookPageHistory(history);

            RefreshHistoryList();
        }

        [Action("butHeaderClick:")]
        private void OnHeaderButtonClick(NSObject sender)
        {
            OnListButtonCLick("#");
        }

        [Action("butHorizontalLineClick:")]
        private void OnHorizontalLineButtonClick(NSObject sender)
        {
            // AddText calls OnTextDidChange itself, so the insertion marks the page changed and
            // schedules a preview.
            AddText("---");
        }

        [Action("butItalicClick:")]
        private void OnItalicButtonClick(NSObject sender)
        {
            // Wraps the selection in underscores, which is Markdown emphasis.
            OnFormatClick("_", "_");
        }

        [Action("butLinkClick:")]
        private void OnLinkButtonClick(NSObject sender)
        {
            // Turns the selection into link text and leaves an empty target for the user to fill
            // in, e.g. "docs" becomes "[docs]()".
            OnFormatClick("[", "]()");
        }

        [Action("butManageImagesClick:")]
        private void butManageImagesClick(NSObject sender)
        {
            NSRange intialCursorPosition = txtEditor.SelectedRange; // Save it for later since it gets lost after executing sheet

            ConnectionHandbookImagesViewController dialog = new ConnectionHandbookImagesViewController(m_connection);
            DialogResult result = DialogHelper.RunSheetForController(dialog, View.Window);
            // OK means the images may have changed, so the attachments are reloaded. Yes also
            // inserts a link to the dialog's selected image at the cursor range saved before the
            // sheet ran.
            if (result == DialogResult.OK || result == DialogResult.Yes)
            {
                // Refresh the attachment
                LoadAttachments();

                if (result == DialogResult.Yes)
                {
                    // Restore cursor position
                    AddText(HandbookManager.GetHandbookImageLink(dialog.SelectedItem.Item), intialCursorPosition);
                }
            }
        }

        [Action("butManagePagesClick:")]
        private void OnManagePagesButtonClick(NSObject sender)
        {
            // When the list is empty, edited editor text first becomes a page so that the pages
            // dialog receives it in the array below.
            bool isSaveNeeded = SaveCurrentPage();

            NSRange intialCursorPosition = txtEditor.SelectedRange; // Save it for later since it gets lost after executing sheet

            // The dialog gets an array copy of the list. Changes come back only through
            // dialog.HandbookPages, which replace the working list when dialog.Changed is set.
            ConnectionHandbookPagesViewController dialog = new ConnectionHandbookPagesViewController(m_connection, m_lstHandbookPages.ToArray());
            DialogResult result = DialogHelper.RunSheetForController(dialog, View.Window);


            if (result == DialogResult.OK || result == DialogResult.Yes)
            {
                if (dialog.Changed)
                {
                    Changed = true;
                    m_lstHandbookPages.Clear();
                    m_lstHandbookPages.AddRange(dialog.HandbookPages.Select(wrapper => wrapper.Page));

                    RefreshHandbookPageList();
                    UpdateButtonStates();
                }

                // Yes inserts a link to the chosen page at the saved cursor range. Otherwise a
                // selected page becomes the current page in the popup, which reloads the editor
                // and previews.
                if (result == DialogResult.Yes)
                {
                    // Restore cursor position
                    AddText(HandbookManager.GetHandbookPageLink(dialog.SelectedItem.Page), intialCursorPosition);
                }
                else if(dialog.SelectedItem != null)
                {
                    cbPreviewPages.SelectedObject = dialog.SelectedItem.Page;
                }
            }
        }

        [Action("butMaximizeClick:")]
        void OnMaximizeButtonClick(NSObject sender)
        {
            // A click while maximized closes the fullscreen window; OKWindowDelegate.WillClose
            // then stops the modal loop and moves the view back.
            if (m_okWindow != null)
            {
                m_okWindow.Close();
                butMaximize.Image = Managers.ImageResources.RibbonFullscreenLarge;
                ButMaximizeToolTip = UIResources.mnuMaximize;
                return;
            }
            var parent = View.Superview;
            m_okWindow = new NSWindow();
            // The delegate captures the current superview in its constructor, so it must be
            // created before RemoveFromSuperview detaches the view.
            m_okWindow.Delegate = new OKWindowDelegate(this);
            View.RemoveFromSuperview();
            m_okWindow.ContentView = View;
            m_okWindow.StyleMask = NSWindowStyle.Closable | NSWindowStyle.Resizable | NSWindowStyle.Titled;
            // Sizes the new window to the main screen's visible frame, which excludes the menu bar
            // and Dock.
            m_okWindow.SetFrame(NSScreen.MainScreen.VisibleFrame, true, true);
            butMaximize.Image = Managers.ImageResources.RibbonExitFullscreenLarge;
            ButMaximizeToolTip = UIResources.mnuMinimize;
            // Blocks here until the fullscreen window closes, so the button image and tooltip are
            // reset only after returning from fullscreen.
            m_intPreviousResult = (nint)NSApplication.SharedApplication.RunModalForWindow(m_okWindow);
            butMaximize.Image = Managers.ImageResources.RibbonFullscreenLarge;
            ButMaximizeToolTip = UIResources.mnuMaximize;
        }

        [Action("butNewPageClick:")]
        private void OnNewPageButtonClick(NSObject sender)
        {
            // Stores unsaved editor text as a page before the list changes.
            SaveCurrentPage();

            ConnectionHandbookNewPageViewController dialog = new ConnectionHandbookNewPageViewController(RootConnectionManager.RootConnection);
            if (DialogHelper.RunSheetForController(dialog, View.Window) != DialogResult.OK)
                return;

            if (String.IsNullOrEmpty(dialog.PageName))
                return;

            // Names are compared in upper case, so "Setup" and "SETUP" count as duplicates and the
            // new page is rejected.
            if(m_lstHandbookPages.Any(page => page.DisplayName.ToUpper() == dialog.PageName.ToUpper()))
            {
                DialogHelper.ShowMessage(MsgResources.ThisNameAlreadyExists);
                return;
            }

            // The template type chooses the default content. For Custom, the picked template's
            // data replaces it, but only when a template was picked.
            ConnectionHandbookPage newPage = HandbookManager.GetConnectionDefaultPage(m_connection, dialog.TemplateType, Engine);
            newPage.Name = dialog.PageName;

            if (dialog.TemplateType == HandbookTemplateType.Custom)
            {
                if (dialog.Template != null)
                    newPage.Data = dialog.Template.Data;
            }

            m_lstHandbookPages.Add(newPage);
            // Set through the Changed property so a key-value change notice is sent for "changed".
            Changed = true;

            RefreshHandbookPageList();
            UpdateButtonStates();

            // Selecting the new page raises SelectedValueChanged, which loads its data into the
            // editor and previews; the editor tab is then shown.
            cbPreviewPages.SelectedObject = newPage;
            tabControl.Select(tpEditor);
        }

        [Action("butNumberedListClick:")]
        private void OnNumberedListButtonClick(NSObject sender)
        {
            OnListButtonCLick("1.");
        }

        [Action ("butPreviewAddPageClick:")]
        private void OnPreviewAddPageButtonClick (NSObject sender)
        {
            // Reuses the editor's handler so the preview toolbar behaves the same way.
            OnNewPageButtonClick(this);
        }

        [Action ("butPreviewManagePagesClick:")]
        private void OnPreviewManagePagesButtonClick (NSObject sender)
        {
            OnManagePagesButtonClick(this);
        }

        [Action ("butPrintClick:")]
        private void OnPrintButtonClick (NSObject sender)
        {
            // Prints the rendered preview, not the Markdown source.
            wbPreview.MainFrame.FrameView.DocumentView.Print(this);
        }

        [Action("butQuoteClick:")]
        private void OnQuoteButtonClick(NSObject sender)
        {
            OnListButtonCLick(@">");
        }

        [Action("butRefreshClick:")]
        private void OnRefreshButton(NSObject sender)
        {
            RefreshHistoryList();
        }

        [Action("butRevertClick:")]
        private void OnRevertButtonClick(NSObject sender)
        {
            RevertHistory();

        }

        [Action("butSaveClick:")]
        private void OnSaveClick(NSObject sender)
        {
            Save();
        }

        [Action("butSplitClick:")]
        private void OnSplitButtonClick(NSObject sender)
        {
            SplitButtonAction();
        }

        [Action("butUnderlineClick:")]
        private void OnUnderlineButtonClick(NSObject sender)
        {
            OnFormatClick("<u>", "</u>");
        }

        #endregion // Action

        #region Method

        /// <summary>
        /// Disposes each designer outlet and sets it to null; the null checks make repeated calls
        /// harmless.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acHistory != null)
            {
                acHistory.Dispose();
                acHistory = null;
            }
            if (butMaximize != null)
            {
                butMaximize.Dispose();
                butMaximize = null;
            }
            if (cbPreviewPages != null)
            {
                cbPreviewPages.Dispose();
                cbPreviewPages = null;
            }
            if (splitview != null)
            {
                splitview.Dispose();
                splitview = null;
            }
            if (tabControl != null)
            {
                tabControl.Dispose();
                tabControl = null;
            }
            if (tpEditor != null)
            {
                tpEditor.Dispose();
                tpEditor = null;
            }
            if (tpHistory != null)
            {
                tpHistory.Dispose();
                tpHistory = null;
            }
            if (txtEditor != null)
            {
                txtEditor.Dispose();
                txtEditor = null;
            }
            if (wbPreview != null)
            {
                wbPreview.Dispose();
                wbPreview = null;
            }
            if (wbSideBySide != null) {
                wbSideBySide.Dispose ();
                wbSideBySide = null;
            }
        }

        public void LoadConnectionInControls(Connection connection)
        {
            // A null connection, or the connection that is already loaded, is ignored, so
            // reselecting the same connection keeps its unsaved edits.
            if (connection == null)
                return;

            if (m_connection == connection)
                return;

            // Before switching, the user may save the previous connection's changes. Declining
            // drops them, because ResetControls clears the page list.
            if (m_connection != null)
                CheckUnsaved();

            m_connection = connection;
            ResetControls();

            // Users without ManageDocument lose the editor and history tabs. ResetControls re-adds
            // both tabs on each load, so the check starts fresh for every connection.
            if (!SecurityRoleManager.HasAccess(m_connection, SecurityRoleRight.ManageDocument))
            {
                tabControl.Remove(tpEditor);
                tabControl.Remove(tpHistory);
            }

            {
                ConnectionHandbookPage[] pages = new ConnectionHandbookPage[0];

                try
                {
                    // A failing read is logged and leaves an empty page list, and a null result is
                    // also treated as no pages.
                    pages = Kernel.DataSourceService.DataSource.Handbook.GetHandbookPages(m_connection);
                }
                catch (Exception e)
                {
                    LogHelper.LogException(e);
                }

                if (pages != null)
                    m_lstHandbookPages.AddRange(pages);
            }

            // With no pages, the editor shows default template text that is not yet a page.
            // SaveCurrentPage later turns it into one if the user edited it.
            if (m_lstHandbookPages.Count == 0)
            {
                txtEditor.Text = CreateDefaultPage().Data;

            }

            LoadAttachments();

            RefreshHandbookPageList();
            // Selects the page flagged Default, or else the first page, which loads that page into
            // the editor.
            UpdateCurrentPagePanel();

            // Assigning the default text above raises text-change handling, so Changed is cleared
            // afterwards to keep a fresh load from counting as an edit.
            Changed = false;

            UpdateButtonStates();

            // Restores the stored split option. The m_blnIsViewSplit check stops the toggle from
            // closing a split that is already open.
            if (OptionManager.OptionExtension.HandbookSplitView && !m_blnIsViewSplit)
            {
                SplitButtonAction();
            }
        }

        public void Save()
        {
            lock (m_objLockSaving)
            {
                // Does nothing without a connection or without pending changes.
                if (m_connection != null)
                {
                    if (m_blnChanged)
                    {

                        // Update current page in collection before save
                        if (!SaveCurrentPage())
                            return;
                        // Copies the editor text into the selected page, so the last keystrokes
                        // are saved even if the preview delay has not elapsed yet.
                        UpdateCurrentPageData();

                        foreach (var ManualUserConnectionPage in m_lstHandbookPages)
                        {
                            // Each page, edited or not, gets the application login in
                            // ModifiedUsername and the Windows user name in
                            // ModifiedLoggedUsername.
                            ManualUserConnectionPage.ModifiedUsername = SecurityManager.CurrentLoggedUserName;
                            ManualUserConnectionPage.ModifiedLoggedUsername = SecurityManager.CurrentWindowsUserName;
                        }
						try
						{
							// A save error is logged and the method returns, so Changed stays
							// set and the changes remain pending.
							HandbookManager.SaveHandbookPagesToConnection(m_lstHandbookPages.ToArray(), m_connection);
						}
						catch (Exception e)
						{
							LogHelper.LogException(e);
							return;
						}

                        // Reloads the history so the table matches the data source after the
                        // write.
                        RefreshHistoryList();
                        Changed = false;
                        UpdateButtonStates();
                    }
                }
            }
        }

        public override void ViewDidLoad()
        {
            // Paired with RemoveObserver in Release; without this registration, history selection
            // would not update the button flags.
            acHistory.AddObserver(this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);
            // The delegate hides the divider and its drag area while the second pane is hidden.
            splitview.Delegate = new mySplitViewDelegate();
            ButMaximizeToolTip = UIResources.mnuMaximize;
            UpdateSplitView();
            // Both web views route link clicks through HandbookWebPolicyDelegate, so page and
            // connection links are handled inside the application.
            wbSideBySide.PolicyDelegate = new HandbookWebPolicyDelegate(this);
            wbPreview.PolicyDelegate = new HandbookWebPolicyDelegate(this);
            cbPreviewPages.SelectedValueChanged += SelectHandbookPageInComboBox;
            // TextChanged fires both for typing and for programmatic assignments to Text.
            txtEditor.TextChanged += OnTextDidChange;
        }

        public override bool Release()
        {
            // Detaches only when the base release succeeds; if it returns false, the observer and
            // the event subscription stay in place.
            if (!base.Release())
                return false;

            acHistory.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
            Daldevel.RemoteDesktopManager.Managers.ConnectionManager.CurrentConnectionChanged -= OnCurrentConnectionChanged;
            return true;
        }

        private ConnectionHandbookPage CreateDefaultPage()
        {
            try
            {
                // The template type comes from the root connection. For Custom, the root template
                // whose ID equals HandbookDefaultCustomTemplateID supplies the data, and if none
                // matches the default content stays.
                HandbookTemplateType templateType = RootConnectionManager.RootConnection.Root.HandbookTemplateType;
                ConnectionHandbookPage defaultPage = HandbookManager.GetConnectionDefaultPage(m_connection, templateType, Engine);

                if (templateType == HandbookTemplateType.Custom)
                {
                    if (RootConnectionManager.RootConnection.Root.HandbookTemplates != null && RootConnectionManager.RootConnection.Root.HandbookTemplates.Length > 0)
                    {
                        HandbookTemplate template = RootConnectionManager.RootConnection.Root.HandbookTemplates.FirstOrDefault(item => item.ID == RootConnectionManager.RootConnection.Root.HandbookDefaultCustomTemplateID);

                        if (template != null)
                        {
                            defaultPage.Data = template.Data;
                        }
                    }
                }
                return defaultPage;
            }
            catch (Exception exception)
            {
                // Any failure is logged, and a blank new page is returned instead.
                LogHelper.LogException(exception);

            }

            return new ConnectionHandbookPage();
        }

        private void CheckUnsaved()
        {
            // Prompts only when Changed is set. A No answer leaves the flag set here.
            if (Changed)
            {
                if (DialogHelper.ShowQuestion(MsgResources.DoYouWantToSaveYourChanges))
                {
                    Save();
                }
            }
        }

        /// <returns>true si il n'y a pas de problème à la drapper - false en cas d'erreur</returns>
        private bool SaveCurrentPage()
        {
            // Matters only when no page exists: if the editor text differs from the default page's
            // data, the user names it in an input box and it is added as a new page. Otherwise the
            // method returns true at once.
            if (m_lstHandbookPages.Count == 0)
            {
                ConnectionHandbookPage def = CreateDefaultPage();

                if (txtEditor.Text != def.Data)
                {
                    string name = GlobalManager.InputBox(UIResources.lblName);
                    // An empty or cancelled name returns false, and Save then stops without
                    // writing.
                    if (string.IsNullOrEmpty(name))
                        return false;

                    def.Name = name;
                    def.Data = txtEditor.Text;
                    m_lstHandbookPages.Add(def);
                    RefreshHandbookPageList();
                }

            }

            return true;
        }

        private void SelectHandbookPageInComboBox(object sender, EventArgs eventArgs)
        {
            // The history is filtered to the newly selected page before the editor changes.
            RefreshHistoryList();

            // With no selected page, the editor keeps its current text.
            if (cbPreviewPages.SelectedObject != null)
            {
                // The guard flag stops the page's own data from marking it changed or starting a
                // preview task; UpdatePreviews below renders it directly.
                m_isApplicationChangingCurrentPage = true;
                txtEditor.Text = ((ConnectionHandbookPage)cbPreviewPages.SelectedObject).Data;
                m_isApplicationChangingCurrentPage = false;
            }

            UpdatePreviews();
        }

        private void Compare()
        {
            if (acHistory.SelectedObjects.Length < 1)
                return;

            ConnectionHandbookPageHistory oldValue = null;
            ConnectionHandbookPageHistory newValue = null;

            // With one row selected, the live editor text, stamped with the current time, is the
            // old side and that history record the new side. With two or more rows, the first is
            // new, the second old, and further rows are ignored.
            if (acHistory.SelectedObjects.Length == 1)
            {
                // Builds an unsaved history record so the diff treats the editor text like any
                // stored version; this requires a selected page.
                ConnectionHandbookPageHistory currentData = new ConnectionHandbookPageHistory
                {
                    ConnectionID = m_connection.ID.ToString(),
                    ConnectionHandbookPageID = ((ConnectionHandbookPage)cbPreviewPages.SelectedObject).ID,
                    Data = txtEditor.String,
                    ModifiedDate = DateTime.Now,
                    Name = ((ConnectionHandbookPage)cbPreviewPages.SelectedObject).Name
                };

                oldValue = currentData;
                newValue = ((ConnectionHandbookPageHistoryWrapper)acHistory.SelectedObjects[0]).History;
            }
            else
            {
                newValue = ((ConnectionHandbookPageHistoryWrapper)acHistory.SelectedObjects[0]).History;
                oldValue = ((ConnectionHandbookPageHistoryWrapper)acHistory.SelectedObjects[1]).History;
            }

            string oldHtml = oldValue.Data;
            string newHtml = newValue.Data;

            // Both captions are HistoryDifference filled with the record's display name and its
            // date in the application's date-time format; the diff HTML uses an embedded
            // stylesheet.
            CompareViewController dialog = new CompareViewController(DiffPlexHelper.GenerateDiffHtml(String.Format(UIResources.HistoryDifference, (oldValue.DisplayName), oldValue.ModifiedDate.ToString(FormatManager.GetDateTimeFormat(false))), oldHtml, String.Format(UIResources.HistoryDifference, (newValue.DisplayName), newValue.ModifiedDate.ToString(FormatManager.GetDateTimeFormat(false))), newHtml, ManifestManager.GetText("Html.DifferenceStyle.css")), null);
            DialogHelper.RunSheetForController(dialog, View.Window);
        }

        private void CreateTempDirectory()
        {
            // Attachments are unpacked under TempDirectory/MarkdownTempDir/<connection ID>, one
            // folder per connection.
            string root = Path.Combine(FileManager.TempDirectory, "MarkdownTempDir", m_connection.ID.ToString());

            if (!Directory.Exists(root))
            {
                Directory.CreateDirectory(root);
            }
        }

        private string GetCssStyle()
        {
            string style = string.Empty;

            // With no custom stylesheets on the root connection, the two embedded stylesheets are
            // joined, Markdown layout first, then code colouring. Otherwise only the first custom
            // stylesheet is used.
            if (RootConnectionManager.RootConnection.Root.HandbookStyleSheets == null || RootConnectionManager.RootConnection.Root.HandbookStyleSheets.Length == 0)
            {
                style = MarkdownHelper.GetResourceContent("Handbook.Markdown.css");
                style += MarkdownHelper.GetResourceContent("Markdown.ColorCode.css");

            }
            else
            {
                style = RootConnectionManager.RootConnection.Root.HandbookStyleSheets[0].Data;
            }

            return style;
        }

        private bool HandleSpecialUrlClick(string url)
        {
            // Returns true only when the click was handled inside the application, which tells the
            // policy delegate to cancel the navigation.
            if (url.Contains("Pages://page?id="))
            {
                var selectedPageId = Guid.Empty;
                ConnectionHandbookPage page = null;
                int index = url.IndexOf("Pages://page?id=");

                if (index == -1)
                    return false;

                //Try to find by id
                bool isIdParsed = false;
                // A GUID in its 36-character form must follow the 16-character prefix; e.g. a
                // 52-character URL with the prefix at 0 fits exactly, since 0 + 16 + 36 = 52.
                if (index + "Pages://page?id=".Length + 36 <= url.Length)
                {
                    if (Guid.TryParse(url.Substring(index + "Pages://page?id=".Length, 36), out selectedPageId))
                    {
                        page = m_lstHandbookPages.FirstOrDefault(item => item.ID == selectedPageId.ToString());
                        isIdParsed = true;
                    }
                }

                //Try to find by name if id was wrong
                if (!isIdParsed)
                {
                    var selectedPageName = url.Substring(index + "Pages://page?id=".Length, url.Length - (index + "Pages://page?id=".Length));
                    page = m_lstHandbookPages.FirstOrDefault(item => item.Name == selectedPageName);
                }

                if (page == null)
                    return false;

                // A link to the page already shown returns false, so the web view performs that
                // navigation itself.
                if ((ConnectionHandbookPage)cbPreviewPages.SelectedObject != page)
                {
                    cbPreviewPages.SelectedObject = page;
                    return true;
                }

                return false;
            }
            if (url.Contains("Pages://connection?"))
            {
                var navigationString = "Pages://connection?";
                // Expects one character after the 19-character prefix and then the GUID, so 19 + 1
                // + 36 = 56 characters must be present from the match.
                var length = navigationString.Length + 1 + 36;

                int index = url.IndexOf(navigationString);
                if (index + length > url.Length)
                    return false;
                if (Guid.TryParse(url.Substring(index + navigationString.Length + 1, 36), out Guid connectionID))
                {
                    var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID);
                    if (connection != null)
                    {
                        // Opens the target connection with default parameters and cancels the web
                        // navigation. An unparsable or unknown ID falls through to false.
                        ConnectionManager.OpenConnection(connection, new OpenConnectionParameter());
                        return true;
                    }
                }
            }

            return false;
        }

        private void ResetControls()
        {
            // Empties all per-connection state and restores both tabs, which
            // LoadConnectionInControls may then remove again.
            m_lstHandbookPages.Clear();
            HandbookPagesHistory = new ConnectionHandbookPageHistoryWrapper[0];
            wbPreview.MainFrame.LoadHtmlString(string.Empty, null);
            wbSideBySide.MainFrame.LoadHtmlString(string.Empty, null);
            cbPreviewPages.RemoveAllItems();
            tabControl.SelectAt(0);

            if (!tabControl.Items.Contains(tpEditor))
                tabControl.Add(tpEditor);

            if (!tabControl.Items.Contains(tpHistory))
                tabControl.Add(tpHistory);
        }

		void LoadAttachments()
		{
			try
			{
				CreateTempDirectory();

				SortableBindingList<AttachmentItem> items = Kernel.DataSourceService.DataSource.Attachment.GetPrivateAttachments(m_connection, PrivateAttachmentType.Markdown);

				m_lstAttachments.Clear();
				m_lstAttachments.AddRange(items);

				// Paths are resolved to full form, so entries whose resolved path leaves the
				// connection folder, e.g. names containing "..", are skipped.
				string root = Path.GetFullPath(Path.Combine(FileManager.TempDirectory, "MarkdownTempDir", m_connection.ID.ToString()));

				foreach (var attachment in items)
				{
					string fileName = Path.GetFullPath(Path.Combine(root, attachment.Filename));

					if (!fileName.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
						continue;

					// Downloads the document and writes it into the connection folder when
					// File.Exists finds no file at FileUtils.Combine(TempDirectory, Filename).
					if (!File.Exists(Daldevel.Hub.Interoperability.Common.FileUtils.Combine(FileManager.TempDirectory, attachment.Filename)))
					{
						byte[] bytes = Kernel.DataSourceService.DataSource.Attachment.GetDocument(attachment);

                        File.WriteAllBytes(fileName, bytes);
					}
				}
			}
			catch (Exception exception)
			{
				// Failures are logged silently, and the attachment list keeps whatever it held
				// when the error occurred.
				LogManager.LogSilentError(exception);
			}
		}

		private void OnCurrentConnectionChanged()
        {
            // Only offers to save pending edits when another connection becomes current.
            CheckUnsaved();
        }

        void RefreshHandbookPageList()
        {
            var previousPage = cbPreviewPages.SelectedObject as ConnectionHandbookPage;

            // Sorts through HandbookManager and rebuilds the working list in that order. Refilling
            // ItemsSource then repopulates the popup menu through its list-changed event.
            ConnectionHandbookPage[] handbookPages = HandbookManager.SortPages(m_lstHandbookPages).ToArray();

            m_lstHandbookPages.Clear();
            m_lstHandbookPages.AddRange(handbookPages);

            cbPreviewPages.ItemsSource.Clear();
            cbPreviewPages.ItemsSource.AddRange(m_lstHandbookPages.ToArray());
            // Update current page
            if (previousPage != null)
            {
                // The previous page is found again by ID, so a page replaced by a new object with
                // the same ID stays selected. If that page is gone, the default or first page is
                // chosen.
                var matchingPage = cbPreviewPages.ItemsSource.Cast<ConnectionHandbookPage>().FirstOrDefault(m => m.ID == previousPage.ID);

                if (matchingPage != null)
                {
                    cbPreviewPages.SelectedObject = matchingPage;
                }
                else
                {
                    UpdateCurrentPagePanel();
                }
            }
            else
            {
                UpdateCurrentPagePanel();
            }
           
            // Create a page
            if (m_lstHandbookPages.Count == 0)
            {
                var def = CreateDefaultPage();

                txtEditor.Text = def.Data;
            }

        }

        void RefreshHistoryList()
        {
            ConnectionHandbookPageHistory[] items = new ConnectionHandbookPageHistory[0];
            try
            {
                // Loads history for all pages of the connection, then keeps only records whose
                // ConnectionHandbookPageID equals the selected page's ID. With no selection the ID
                // is empty.
                items = Kernel.DataSourceService.DataSource.Handbook.GetHandbookPagesHistory(m_connection);
            }
            catch (Exception exception)
            {
                LogHelper.LogException(exception);
            }

            // A failed read leaves the empty array, so the table is cleared. A null result keeps
            // the previous array, which is then filtered again.
            if (items != null)
            {
                HandbookPagesHistory = items.Select(item => new ConnectionHandbookPageHistoryWrapper(item)).ToArray();
            }

            ConnectionHandbookPage currentPage = (ConnectionHandbookPage)cbPreviewPages.SelectedObject;
            string id = string.Empty;
            if (currentPage != null)
                id = currentPage.ID;

            SortableBindingList<ConnectionHandbookPageHistoryWrapper> currentList = new SortableBindingList<ConnectionHandbookPageHistoryWrapper>();

			foreach (var handbookPage in HandbookPagesHistory)
            {
                if (handbookPage.History.ConnectionHandbookPageID == id)
                    currentList.Add(handbookPage);
            }

            HandbookPagesHistory = currentList.ToArray();
        }

        private void RevertHistory()
        {
            if (acHistory.SelectedObjects.Length == 0)
                return;

            // Copies the first selected record's name and data into the current page object in
            // memory; nothing is stored until Save.
            var history = ((ConnectionHandbookPageHistoryWrapper)acHistory.SelectedObjects[0]).History;

            var page = (ConnectionHandbookPage)cbPreviewPages.SelectedObject;
            page.Name = history.Name;
            page.Data = history.Data;

            // The refresh reselects the same page by ID, which loads its reverted data into the
            // editor, and the previews are then rendered.
            RefreshHandbookPageList();
            UpdatePreviews();
        }

        private void OnFormatClick(string startCharacterSequence, string endCharacterSequence)
        {
            NSRange range = this.txtEditor.SelectedRange;
            // NSRange counts UTF-16 units, as .NET string indexes do, so Substring can use the
            // range directly.
            String selectedText = txtEditor.String.Substring((int)range.Location, (int)range.Length);

            var result = selectedText;

            this.txtEditor.Replace(range, startCharacterSequence + result + endCharacterSequence);
        }

        private void OnListButtonCLick(string listCharacterSequence)
        {
            NSRange range = txtEditor.SelectedRange;
            // Works on whole lines: the selection widens to its lines, the marker follows each
            // newline inside and is put in front. With "\n" as Environment.NewLine on macOS,
            // "a\nb\n" with "*" becomes "*a\nb*" first, then trailing marker characters are
            // trimmed, giving "*a\n*b\n".
            NSString nsString = new NSString(txtEditor.String);

            // Find line range
            NSRange lineRange = nsString.LineRangeForRange(range);

            // Get line text
            var selectedLineText = nsString.ToString().Substring((int)lineRange.Location, (int)lineRange.Length).Replace(Environment.NewLine, Environment.NewLine + listCharacterSequence);

            // Weird bug adding 2 * 
            if (selectedLineText.EndsWith(Environment.NewLine + listCharacterSequence))
                selectedLineText = selectedLineText.TrimEnd(listCharacterSequence.ToCharArray());

            // Add item
            selectedLineText = listCharacterSequence + selectedLineText;

            // Replace line text
            txtEditor.Text = (string)nsString.Replace(lineRange, new NSString(selectedLineText));
        }

        private void AddText(String text, NSRange? range = null)
        {
            // Uses a saved range when one is given, since a sheet can lose the selection;
            // otherwise the current selection is replaced.
            if (range != null)
                txtEditor.Replace(range.GetValueOrDefault(), text);
            else
                txtEditor.Replace(txtEditor.SelectedRange, text);

            OnTextDidChange(this, EventArgs.Empty);
        }

        private void OnTextDidChange(object sender, EventArgs eventArgs)
        {
            if (m_isApplicationChangingCurrentPage)
                return;

            Changed = true;
            // Each edit restarts the stopwatch, so the preview waits until typing pauses for 500
            // ms; e.g. keys at 0, 300 and 600 ms render once, at about 1100 ms.
            m_previewDelay.Reset();
            m_previewDelay.Start();

            if (m_previewTask != null)
                return;

            // Only one task runs at a time. OnPreviewDelayElapsed clears it on the main thread,
            // and the next edit after that starts a new one.
            m_previewTask = Task.Run(() => WaitForEditPause()).ContinueWith(OnPreviewDelayElapsed);
        }

        private void WaitForEditPause()
        {
            // Runs on a thread-pool thread and polls every 10 ms. The page update is marshalled to
            // the main thread because AppKit views must be accessed there.
            while (m_previewDelay.ElapsedMilliseconds < 500)
            {
                Task.Delay(10).Wait();
            }

            NSApplication.SharedApplication.InvokeOnMainThread(UpdateCurrentPageData);
        }

        private void UpdateCurrentPageData()
        {
            // Matches the selected popup object by reference in the working list. If it is not
            // there, e.g. when no page exists yet, the editor text is stored nowhere.
            ConnectionHandbookPage page = m_lstHandbookPages.FirstOrDefault(item => (object)item == cbPreviewPages.SelectedObject);

            if (page == null)
                return;

            page.Data = txtEditor.Text;
        }

        private void OnPreviewDelayElapsed(Task task)
        {
            // The stopwatch stop, the clearing of m_previewTask, the page data update and the
            // preview reload all run together on the main thread, in order with edits.
            NSApplication.SharedApplication.InvokeOnMainThread(() =>
            {
                m_previewDelay.Stop();
                m_previewTask = null;
                UpdateCurrentPageData();
                UpdatePreviews();
                UpdateButtonStates();
            });
        }

        private void SplitButtonAction()
        {
            // The stored option is read by LoadConnectionInControls on the next load.
            m_blnIsViewSplit = !m_blnIsViewSplit;
            UpdateSplitView();
            OptionManager.OptionExtension.HandbookSplitView = m_blnIsViewSplit;
        }

        private void UpdateSplitView()
        {
            if (m_blnIsViewSplit)
            {
                // Shows the second pane and puts the divider at 200 points. Hiding the pane lets
                // the delegate hide the divider as well.
                splitview.Subviews[1].Hidden = false;
                splitview.SetPositionOfDivider(200, 0);
            }
            else
            {
                splitview.Subviews[1].Hidden = true;
            }

            // Re-renders so the side-by-side pane, which UpdatePreviews fills only while split,
            // shows the current text.
            UpdatePreviews();
            splitview.AdjustSubviews();
        }

        private void UpdateCurrentPagePanel()
        {
            ConnectionHandbookPage page = null;

            // Search default page
            if (m_lstHandbookPages.Count == 0)
            {
                // Clearing the selection still raises SelectedValueChanged, which reloads history
                // and previews.
                cbPreviewPages.SelectedObject = null;

                return;
            }

            foreach (ConnectionHandbookPage handbookPage in m_lstHandbookPages)
            {
                if (handbookPage.Default)
                {
                    page = handbookPage;
                    break;
                }
            }

            // Default page not found. Take the first one.
            if (page == null)
            {
                page = m_lstHandbookPages[0];
            }

            cbPreviewPages.SelectedObject = page;
        }

        private void UpdatePreview(string markdown)
        {
            // Receives the finished HTML from UpdatePreviews, not Markdown.
            wbSideBySide.MainFrame.LoadHtmlString(markdown, null);
        }

        private void UpdatePreviews()
        {
            if (m_connection == null)
                return;

            string html = txtEditor.Text;

            // Image references are rewritten against the attachment list first; the Markdown is
            // then converted to HTML with the stylesheet from GetCssStyle.
            html = HandbookManager.ProcessImage(html, m_lstAttachments.ToArray(), m_connection);
            html = MarkdownHelper.GenerateMarkdown(html, GetCssStyle());

            wbPreview.MainFrame.LoadHtmlString(html, null);

            // The side-by-side view is refreshed only while it is visible; UpdateSplitView
            // re-renders when the pane is shown.
            if (m_blnIsViewSplit)
            {
                UpdatePreview(html);
            }
        }

        private class OKWindowDelegate : NSWindowDelegate
        {
            private readonly ConnectionHandbookViewController _dialog;
            private readonly NSView m_okSuperview;

            public OKWindowDelegate(ConnectionHandbookViewController dialog)
            {
                this._dialog = dialog;
                // The host view is remembered at construction, while the view is still inside it,
                // so the view can be returned there on close.
                m_okSuperview = dialog.View.Superview;
            }

            public override void WillClose(NSNotification notification)
            {
                var view = _dialog.m_okWindow.ContentView;
                // Ends the modal loop started in OnMaximizeButtonClick, which then resumes and
                // resets the button.
                NSApplication.SharedApplication.StopModalWithCode(_dialog.m_intPreviousResult);
                _dialog.m_okWindow = null;
                // The view is re-added with four constraints pinning its edges to the host, so
                // Auto Layout must not also derive constraints from its autoresizing mask.
                view.TranslatesAutoresizingMaskIntoConstraints = false;
                view.RemoveFromSuperview();

                m_okSuperview.AddSubview(view);

                m_okSuperview.AddConstraint(
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, m_okSuperview, NSLayoutAttribute.Leading, 1, 0));
                m_okSuperview.AddConstraint(
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, m_okSuperview, NSLayoutAttribute.Trailing, 1, 0));
                m_okSuperview.AddConstraint(
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, m_okSuperview, NSLayoutAttribute.Top, 1, 0));
                m_okSuperview.AddConstraint(
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, m_okSuperview, NSLayoutAttribute.Bottom, 1, 0));
            }
        }

        private class mySplitViewDelegate : NSSplitViewDelegate
        {
            public mySplitViewDelegate()
            {

            }

            public override CoreGraphics.CGRect GetEffectiveRect(NSSplitView splitView, CoreGraphics.CGRect proposedEffectiveRect, CoreGraphics.CGRect drawnRect, nint dividerIndex)
            {
                // While the second pane is hidden, an empty effective rectangle removes the
                // divider's drag area so the pane cannot be dragged open.
                if (splitView.Subviews[1].Hidden)
                {
                    return CoreGraphics.CGRect.Empty;
                }
                else
                {
                    return proposedEffectiveRect;
                }
            }

            public override bool ShouldHideDivider(NSSplitView splitView, nint dividerIndex)
            {
                // Hides the divider whenever the second pane is hidden, matching GetEffectiveRect.
                if (splitView.Subviews[1].Hidden)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        [Register("customTextView")]
        class CustomTextView : NSTextView
        {
            public CustomTextView(IntPtr handle) : base(handle)
            {
                // Forwards the delegate's TextDidChange to TextChanged, so typing and assignments
                // to Text raise the same event.
                this.Delegate = new CustomTextViewDelegate() { TextChangedDelegate = OnTextChange };
            }

            public event EventHandler TextChanged;

            public string Text
            {
                get { return Value; }
                set
                {
                    // Assigning identical text raises nothing, so reloading a page whose data
                    // equals the editor text does not fire TextChanged.
                    if (value != Value)
                    {
                        Value = value;
                        OnTextDidChange();
                    }
                }
            }

            private void OnTextDidChange()
            {
                if (TextChanged != null)
                    TextChanged(this, EventArgs.Empty);
            }

            private void OnTextChange()
            {
                OnTextDidChange();
            }

            private class CustomTextViewDelegate : NSTextViewDelegate
            {
                private Action m_textChangedDelegate;
                public CustomTextViewDelegate()
                {
                }

                public Action TextChangedDelegate
                {
                    get { return m_textChangedDelegate; }
                    set { m_textChangedDelegate = value; }
                }

                public override void TextDidChange(NSNotification notification)
                {
                    if (TextChangedDelegate != null)
                        TextChangedDelegate();
                }
            }
        }

        /// <summary>
        /// Generic popup button class that manages automatic updates of the main items
        /// </summary>
        [Register("customPopButton")]
        class CustomPopButton : NSPopUpButton
        {
            #region Variables

            /// <summary>
            /// Holds any .NET object as an NSObject so it can be stored in a menu item's
            /// RepresentedObject.
            /// </summary>
            private class ItemWrapper : NSObject
            {
                private object m_value;

                public ItemWrapper()
                {}

                public object Value
                {
                    get { return m_value; }
                    set { m_value = value; }
                }
            }

            /// <summary>
            /// Any change to this list rebuilds the whole menu through OnItemChanged.
            /// </summary>
            private ObservableList<object> m_items = new ObservableList<object>();

            #endregion // Variables

            #region Event

            public event EventHandler SelectedValueChanged;

            #endregion // Event

            #region Constructor

            // Called when created from unmanaged code
            public CustomPopButton(IntPtr handle) : base(handle)
            {
                m_items.OnListChanged += OnItemChanged;
                // The button targets itself, so user choices call valueChanged and raise
                // SelectedValueChanged.
                Action = new ObjCRuntime.Selector("valueChanged:");
                Target = this;
            }

            #endregion // Constructor

            #region Property

            public ObservableList<object> ItemsSource
            {
                get { return m_items; }
            }

            public object SelectedObject
            {
                get
                {
                    // Returns null when the list is empty, nothing is selected, or the selected
                    // item carries no wrapper.
                    if (m_items.Count == 0)
                        return null;
                    NSMenuItem item = SelectedItem;
                    if (item == null)
                        return null;
                    if (item.RepresentedObject == null)
                        return null;
                    ItemWrapper wrapper = item.RepresentedObject as ItemWrapper;
                    if (wrapper == null)
                        return null;
                    return wrapper.Value;
                }
                set
                {
                    // Pages are matched by reference against the wrapped values. A page not in the
                    // menu leaves the selection as it is, and a non-page value clears it.
                    ConnectionHandbookPage itemValue = value as ConnectionHandbookPage;
                    if (itemValue != null)
                    {
                        foreach (NSMenuItem item in Items())
                        {
                            if (item.RepresentedObject != null)
                            {
                                ItemWrapper wrapper = item.RepresentedObject as ItemWrapper;
                                if (wrapper != null)
                                {
                                    if (wrapper.Value == itemValue)
                                        SelectItem(item);
                                }
                            }
                        }
                    }
                    else
                        SelectItem((NSMenuItem)null);

                    // Raised on every assignment, even when the selection did not change.
                    valueChanged(this);
                }
            }

            #endregion // Property

            #region Action

            [Action("valueChanged:")]
            private void valueChanged(NSObject sender)
            {
                if (SelectedValueChanged != null)
                    SelectedValueChanged(this, EventArgs.Empty);
            }

            #endregion // Action

            #region Method

            void PopulateItemFromItemSource()
            {
                RemoveAllItems();
                foreach (object item in m_items)
                {
                    // Only ConnectionHandbookPage items get menu entries, titled with DisplayName;
                    // other objects in the list are skipped.
                    ConnectionHandbookPage itemValue = item as ConnectionHandbookPage;
                    if (itemValue != null)
                    {
                        AddItem(itemValue.DisplayName);
                        LastItem.RepresentedObject = new ItemWrapper() {Value = itemValue};
                    }
                }
            }

            private void OnItemChanged(ObservableList<object> sender)
            {
                PopulateItemFromItemSource();
            }

            #endregion // Method
        }

        private class HandbookWebPolicyDelegate : WebPolicyDelegate
        {
            private readonly ConnectionHandbookViewController m_controller;

            public HandbookWebPolicyDelegate(ConnectionHandbookViewController controller)
            {
                m_controller = controller;
            }

            public override void DecidePolicyForNavigation(WebView webView, NSDictionary actionInformation, NSUrlRequest request, WebFrame frame, NSObject decisionToken)
            {
                // Form submissions and back/forward are ignored, and link clicks are first offered
                // to HandbookWebPolicyDelegate's controller. Reloads and Other-type loads proceed,
                // and any remaining type gets no decision here.
                switch ((WebNavigationType)((NSNumber)actionInformation[WebPolicyDelegate.WebActionNavigationTypeKey]).Int32Value)
                {
                    case WebNavigationType.FormSubmitted:
                    case WebNavigationType.BackForward:
                    case WebNavigationType.FormResubmitted:
                        WebPolicyDelegate.DecideIgnore(decisionToken);
                        return;
                    case WebNavigationType.LinkClicked:
                        // A link handled inside the application is ignored by the web view. An
                        // unhandled one, e.g. an ordinary web address, loads in the preview.
                        if (m_controller.HandleSpecialUrlClick((actionInformation[WebPolicyDelegate.WebActionOriginalUrlKey] as NSUrl).ToString()))
                        {
                            WebPolicyDelegate.DecideIgnore(decisionToken);
                            return;
                        }
                        WebPolicyDelegate.DecideUse(decisionToken);
                        return;
                    case WebNavigationType.Reload:
                    case WebNavigationType.Other:
                        WebPolicyDelegate.DecideUse(decisionToken);
                        return;
                    default:
                        return;
                }
            }
        }

        #endregion // Method
    }
}
