using Client.Controls;
using Daldevel.Compression;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;

namespace Client.Views.DetailViews
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.IO;
    using System.Web;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.Utils;
    using Gdk;
    using Gtk;
    using Client.Helpers;
    using Client.Windows.Handbook;
    using Daldevel.RemoteDesktopManager;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Properties;
    using Key = Gdk.Key;
    using Process = System.Diagnostics.Process;
    using WebView = Client.Controls.WebView;
    using Window = Gtk.Window;
    using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
    using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
    using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

    public partial class ConnectionHandbookView : Container
    {
        public ConnectionHandbookView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
            isLoading = false;
        }

        /// <summary>
        /// The dashboard's form: the handbook of the entry as the given engine holds it.
        /// </summary>
        public ConnectionHandbookView(ConnectionEngine engine, Connection connection) : this(connection, BuilderHelper.CreateBuilder(), engine)
        {
            isLoading = false;
        }

        /// <summary>
        /// Points the view at another engine; the next LoadConnectionInControls reads from it.
        /// </summary>
        public void LoadEngine(ConnectionEngine engine)
        {
            this.engine = engine;
        }

        private const int STORE_PAGE_VALUE = 1;
        private const int STORE_HISTORY_VALUE = 5;
        private const int STORE_HISTORY_DATE = 1;

        private const int NOTEBOOK_PAGE_PREVIEW = 0;
        private const int NOTEBOOK_PAGE_EDITOR = 1;
        private const int NOTEBOOK_PAGE_HISTORY = 2;

        [Builder.Object] private readonly Box boxHistory;
        [Builder.Object] private readonly Stack stkView;
        [Builder.Object] private readonly Stack stkEditor;
        [Builder.Object] private readonly Grid gridViewMarkdown;
        [Builder.Object] private readonly Grid gridViewPlainText;
        [Builder.Object] private readonly Grid gridViewHtml;
        [Builder.Object] private readonly Grid gridViewForm;
        [Builder.Object] private readonly Grid gridEditorMarkdown;
        [Builder.Object] private readonly Grid gridEditorPlainText;
        [Builder.Object] private readonly Grid gridEditorHtml;
        [Builder.Object] private readonly Grid gridEditorForm;
        [Builder.Object] private readonly Button butCompare;
        [Builder.Object] private readonly Button butDeleteHistory;
        [Builder.Object] private readonly Button butDeleteAllHistory;
        [Builder.Object] private readonly Button butMoveDown;
        [Builder.Object] private readonly Button butMoveUp;
        [Builder.Object] private readonly Button butNewPage;
        [Builder.Object] private readonly Button butOpenInNewTab;
        [Builder.Object] private readonly Button butReturnToPreview;
        [Builder.Object] private readonly MenuButton butPageActions;
        [Builder.Object] private readonly Button butPrint;
        [Builder.Object] private readonly Button butRevert;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly Button butSearch;
        [Builder.Object] private readonly TextView txtViewPlainText;
        [Builder.Object] private readonly TextView txtEditorPlainText;
        [Builder.Object] private readonly ListStore storePages;
        [Builder.Object] private readonly ListStore storeHistory;
        [Builder.Object] private readonly Menu mnuPagesActions;
        [Builder.Object] private readonly Menu mnuLinkablePages;
        [Builder.Object] private readonly MenuItem mnuCopyLinkToPage;
        [Builder.Object] private readonly MenuItem mnuInsertPageLink;
        [Builder.Object] private readonly MenuItem mnuRename;
        [Builder.Object] private readonly MenuItem mnuDeletePage;
        [Builder.Object] private readonly MenuItem mnuSetAsDefault;
        [Builder.Object] private readonly MenuItem mnuNewPage;
        [Builder.Object] private readonly MenuItem mnuMoveUp;
        [Builder.Object] private readonly MenuItem mnuMoveDown;
        [Builder.Object] private readonly MenuItem mnuDeletedHistory;
        [Builder.Object] private readonly TreeView tvPages;
        [Builder.Object] private readonly TreeView tvHistory;
        [Builder.Object] private readonly TreeModelSort treeModelSortHistory;
        [Builder.Object] private readonly Notebook notebook;
        
        private readonly List<AttachmentItem> attachments;
        private readonly List<ConnectionHandbookPage> handbookPages;
        private readonly List<(MenuItem, ConnectionHandbookPage)> linkablePagesList;

        private readonly WebView wvMarkdownPreview = new(false)
        {
            CacheModel = WebView.WebKitCacheModel.WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER,
            Visible = true,
            Sensitive = true,
            Expand = true
        };

        private readonly WebView wvMarkdownToastUIEditor = new(false)
        {
            CacheModel = WebView.WebKitCacheModel.WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER,
            Visible = true,
            Sensitive = true,
            Expand = true
        };

        private readonly WebView wvHtmlPreview = new(false)
        {
            CacheModel = WebView.WebKitCacheModel.WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER,
            Visible = true,
            Sensitive = true,
            Expand = true
        };

        private readonly WebView wvHtmlTinyMCEEditor = new(false)
        {
            CacheModel = WebView.WebKitCacheModel.WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER,
            Visible = true,
            Sensitive = true,
            Expand = true
        };

        private readonly WebView wvFormPreview = new(false)
        {
            CacheModel = WebView.WebKitCacheModel.WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER,
            Visible = true,
            Sensitive = true,
            Expand = true
        };

        private readonly WebView wvFormEditor = new(false)
        {
            CacheModel = WebView.WebKitCacheModel.WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER,
            Visible = true,
            Sensitive = true,
            Expand = true
        };

        public ConnectionEngine Engine => engine ??= EngineCurrencyManager.DataSourceEngine;

        private ConnectionHandbookView(Connection connection, Builder builder, ConnectionEngine engine = null)
            : base(builder.GetRawOwnedObject("ConnectionHandbookView"))
        {
            this.engine = engine;
            isLoading = true;

            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            BuilderHelper.Translate(mnuPagesActions);

            handbookPages = new List<ConnectionHandbookPage>();
            linkablePagesList = new List<(MenuItem, ConnectionHandbookPage)>();
            attachments = new List<AttachmentItem>();

            ConnectionManager.CurrentConnectionChanged += ConnectionChanged;

            treeModelSortHistory.SetSortFunc(STORE_HISTORY_DATE, (model, iter1, iter2) =>
            {
                if (model.GetValue(iter1, STORE_HISTORY_VALUE) is not ConnectionHandbookPageHistory firstHistory ||
                    model.GetValue(iter2, STORE_HISTORY_VALUE) is not ConnectionHandbookPageHistory secondHistory)
                {
                    // We receive null sometimes, just ignore
                    return 0;
                }

                return firstHistory.LocalModifiedDate.CompareTo(secondHistory.LocalModifiedDate);
            });

            gridViewMarkdown.Add(wvMarkdownPreview);
            gridEditorMarkdown.Add(wvMarkdownToastUIEditor);
            
            gridViewHtml.Add(wvHtmlPreview);
            gridEditorHtml.Add(wvHtmlTinyMCEEditor);
            
            gridViewForm.Add(wvFormPreview);
            gridEditorForm.Add(wvFormEditor);

            notebook.CurrentPage = NOTEBOOK_PAGE_PREVIEW;

            SetupMarkdownWebViews();
            SetupHtmlWebViews();
            SetupFormWebViews();

            LoadConnectionInControls(connection);
            SetControlStates();

            Settings.Default.AddSignalHandler("notify::gtk-theme-name", new EventHandler((_, _) => SetTheme()));
        }

        public bool AllowOpenInTab
        {
            get => allowOpenInTab;
            set {
                allowOpenInTab = value;
                butOpenInNewTab.Visible = value;
            }
        }

        private Connection connection;
        private ConnectionEngine engine;
        private bool isCheckSave;
        private bool isLoading;
        private bool isLoadingPlainText;
        private bool isSaving;
        private bool readOnly;
        private Container originalParent;
        private ConnectionHandbookPage selectedPage;

        private bool canPressNewPage;
        private bool canPressDeletePage;
        private bool canPressMoveUp;
        private bool canPressMoveDown;
        private bool canPressRename;
        private bool canPressSetAsDefault;
        private bool canPressInsertPageLink;
        private bool canPressDeleteHistory;
        private bool canPressDeleteAllHistory;
        private bool userIsReadOnly;
        private bool allowOpenInTab;

        public bool CanEdit
        {
            get
            {
                if ((connection == null && !Engine.Context.AllowEdit) || !Engine.Role.HasAccess(connection, SecurityRoleRight.Edit) ||
                    RegistrationManager.IsLimitedMode(Engine.DataSource) || Engine.DataSource.IsReadOnly)
                    return false;

                return !Engine.IsOffline;
            }
        }

        public bool Modified { get; private set; }

        public void CheckSave()
        {
            if (isCheckSave)
                return;

            isCheckSave = true;

            if (!Modified || isSaving)
            {
                isCheckSave = false;
                return;
            }

            if (UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToSaveYourDocumentationChanges, false, MessageBoxIcon.Question))
            {
                Save();
            }
            else
                Modified = false;

            isCheckSave = false;
        }

        public event EventHandler HandbookChanged;

        protected void OnHandbookChanged()
        {
            HandbookChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Compare()
        {
            if (tvHistory.Selection.CountSelectedRows() < 1)
                return;

            var handbookPage = selectedPage;

            if (handbookPage == null)
                return;

            var histories = new List<ConnectionHandbookPageHistory>();

            foreach (var path in tvHistory.Selection.GetSelectedRows(out var store))
            {
                if (store.GetIter(out var iter, path))
                    histories.Add(store.GetValue(iter, STORE_HISTORY_VALUE) as ConnectionHandbookPageHistory);
            }

            ConnectionHandbookPageHistory history1;
            ConnectionHandbookPageHistory history2;

            if (tvHistory.Selection.CountSelectedRows() == 1)
            {
                history1 = new ConnectionHandbookPageHistory
                {
                    ConnectionID = connection.ID.ToString(),
                    ConnectionHandbookPageID = handbookPage.ID,
                    Data = handbookPage.Data,
                    ModifiedDate = DateTime.Now,
                    Name = handbookPage.Name,
                };
                history2 = histories[0];
            }
            else
            {
                history2 = histories[0];
                history1 = histories[1];
            }

            var data1 = history1.Data;
            var data2 = history2.Data;

            var header1 = $"{history1.DisplayName} - {history1.ModifiedDate.ToString(FormatManager.GetDateTimeFormat())}";
            var header2 = $"{history2.DisplayName} - {history2.ModifiedDate.ToString(FormatManager.GetDateTimeFormat())}";

            var html = DiffPlexHelper.GenerateDiffHtml(header1, data1, header2, data2, ManifestManager.GetText("Daldevel.RemoteDesktopManager.Resources.Html.DiffPlex.htm"));

            UIService.ShowCompareView(html);
        }

        private void ConnectionChanged()
        {
            if (connection == null || ((IConnectionSource)UIManager.FrmMain).CurrentConnection?.ID == connection.ID)
                return;

            CheckSave();
        }

        private string ConvertTinyMCEHtml(string html)
        {
            html = html.Replace("\r","\\r");
            html = html.Replace("\n", "\\n");
            return html;
        }

        private void CreateDefaultPage()
        {
            if (handbookPages.Count == 0) //Add default page
            {
                var page = HandbookManager.GetConnectionDefaultPage(connection,
                    Engine.RootConnection?.Root?.HandbookTemplateType ?? HandbookTemplateType.Default, Engine);
                page.Name = "|{[home]}|";
                page.Default = true;
                page.DocumentationType = DocumentationType.LegacyMarkdown;
                handbookPages.Add(page);
            }
        }

        private string FormatLegacyPageLinks(string text)
        {
            if (!text.Contains("](page:")) 
                return text;

            text = text.Replace("](page:", "](<ref \"page:");
            var indexes = Regex.Matches(text, @"]\(<ref ""page:").OfType<Match>().Select(x => x.Index).OrderByDescending(x => x);

            const int pageIdLength = 36;

            // We go in descending ordering since we change the string length while doing it.
            foreach (var index in indexes)
            {
                var c = text[index + "](<ref \"page:".Length + pageIdLength];

                if (c is '"')
                    continue;

                text = text.Insert(index + "](<ref \"page:".Length + pageIdLength, "\">");
            }

            return text;
        }

        private string GetData()
        {
            if (selectedPage == null)
            {
                return null;
            }

            switch (selectedPage.DocumentationType)
            {
                case DocumentationType.PlainText:
                    {
                        return txtEditorPlainText.Buffer.Text;
                    }

                case DocumentationType.Html:
                    return GetHtml();
                case DocumentationType.Form:
                    return GetFormData();
                default:
                    return GetMarkdown();
            }
        }

        private string GetFormData()
        {
            var editedWebView = notebook.CurrentPage == NOTEBOOK_PAGE_PREVIEW ? wvFormPreview : wvFormEditor;
            var res = editedWebView.EvaluateJavaScript("window.getFormData();", out _);
            return res;
        }

        private string GetHtml()
        {
            var res = wvHtmlTinyMCEEditor.EvaluateJavaScript("tinymce.get('editor').getContent();", out _);
            return res;
        }

        private string GetMarkdown()
        {
            var res = wvMarkdownToastUIEditor.EvaluateJavaScript("window.getMarkdown();", out _);
            return res;
        }

        private string HistoryTypeValueToLabel(string entityHistoryType)
        {
            switch (entityHistoryType.ToLower())
            {
                case "u":
                    return UIResources.lblUpdate;

                case "i":
                    return UIResources.lblInsert;

                case "d":
                    return UIResources.lblDelete;

                case "r":
                    return UIResources.lblResurrect;

                default:
                    return null;
            }
        }

        public void LoadConnectionInControls(Connection connectionToLoad, bool refresh = false)
        {
            isLoading = true;

            try
            {
                if (connectionToLoad == null)
                    return;

                if (ConnectionManager.IsReady)
                {
                    var currentUser = Engine.Context.User.UserEntity;

                    userIsReadOnly = currentUser != null &&
                                     !currentUser.UserSecurity.CanAdd &&
                                     !currentUser.UserSecurity.CanDelete &&
                                     !currentUser.UserSecurity.CanEdit;
                }

                if (connection != null)
                    CheckSave();

                string pageIdToSelect = null;

                if (selectedPage != null && connection?.ID == connectionToLoad.ID)
                    pageIdToSelect = selectedPage.ID;

                connection = connectionToLoad;

                Reset();

                var sourcePages = !OfflineManager.IsOffline
                    ? Engine.DataSource.Handbook.GetHandbookPages(connection)
                    : connection.OfflineEmbeddedDataInfo.OfflineDocumentationPages;

                if (sourcePages != null)
                    handbookPages.AddRange(sourcePages);

                UpdateTemporaryAttachmentFolder();
                RefreshHandbook(pageIdToSelect);
                SetControlStates();
            }
            finally
            {
                isLoading = false;
            }
        }

        public void SelectPage(string pageID)
        {
            if (string.IsNullOrEmpty(pageID))
                return;

            foreach (var page in handbookPages)
            {
                if (page.ID != pageID) continue;
                SelectPage(page);
                return;
            }
        }

        private void NewPage()
        {
            var newPageWindow = new ConnectionHandbookNewPageWindow(connection, handbookPages.Count < 1 ? UIResources.lblDefault : string.Empty);

            tvPages.Selection.Changed -= OnTvPagesSelectionChanged;
            tvHistory.Selection.Changed -= OnTvHistorySelectionChanged;

            try
            {
                if (newPageWindow.Run() != (int)ResponseType.Ok || string.IsNullOrEmpty(newPageWindow.PageName)) return;

                var anyExists = handbookPages.Any(x =>
                    string.Equals(x.DisplayName, newPageWindow.PageName, StringComparison.CurrentCultureIgnoreCase));

                if (anyExists)
                {
                    UIManager.ShowMessage(MsgResources.ThisNameAlreadyExists);
                    return;
                }

                var page = HandbookManager.GetConnectionDefaultPage(connection, newPageWindow.TemplateType, Engine);
                page.Name = newPageWindow.PageName;
                page.DocumentationType = newPageWindow.DocumentationType;
                
                if (newPageWindow.TemplateType == HandbookTemplateType.Template && newPageWindow.Template != null)
                {
                    page.Data = page.DocumentationType == DocumentationType.Html
                        ? ConvertTinyMCEHtml(newPageWindow.Template.Data)
                        : newPageWindow.Template.Data;
                }

                if (newPageWindow.AddAsLastPage)
                    handbookPages.Add(page);
                else
                    handbookPages.Insert(0, page);

                if (newPageWindow.SetAsNewDefault)
                    HandbookManager.SetAsDefault(Engine, page, handbookPages, false);

                HandbookManager.RebuildSortPriority(handbookPages);

                Modified = true;

                RefreshHandbook();
                SetControlStates();

                SelectPage(page);
                notebook.Page = NOTEBOOK_PAGE_EDITOR;
            }
            finally
            {
                newPageWindow.Dispose();

                tvPages.Selection.Changed += OnTvPagesSelectionChanged;
                tvHistory.Selection.Changed += OnTvHistorySelectionChanged;
            }
        }

        private bool PageIterCanMoveUp(TreeIter iter)
        {
            var iterCopy = iter;
            return tvPages.Model.IterPrevious(ref iterCopy);
        }

        private bool PageIterCanMoveDown(TreeIter iter)
        {
            var iterCopy = iter;
            return tvPages.Model.IterNext(ref iterCopy);
        }

        private void RefreshDocumentation()
        {
            if (selectedPage is null) 
                return;

            var data = selectedPage.Data;
            
            switch (selectedPage.DocumentationType)
            {
                case DocumentationType.LegacyMarkdown:
                    {
                        var legacyMarkdown = FormatLegacyPageLinks(data);

                        wvMarkdownToastUIEditor.ExecuteJavaScript(
                            $"window.loadMarkdown(\"{HttpUtility.JavaScriptStringEncode(legacyMarkdown)}\")");
                        wvMarkdownPreview.ExecuteJavaScript(
                            $"window.loadMarkdown(\"{HttpUtility.JavaScriptStringEncode(data)}\")");
                        break;
                    }
                case DocumentationType.PlainText:
                {
                    isLoadingPlainText = true;
                    txtEditorPlainText.Buffer.Text = data;
                    txtViewPlainText.Buffer.Text = data;
                    isLoadingPlainText = false;
                    break;
                }

                case DocumentationType.Html:
                    wvHtmlTinyMCEEditor.ExecuteJavaScript($"window.setContent('{HttpUtility.JavaScriptStringEncode(data)}');");
                    wvHtmlPreview.ExecuteJavaScript($"window.setContent('{HttpUtility.JavaScriptStringEncode(data)}');");
                    break;

                case DocumentationType.Form:
                    wvFormEditor.ExecuteJavaScript($"window.setFormData('{HttpUtility.JavaScriptStringEncode(data)}');");
                    wvFormPreview.ExecuteJavaScript($"window.setFormData('{HttpUtility.JavaScriptStringEncode(data)}');");
                    wvFormPreview.ExecuteJavaScript($"window.setReadOnly({(!CanEdit).ToString().ToLower()});");
                    break;
            }
        }

        private void RefreshHandbook(string selectedPageId = null)
        {
            CreateDefaultPage();

            var oldPage = selectedPage;

            var sortedHandbookPages = HandbookManager.SortPages(handbookPages).ToArray();

            storePages.Clear();
            handbookPages.Clear();

            handbookPages.AddRange(sortedHandbookPages);

            foreach (var page in sortedHandbookPages)
            {
                storePages.AppendValues(page.DisplayName, page);
            }

            if (oldPage != null)
            {
                var oldPageToSelect = default(ConnectionHandbookPage);

                storePages.Foreach((model, _, iter) =>
                {
                    if (model.GetValue(iter, STORE_PAGE_VALUE) is not ConnectionHandbookPage page ||
                        page.ID != oldPage.ID) return false;

                    oldPageToSelect = page;
                    return true;

                });

                if (oldPageToSelect != null)
                {
                    SelectPage(oldPageToSelect);
                    return;
                }

                SelectDefault();
            }
            else
            {
                if (string.IsNullOrEmpty(selectedPageId))
                {
                    SelectDefault();
                    return;
                }

                SelectPage(selectedPageId);
            }
        }

        private void RefreshHistories()
        {
            if (OfflineManager.IsOffline)
                return;

            try
            {
                var histories = Engine.DataSource.Handbook.GetHandbookPagesHistory(connection);

                if (histories == null)
                    return;

                storeHistory.Clear();

                foreach (var history in histories.Where(h => h.ConnectionHandbookPageID == (selectedPage?.ID ?? string.Empty)))
                {
                    storeHistory.AppendValues(
                        history.DisplayName,
                        history.LocalModifiedDate.ToLongDateString(),
                        HistoryTypeValueToLabel(history.HistoryType),
                        history.ModifiedUsername,
                        history.ModifiedLoggedUsername,
                        history);
                }
            }
            finally
            {
                SetControlStates();
            }
        }

        private void Reset()
        {
            handbookPages.Clear();
            storePages.Clear();
        }

        private void Revert()
        {
            tvPages.Selection.Changed -= OnTvPagesSelectionChanged;
            tvHistory.Selection.Changed -= OnTvHistorySelectionChanged;

            try
            {
                var handbookPage = selectedPage;

                if (handbookPage == null || RegistrationManager.SubscriptionExpired)
                    return;

                var selectedHistoryRows = tvHistory.Selection.GetSelectedRows(out var store);

                if (selectedHistoryRows == null || selectedHistoryRows.Length == 0)
                    return;

                store.GetIter(out var iter, selectedHistoryRows[0]);
                var history = store.GetValue(iter, 5) as ConnectionHandbookPageHistory;

                if (history is null) 
                    return;

                handbookPage.Name = history.Name;
                handbookPage.Data = history.Data;

                Modified = true;

                RefreshHandbook();
                RefreshDocumentation();
            }
            finally
            {
                tvPages.Selection.Changed += OnTvPagesSelectionChanged;
                tvHistory.Selection.Changed += OnTvHistorySelectionChanged;
            }
        }

        private void Save()
        {
            if (isSaving)
                return;

            if (!Modified)
                return;

            isSaving = true;

            var tempConnection = this.connection;
            var tempHandbookPages = handbookPages.ToArray();
            var tempSelectedPage = selectedPage;

            UIManager.ShowWaitProgress(MsgResources.Saving + "...");

            try
            {
                if (tempConnection != null)
                {
                    if (tempSelectedPage != null)
                        tempSelectedPage.Data = GetData();

                    var modifiedDate = DateTime.UtcNow;

                    foreach (var page in tempHandbookPages)
                        HandbookManager.UpdatePageModifiedInfo(page, Engine, modifiedDate);

                    HandbookManager.SaveHandbookPagesToConnection(tempHandbookPages, tempConnection, Engine.DataSource);

                    Modified = false;

                    if(tempSelectedPage?.DocumentationType == DocumentationType.Html)
                        wvHtmlTinyMCEEditor.ExecuteJavaScript("window.resetDirtyFlag();");
                    
                    if(tempSelectedPage?.DocumentationType ==  DocumentationType.Form)
                    {
                        wvFormPreview.ExecuteJavaScript("window.clearChange();");
                        wvFormEditor.ExecuteJavaScript("window.clearChange();");
                    }
                    
                    SetControlStates();
                }

                OnHandbookChanged();
            }
            finally
            {
                isSaving = false;

                UIManager.HideWaitProgress();
            }
        }

        private void SelectDefault()
        {
            if (handbookPages.IsEmpty())
                return;

            var defaultPage = handbookPages.Find(p => p.Default) ?? handbookPages[0];

            SelectPage(defaultPage);
        }

        private void SelectPage(ConnectionHandbookPage pageToSelect, bool waitForLoad = false)
        {
            while (waitForLoad && isLoading)
            {
                ApplicationManager.DoEvents();
                UIManager.Sleep(25);
            }

            storePages.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, STORE_PAGE_VALUE) is not ConnectionHandbookPage page)
                    return false;
                if (pageToSelect.ID != page.ID)
                    return false;

                tvPages.Selection.SelectIter(iter);
                return true;
            });
        }

        private void SetControlStates()
        {
            var page = selectedPage;

            readOnly = Engine.DataSource.IsReadOnly;

            SetDisableAutoRefresh();

            var offline = OfflineManager.IsOffline;

            var canEdit = CanEdit;

            var various = !readOnly && (connection?.IsPrivate == true || !userIsReadOnly) &&
                          Engine.Role.HasAccess(connection, SecurityRoleRight.Edit | SecurityRoleRight.Delete) &&
                          !RegistrationManager.IsLimitedMode() && !offline;

            if (selectedPage != null)
            {
                stkEditor.SetVisibleChildFull(selectedPage.DocumentationType.ToString(), StackTransitionType.None);
                stkView.SetVisibleChildFull(selectedPage.DocumentationType.ToString(), StackTransitionType.None);
            }

            butPrint.Visible = selectedPage != null && selectedPage.DocumentationType != DocumentationType.PlainText;
            stkEditor.Visible = canEdit;
            boxHistory.Visible = canEdit;
            butPageActions.Visible = page != null && !offline;
            butNewPage.Visible = mnuNewPage.Sensitive = canEdit;
            mnuDeletePage.Sensitive = various && page != null;
            var pageCount = storePages.IterNChildren();
            butMoveDown.Visible = mnuMoveDown.Visible = pageCount > 1;
            butMoveUp.Visible = mnuMoveUp.Visible = pageCount > 1;
            var upVisible = false;
            var downVisible = false;
            if (tvPages.Selection.GetSelected(out var selectedIter))
            {
                upVisible = canEdit && page != null && PageIterCanMoveUp(selectedIter);
                downVisible = canEdit && page != null && PageIterCanMoveDown(selectedIter);
            }

            mnuMoveUp.Sensitive = butMoveUp.Sensitive = upVisible;
            mnuMoveDown.Sensitive = butMoveDown.Sensitive = downVisible;
            mnuRename.Sensitive = canEdit && page != null;
            mnuSetAsDefault.Sensitive = canEdit && page != null && !page.Default;
            butReturnToPreview.Visible = true;
            mnuCopyLinkToPage.Sensitive = page != null;
            mnuInsertPageLink.Sensitive = canEdit && page != null;
            butCompare.Sensitive = tvHistory.Selection.CountSelectedRows() >= 1 && !offline;
            butRevert.Sensitive = tvHistory.Selection.CountSelectedRows() == 1 &&
                                  !RegistrationManager.SubscriptionExpired && !offline;
            butDeleteHistory.Sensitive = Engine.IsAdminOrVaultOwner && tvHistory.Selection.CountSelectedRows() > 0 && !offline;
            butDeleteAllHistory.Sensitive = Engine.IsAdminOrVaultOwner && !offline;

            SetTrueStatesValues();

            butOpenInNewTab.Visible = allowOpenInTab;
        }

        private void SetDisableAutoRefresh()
        {
            if (Modified)
            {
                ConnectionManager.DisableRefreshTimer = true;
            }
            else
            {
                ConnectionManager.DisableRefreshTimer = false;
            }
        }
        
        private void SetTheme()
        {
            var theme = UIManager.Theme == Theme.Dark ? "window.setTheme('dark');" : "window.setTheme('light');";
            wvMarkdownPreview?.ExecuteJavaScript(theme);
            wvMarkdownToastUIEditor?.ExecuteJavaScript(theme);
            wvHtmlPreview?.ExecuteJavaScript(theme);
            wvHtmlTinyMCEEditor?.ExecuteJavaScript(theme);
            wvFormPreview?.ExecuteJavaScript(theme);
            wvFormEditor?.ExecuteJavaScript(theme);
        }

        private void SetTrueStatesValues()
        {
            canPressNewPage = butNewPage.Sensitive && butNewPage.Visible;
            canPressDeletePage = mnuDeletePage.Sensitive && mnuDeletePage.Visible;
            canPressMoveUp = butMoveUp.Sensitive && butMoveUp.Visible;
            canPressMoveDown = butMoveDown.Sensitive && butMoveDown.Visible;
            canPressRename = mnuRename.Sensitive && mnuRename.Visible;
            canPressSetAsDefault = mnuSetAsDefault.Sensitive && mnuSetAsDefault.Visible;
            canPressInsertPageLink = mnuInsertPageLink.Sensitive && mnuInsertPageLink.Visible;
            canPressDeleteHistory = butDeleteHistory.Sensitive && butDeleteHistory.Visible;
            canPressDeleteAllHistory = butDeleteAllHistory.Sensitive && butDeleteAllHistory.Visible;
        }

        private void SetupFormWebViews()
        {
            var cssPath = HtmlAssetManager.CacheAsset("Daldevel.RemoteDesktopManager.Resources.Html.FormBuilderEditor.htm");
            var jsPath = HtmlAssetManager.CacheAsset("Daldevel.RemoteDesktopManager.Resources.Html.FormBuilderViewer.htm");
            
            var culture = LocalizationManager.CurrentCulture;
            
            var cssContent = File.ReadAllText(cssPath);
            var jsContent = File.ReadAllText(jsPath);

            cssContent = cssContent.Replace("en-US", culture.Name);
            jsContent = jsContent.Replace("en-US", culture.Name);

            File.WriteAllText(cssPath, cssContent);
            File.WriteAllText(jsPath, jsContent);
            
            var formBuilderZip = ManifestManager.GetBytes("Daldevel.RemoteDesktopManager.Resources.formbuilder.zip");
            var tempZip = System.IO.Path.Combine(FileManager.HtmlAssetPath, "Daldevel.RemoteDesktopManager.Resources.formbuilder.zip");

            File.WriteAllBytes(tempZip, formBuilderZip);

            ZipHelper.UnzipFile(tempZip, FileManager.HtmlAssetPath);
            
            wvFormPreview.RegisterScriptMessageHandler("nativeListener");
            wvFormPreview.OnScriptMessageReceivedHandler += OnMessageReceived;
            wvFormEditor.RegisterScriptMessageHandler("nativeListener");
            wvFormEditor.OnScriptMessageReceivedHandler += OnMessageReceived;
            wvFormEditor.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;
            wvFormPreview.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;

            wvFormPreview.Open($"file://{jsPath}");
            wvFormEditor.Open($"file://{cssPath}");
            
            SetControlStates();
        }

        private void SetupHtmlWebViews()
        {
            var leftPath = HtmlAssetManager.CacheAsset("Daldevel.RemoteDesktopManager.Resources.Html.HtmlTinyMCEEditor.htm");
            var rightPath = HtmlAssetManager.CacheAsset("Daldevel.RemoteDesktopManager.Resources.Html.HtmlTinyMCEViewer.htm");

            var cultureName = LocalizationManager.CurrentCulture.Name;

            var leftContent = File.ReadAllText(leftPath);
            var rightContent = File.ReadAllText(rightPath);

            switch (cultureName)
            {
                case "cs-CZ":
                    cultureName = "cs";
                    break;
                case "de-DE":
                    cultureName = "de";
                    break;
                case "es-ES":
                    cultureName = "es";
                    break;
                case "fr-FR":
                case "fr-CA":
                    cultureName = "fr_FR";
                    break;
                case "hu-HU":
                    cultureName = "hu_HU";
                    break;
                case "it-IT":
                    cultureName = "it";
                    break;
                case "ja-JP":
                    cultureName = "ja";
                    break;
                case "nl-NL":
                    cultureName = "nl";
                    break;
                case "pl-PL":
                    cultureName = "pl";
                    break;
                case "ru-RU":
                    cultureName = "ru";
                    break;
                case "sv-SE":
                    cultureName = "sv_SE";
                    break;
                case "tr-TR":
                    cultureName = "tr";
                    break;
                case "uk-UA":
                    cultureName = "uk";
                    break;
                case "zh-CN":
                    cultureName = "zh-Hans";
                    break;
            }

            var theme = UIManager.Theme == Theme.Dark;

            leftContent = leftContent.Replace("$langs", cultureName);
            leftContent = leftContent.Replace("$darkTheme", theme.ToString().ToLower());
            File.WriteAllText(leftPath, leftContent);

            rightContent = rightContent.Replace("$darkTheme", theme.ToString().ToLower());
            File.WriteAllText(rightPath, rightContent);

            wvHtmlTinyMCEEditor.Open($"file://{leftPath}");
            wvHtmlPreview.Open($"file://{rightPath}");

            var tinyMceZip = ManifestManager.GetBytes("Daldevel.RemoteDesktopManager.Resources.tinymce.zip");
            var tempZip = System.IO.Path.Combine(FileManager.HtmlAssetPath, "Daldevel.RemoteDesktopManager.Resources.tinymce.zip");

            File.WriteAllBytes(tempZip, tinyMceZip);

            ZipHelper.UnzipFile(tempZip, FileManager.HtmlAssetPath);

            wvHtmlPreview.RegisterScriptMessageHandler("nativeListener");
            wvHtmlPreview.OnScriptMessageReceivedHandler += OnMessageReceived;
            wvHtmlTinyMCEEditor.RegisterScriptMessageHandler("nativeListener");
            wvHtmlTinyMCEEditor.OnScriptMessageReceivedHandler += OnMessageReceived;
            wvHtmlTinyMCEEditor.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;
            wvHtmlPreview.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;

            SetControlStates();
        }

        private void SetupMarkdownWebViews()
        {
            var viewerPath = HtmlAssetManager.CacheAsset("Daldevel.RemoteDesktopManager.Resources.Html.MarkdownToastUIViewer.htm");
            var editorPath = HtmlAssetManager.CacheAsset("Daldevel.RemoteDesktopManager.Resources.Html.MarkdownToastUIEditor.htm");
            var content = File.ReadAllText(editorPath);
            var culture = LocalizationManager.CurrentCulture;

            if (culture.Name == "fr-CA")
            {
                culture = new System.Globalization.CultureInfo("fr-FR");
            }

            content = content.Replace("en-US", culture.Name);
            content = content.Replace("[Manage Images]", UIResources.butManageImages);
            content = content.Replace("[Maximize/Minimize]", $"{UIResources.mnuMaximize}/{UIResources.mnuMinimize}");
            content = content.Replace("[Undo]", UIResources.butUndo);
            content = content.Replace("[Save]", UIResources.lblSave);


            File.WriteAllText(editorPath, content);

            var markdownZip = ManifestManager.GetBytes("Daldevel.RemoteDesktopManager.Resources.toastui.zip");
            var tempZip = System.IO.Path.Combine(FileManager.HtmlAssetPath, "Daldevel.RemoteDesktopManager.Resources.toastui.zip");

            File.WriteAllBytes(tempZip, markdownZip);

            ZipHelper.UnzipFile(tempZip, FileManager.HtmlAssetPath);

            wvMarkdownPreview.RegisterScriptMessageHandler("nativeListener");
            wvMarkdownPreview.OnScriptMessageReceivedHandler += OnMessageReceived;
            wvMarkdownToastUIEditor.RegisterScriptMessageHandler("nativeListener");
            wvMarkdownToastUIEditor.OnScriptMessageReceivedHandler += OnMessageReceived;
            wvMarkdownPreview.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;
            wvMarkdownToastUIEditor.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;
            wvMarkdownPreview.Open($"file://{viewerPath}");
            wvMarkdownToastUIEditor.Open($"file://{editorPath}");

            SetControlStates();
        }

        private void UpdatePages()
        {
            RefreshHandbook();
            SetControlStates();

            OnHandbookChanged();
        }

        #region Events

        private void OnButAddClick(object sender, EventArgs e)
        {
            if (!canPressNewPage) return;

            NewPage();
        }

        private void OnButCompareClick(object sender, EventArgs e)
        {
            Compare();
        }

        private void OnButDeleteAllHistoryClick(object sender, EventArgs e)
        {
            if (!canPressDeleteAllHistory) return;

            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteAll), false, MessageBoxIcon.Question)) return;

            tvHistory.Selection.Changed -= OnTvHistorySelectionChanged;

            storeHistory.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, STORE_HISTORY_VALUE) is not ConnectionHandbookPageHistory history)
                    return false;

                Engine.DataSource.Handbook.DeleteHandbookPageHistory(history);
                return false;
            });

            storeHistory.Clear();

            RefreshHistories();

            tvHistory.Selection.Changed += OnTvHistorySelectionChanged;

            OnHandbookChanged();
        }

        private void OnButDeleteHistoryClick(object sender, EventArgs e)
        {
            if (!canPressDeleteHistory || tvHistory.Selection.CountSelectedRows() <= 0) return;

            var selectedHandbookPageHistory = new List<ConnectionHandbookPageHistory>();

            tvHistory.Selection.SelectedForeach((model, _, iter) =>
            {
                if (model.GetValue(iter, STORE_HISTORY_VALUE) is ConnectionHandbookPageHistory history)
                    selectedHandbookPageHistory.Add(history);
            });

            if (!UIManager.ShowConfirmationMessage(selectedHandbookPageHistory.Count == 1 ? string.Format(MsgResources.DoYouReallyWantToDeleteX, selectedHandbookPageHistory[0].DisplayName) : MsgResources.DoYouReallyWantToDeleteTheSelectedDocumentationHistoryEntries, false, MessageBoxIcon.Question)) return;

            foreach (var history in selectedHandbookPageHistory)
            {
                var iterToRemove = TreeIter.Zero;

                storeHistory.Foreach((model, _, iter) =>
                {
                    if (model.GetValue(iter, STORE_HISTORY_VALUE) is not ConnectionHandbookPageHistory historyToCheck)
                        return false;

                    if (historyToCheck.ID != history.ID)
                        return false;

                    iterToRemove = iter;
                    return true;
                });

                storeHistory.Remove(ref iterToRemove);
                Engine.DataSource.Handbook.DeleteHandbookPageHistory(history);
            }

            RefreshHistories();
            OnHandbookChanged();
        }

        private void OnButMoveDownClick(object sender, EventArgs args)
        {
            if (!canPressMoveDown) return;

            tvPages.Selection.Changed -= OnTvPagesSelectionChanged;
            tvHistory.Selection.Changed -= OnTvHistorySelectionChanged;

            try
            {
                if (!tvPages.Selection.GetSelected(out var model, out var iter))
                    return;

                if (model.GetValue(iter, STORE_PAGE_VALUE) is not ConnectionHandbookPage page)
                    return;

                int.TryParse(model.GetPath(iter).ToString(), out var index);

                if (!HandbookManager.MoveDown(Engine, page, handbookPages, index))
                    return;

                Modified = true;
                UpdatePages();
                Save();
            }
            finally
            {
                tvPages.Selection.Changed += OnTvPagesSelectionChanged;
                tvHistory.Selection.Changed += OnTvHistorySelectionChanged;
            }
        }

        private void OnButMoveUpClick(object sender, EventArgs args)
        {
            if (!canPressMoveUp) return;

            tvPages.Selection.Changed -= OnTvPagesSelectionChanged;
            tvHistory.Selection.Changed -= OnTvHistorySelectionChanged;

            try
            {
                if (!tvPages.Selection.GetSelected(out var model, out var iter))
                    return;

                if (model.GetValue(iter, STORE_PAGE_VALUE) is not ConnectionHandbookPage page)
                    return;

                int.TryParse(model.GetPath(iter).ToString(), out var index);

                if (!HandbookManager.MoveUp(Engine, page, handbookPages, index))
                    return;

                Modified = true;
                UpdatePages();
                Save();
            }
            finally
            {
                tvPages.Selection.Changed += OnTvPagesSelectionChanged;
                tvHistory.Selection.Changed += OnTvHistorySelectionChanged;
            }
        }

        private void OnButPageActionsClick(object sender, EventArgs args)
        {
            if (!tvPages.Selection.GetSelected(out _))
                return;

            SetMenuStates(sender);
        }

        private void SetMenuStates(object sender)
        {
            var wireconnectMenu = !readOnly && (connection?.IsPrivate == true || !userIsReadOnly) && EngineCurrencyManager.EngineOrDefault(connection).Role.HasAccess(connection, SecurityRoleRight.Edit) && !RegistrationManager.IsLimitedMode() && !Engine.DataSource.IsReadOnly && !OfflineManager.IsOffline;
            var visibility = wireconnectMenu;

            var pageButton = sender == butPageActions;

            mnuNewPage.Visible = !pageButton && visibility;
            mnuMoveUp.Visible = !pageButton && storePages.IterNChildren() > 1;
            mnuMoveDown.Visible = !pageButton && storePages.IterNChildren() > 1;
            mnuDeletedHistory.Visible = connection != null && !RegistrationManager.SubscriptionExpired && Engine.DataSource.Handbook.IsSupportedDeletedHistory;
            mnuInsertPageLink.Visible = pageButton && visibility;
        }

        private void MnuPagesActionsOnPoppedUp(object sender, PoppedUpArgs args)
        {
            var page = selectedPage;

            if (page == null) return;

            linkablePagesList.Clear();
            mnuLinkablePages.ClearWidgets();
            storePages.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, STORE_PAGE_VALUE) is not ConnectionHandbookPage pageToLink ||
                    pageToLink.ID == page.ID) return false;

                var pageMenuItem = new MenuItem(pageToLink.Name) { Visible = true, Sensitive = true };
                pageMenuItem.Activated += OnMnuInsertPageLinkClick;
                linkablePagesList.Add((pageMenuItem, pageToLink));

                mnuLinkablePages.Add(pageMenuItem);

                return false;
            });

            mnuInsertPageLink.Submenu = mnuLinkablePages;
            mnuInsertPageLink.Sensitive = mnuLinkablePages.Children.Length >= 1;
        }

        private void OnButPrintClick(object sender, EventArgs args)
        {
            if (selectedPage == null) return;

            switch (selectedPage.DocumentationType)
            {
                case DocumentationType.PlainText:
                    return;

                case DocumentationType.Html:
                    var wvPrint = wvHtmlPreview;
                    var wvBufferPrint = wvHtmlTinyMCEEditor;
                    if (notebook.CurrentPageWidget == stkView)
                        wvPrint.ExecuteJavaScript("tinymce.activeEditor.execCommand('mcePrint');");
                    else
                        wvBufferPrint.ExecuteJavaScript("tinymce.activeEditor.execCommand('mcePrint');");
                    break;

                case DocumentationType.Form:
                    if (notebook.CurrentPageWidget == stkView)
                        wvFormPreview.ShowPrintPreviewDialog(UIManager.GetCurrentModalWindow());
                    else
                        wvFormEditor.ShowPrintPreviewDialog(UIManager.GetCurrentModalWindow());
                    break;

                default:
                    var wvMarkdownPrint = wvMarkdownPreview;
                    var wvMarkdownBufferPrint = wvMarkdownToastUIEditor;
                    if (notebook.CurrentPageWidget == stkView)
                        wvMarkdownPrint.ShowPrintPreviewDialog(UIManager.GetCurrentModalWindow());
                    else
                        wvMarkdownBufferPrint.ShowPrintPreviewDialog(UIManager.GetCurrentModalWindow());
                    break;
            }
        }

        private void OnButRefreshClick(object sender, EventArgs args) => RefreshHistories();

        private void OnButReturnToPreviewClick(object sender, EventArgs args)
        {
            notebook.CurrentPage = NOTEBOOK_PAGE_PREVIEW;
            SetControlStates();
        }

        private void OnButtonReleased(object sender, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button != 3) return;

            if (selectedPage == null)
                return;

            SetMenuStates(sender);
            mnuPagesActions.Popup();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            OnMnuRenameClick(sender, args);
        }

        private void OnButRevertClick(object sender, EventArgs args)
        {
            Revert();
            
            if (storePages.GetIterFirst(out var iter))
                tvPages.Selection.SelectIter(iter);
        }

        private void OnButSaveItemClick(object sender, EventArgs args) => Save();

        private void OnButSearchClick(object sender, EventArgs args) => ActionManager.ShowHandbookSearch();

        private void OnTvPagesSelectionChanged(object sender, EventArgs args)
        {
            if (selectedPage is not null)
            {
                selectedPage.Data = GetData();
            }

            if (!tvPages.Selection.GetSelected(out var iter))
            {
                selectedPage = null;
            }
            else
            {
                selectedPage = storePages.GetValue(iter, STORE_PAGE_VALUE) as ConnectionHandbookPage;
            }

            RefreshHistories();
            RefreshDocumentation();
            SetControlStates();
        }

        private void OnTvHistorySelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnMnuCopyLinkToPageClick(object sender, EventArgs args)
        {
            if (selectedPage == null)
                return;

            ClipboardManager.Copy(HandbookManager.GetHandbookPageLink(selectedPage));
        }

        private void OnMnuDeletePageClick(object sender, EventArgs args)
        {
            if (!canPressDeletePage || selectedPage == null) return;

            if (!HandbookManager.Delete(Engine, selectedPage, handbookPages, connection))
                return;
            
            UpdatePages();
        }

        private void OnMnuDeletedHistoryClick(object sender, EventArgs args)
        {
            if (connection == null)
                return;

            var deletedPages = new Client.Windows.DeletedHandbookHistoryWindow(connection);
            deletedPages.Run();

            HandbookManager.RebuildSortPriority(handbookPages);

            if (!deletedPages.ResurrectedPages.IsNullOrEmpty())
                handbookPages.AddRange(deletedPages.ResurrectedPages);

            UpdatePages();

            deletedPages.Dispose();
        }

        private void OnMnuInsertPageLinkClick(object sender, EventArgs args)
        {
            if (!canPressInsertPageLink)
                return;

            if (sender is not MenuItem item)
                return;

            var page = linkablePagesList.Find(value => value.Item1.Label == item.Label).Item2;
            if (page == null)
                return;

            wvMarkdownToastUIEditor.ExecuteJavaScript("window.ToastUI.commandManager.exec(\"insertLink\", { text: \"" + HttpUtility.JavaScriptStringEncode(page.ToString()) + "\", destination: \"" + HttpUtility.JavaScriptStringEncode(page.ID) + "\"});");
        }

        private void OnMnuRenameClick(object sender, EventArgs args)
        {
            if (!canPressRename || selectedPage == null)
                return;

            tvPages.Selection.Changed -= OnTvPagesSelectionChanged;
            tvHistory.Selection.Changed -= OnTvHistorySelectionChanged;

            try
            {
                if (!HandbookManager.Rename(Engine, selectedPage, handbookPages))
                    return;

                RefreshHandbook();

                Modified = true;
            }
            finally
            {
                tvPages.Selection.Changed += OnTvPagesSelectionChanged;
                tvHistory.Selection.Changed += OnTvHistorySelectionChanged;
            }
        }

        private void OnMnuSetAsDefaultClick(object sender, EventArgs args)
        {
            if (!canPressSetAsDefault || selectedPage == null)
                return;

            tvPages.Selection.Changed -= OnTvPagesSelectionChanged;
            tvHistory.Selection.Changed -= OnTvHistorySelectionChanged;

            try
            {
                if (!HandbookManager.SetAsDefault(Engine, selectedPage, handbookPages, false))
                    return;

                RefreshHandbook();
                Modified = true;
            }
            finally
            {
                tvPages.Selection.Changed += OnTvPagesSelectionChanged;
                tvHistory.Selection.Changed += OnTvHistorySelectionChanged;
            }
        }

        private void OnSaveEditorPlainText(object sender, EventArgs args)
        {
            Modified = true;
            Save();
        }

        private void OnPlainTextEditorChanged(object sender, EventArgs args)
        {
            if (!isLoadingPlainText)
                Modified = true;
        }

        #region Others Events

        private void OnMaximizeMinimize(object sender, EventArgs args)
        {
            if (Parent is Window currentWindow)
            {
                currentWindow.DeleteEvent -= OnMaximizeMinimize;
                currentWindow.Remove(this);
                originalParent.Add(this);
                UIManager.UnregisterModalWindow();
                currentWindow.Dispose();
            }
            else
            {
                var window = new Window(UIResources.lblDocumentation)
                {
                    Modal = true,
                    TransientFor = UIManager.GetCurrentModalWindow(),
                    Visible = true,
                    Sensitive = true,
                    Deletable = true,
                    Resizable = true,
                };

                window.DeleteEvent += OnMaximizeMinimize;
                UIManager.RegisterModalWindow(window);
                window.Maximize();
                originalParent = (Container)Parent;
                originalParent.Remove(this);
                window.Add(this);
                window.Show();
            }
        }

        #endregion Others Events

        private void OnNotebookPageChange(object sender, SwitchPageArgs args)
        {
            if (selectedPage == null)
            {
                return;
            }

            selectedPage.Data = GetData();
            RefreshDocumentation();
            SetControlStates();
        }

        private void OnOpenInTab(object sender, EventArgs args)
        {
            ActionManager.OpenDocumentation(connection);
        }

        private bool WebViewOnOnDecidePolicyHandler(nint view, nint decision, WebView.WebKitPolicyDecisionType type)
        {
            WebView webViewToDispose;
            if (wvMarkdownPreview.Handle == view)
                webViewToDispose = wvMarkdownPreview;
            else if (wvMarkdownToastUIEditor.Handle == view)
                webViewToDispose = wvMarkdownToastUIEditor;
            else
                return false;

            var url = WebView.GetDecisionUri(decision);
            if (string.IsNullOrEmpty(url) || url.Equals("about:blank"))
                return false;

            if (url.Contains("open-session:"))
            {
                var openSessionCommandLength = "open-session".Length + ":".Length;

                const int guidLength = 36;
                var urlLength = openSessionCommandLength + guidLength;

                var index = url.IndexOf("open-session:", StringComparison.Ordinal);

                if (index + urlLength <= url.Length && Guid.TryParse(url.Substring(index + openSessionCommandLength, guidLength), out var sessionId))
                {
                    var connectionToOpen = EngineCurrencyManager.DataSourceEngine.FindConnection(sessionId);

                    if (connectionToOpen != null)
                        ConnectionManager.OpenConnection(connectionToOpen, OpenConnectionMode.Unknown);
                }

                return true;
            }

            if (url.StartsWith("file://", StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }

            webViewToDispose.StopLoading();
            var uri = new Uri(url);
            var startInfo = new System.Diagnostics.ProcessStartInfo("xdg-open");
            startInfo.ArgumentList.Add(uri.OriginalString);
            Process.Start(startInfo);

            return true;
        }

        private void OnMessageReceived(nint contentManager, nint result)
        {
            var message = WebView.GetJavascriptResultMessage(result);

            if (string.IsNullOrEmpty(message))
                return;

            switch (message)
            {
                case "NativeImage":
                    ConnectionHandbookImagesWindow window = new ConnectionHandbookImagesWindow(connection);

                    try
                    {
                        var response = (ResponseType) window.Run();
                        if (response != ResponseType.Ok && response != ResponseType.Apply)
                            return;

                        UpdateTemporaryAttachmentFolder();

                        if (response == ResponseType.Apply)
                        {
                            switch (selectedPage?.DocumentationType)
                            {
                                case DocumentationType.LegacyMarkdown:
                                    wvMarkdownToastUIEditor.ExecuteJavaScript($"window.ToastUI.commandManager.exec(\"addImageStandard\", {{alt: \"{HttpUtility.JavaScriptStringEncode(window.SelectedItem.Filename)}\", destination: \"{window.SelectedItem.ID}\"}});");
                                    break;
                                case DocumentationType.Html:
                                    wvHtmlTinyMCEEditor.ExecuteJavaScript($"tinymce.get('editor').insertContent('<img src=\"images/{window.SelectedItem.ID}\" alt=\"{HttpUtility.HtmlEncode(window.SelectedItem.Filename)}\" />');");
                                    break;
                            }
                        }

                    }
                    finally
                    {
                        window.Dispose();
                    }

                    break;
                case "MaximizeMinimize":
                    OnMaximizeMinimize(null, EventArgs.Empty);
                    break;
                case "Save":
                    if (selectedPage != null)
                        selectedPage.Data = GetData();
                    if (selectedPage?.DocumentationType == DocumentationType.Html || selectedPage?.DocumentationType == DocumentationType.Form)
                    {
                        Modified = true;
                    }
                    Save();
                    break;
                case "Change":
                    Modified = true;
                    break;
                case "Ready":
                    ThreadManager.Push(() => {
                        SetTheme();
                        RefreshDocumentation();
                    }, 700);
                    break;
                default:
                    if (message.StartsWith("ChangePage:"))
                    {
                        var pageId = message.Substring("ChangePage:".Length);

                        storePages.Foreach((model, _, iter) =>
                        {
                            if (model.GetValue(iter, STORE_PAGE_VALUE) is not ConnectionHandbookPage page ||
                                    page.ID != pageId) return false;

                            tvPages.Selection.SelectIter(iter);
                            return true;
                        });
                        break;
                    }

                    if (message.StartsWith("CreateImage"))
                    {
                        var messageSplit = message.Split(':');
                        
                        var id = messageSplit[1];

                        var mimeType = messageSplit[3][..messageSplit[3].IndexOf(';')];
                        var rawData = messageSplit[3].Split(',')[1];

                        try
                        {
                            var item = new AttachmentItem
                            {
                                ID = Guid.Parse(id),
                                ConnectionID = connection.ID,
                                Filename = $"{id}{FileManager.GetExtensionFromMimeType(mimeType)}",
                                PrivateSubType = PrivateAttachmentType.HandbookImage.ToString(),
                                IsPrivate = true
                            };

                            GroupConnectionTypeManager.EnsureNonVirtualGroup(connection);

                            Engine.DataSource.Attachment.SaveAttachment(item, Convert.FromBase64String(rawData));

                            UpdateTemporaryAttachmentFolder();

                            item.Filename = $"{id}{FileManager.GetExtensionFromMimeType(mimeType)}";

                            switch (selectedPage?.DocumentationType)
                            {
                                case DocumentationType.LegacyMarkdown:
                                    wvMarkdownToastUIEditor.ExecuteJavaScript($"window.refreshImages('{id}')");
                                    break;
                                case DocumentationType.Html:
                                    wvHtmlTinyMCEEditor.ExecuteJavaScript($"window.refreshImages('{id}');");
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            LogManager.LogSilentError(e);
                        }

                        break;
                    }

                    if (message.StartsWith("OpenURL:"))
                    {
                        var url = message.Replace("OpenURL:", "");
                        if (!FileUtils.FileIsValid(url) && !FileUtils.Exists(url))
                            TrackingManager.OpenUrl(url);
                    }

                    break;
            }
        }

        #endregion Events

        /// <summary>
        /// Writes the entry's handbook images to the temporary folder the editors and previews
        /// load them from (Temp/Handbook/entry ID/file name). Files already there are kept.
        /// </summary>
        private void UpdateTemporaryAttachmentFolder()
        {
            if (connection == null)
            {
                return;
            }

            try
            {
                var attachments = Engine.DataSource.Attachment.GetPrivateAttachments(connection, PrivateAttachmentType.HandbookImage);
                if (attachments == null || attachments.Count == 0)
                {
                    return;
                }

                var folder = System.IO.Path.Combine(FileManager.TempDirectory, "Handbook", connection.ID.ToString());
                Directory.CreateDirectory(folder);

                foreach (var attachment in attachments)
                {
                    var file = System.IO.Path.Combine(folder, attachment.Filename);
                    if (!File.Exists(file))
                    {
                        File.WriteAllBytes(file, Engine.DataSource.Attachment.GetDocument(attachment));
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }
    }
}
