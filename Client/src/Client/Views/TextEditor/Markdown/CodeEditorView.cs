/*
 * Markdown handbook editor for one connection: a text view with formatting buttons next to a web
 * view that renders the text, either as stack pages or side by side in a split pane. Each edit
 * renders at once, renders again after 500 ms without typing, and copies the text into the current
 * handbook page. Rendering runs the text through attachment image processing, legacy page-link
 * rewriting and markdown generation with the root stylesheet. Attachment files are copied to a
 * per-connection temp folder. Preview links open externally, and further navigation is locked out
 * for one second after each.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Client.Controls;
using Client.Helpers;
using Client.Views.Controls.Editor;
using Client.Windows.Handbook;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using GLib;
using Builder = Gtk.Builder;
using Process = System.Diagnostics.Process;
using Task = System.Threading.Tasks.Task;
using FileManager = Daldevel.RemoteDesktopManager.Managers.FileManager;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using Timer = System.Timers.Timer;

namespace Client.Views.TextEditor.Markdown
{
    public class CodeEditorView : Frame
    {
        public delegate void SaveDelegate(bool isDeleting = false);

        [Builder.Object] private readonly Alignment alignment;
        [Builder.Object] private readonly Box boxEditor;
        [Builder.Object] private readonly Button butUndo;
        [Builder.Object] private readonly Button butSave;
        [Builder.Object] private readonly Grid gridEditor;
        [Builder.Object] private readonly Paned splitContainer;
        [Builder.Object] private readonly Stack stackView;
        [Builder.Object] private readonly StackSwitcher switcher;
        /// <summary>
        /// Handbook attachments of the connection, refilled by UpdateTemporaryAttachmentFolder and
        /// passed to image processing on every render.
        /// </summary>
        private readonly List<AttachmentItem> attachments;
        private readonly Connection connection;
        private readonly UndoRedoTextView txtView;
        /// <summary>
        /// Non-null while a delayed refresh is pending, so OnTextChanged starts no second task
        /// until this one clears it.
        /// </summary>
        private Task refreshTask;
        private bool split;
        private string textValue;
        /// <summary>
        /// True while boxEditor is hosted in the modal window rather than in alignment.
        /// </summary>
        private bool isFullScreen;
        private Dialog window;
        /// <summary>
        /// One-shot, one-second timer started after an external link opens. Its Elapsed event
        /// clears navigationLockedOut.
        /// </summary>
        private readonly Timer timer;
        /// <summary>
        /// Volatile because the Elapsed handler of System.Timers.Timer runs on a thread-pool
        /// thread, while the policy handler reads the flag.
        /// </summary>
        private volatile bool navigationLockedOut;

        private readonly WebView webView;

        /// <summary>
        /// Passed in function used to save the text editor
        /// </summary>
        public SaveDelegate SaveFunction;

        public CodeEditorView(Connection connection, WebView.DecidePolicyHandler policy = null) : this(connection, policy, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Stack pages and their names in insertion order. CurrentPage indexes this list, and
        /// leaving split mode rebuilds the stack from it.
        /// </summary>
        private readonly List<(Widget ViewWidget, string Name)> StackViewList = new List<(Widget, string)>();
        /// <summary>
        /// Measures the time since the last text change. The debounce task polls it.
        /// </summary>
        private readonly Stopwatch stopwatch = new Stopwatch();

        private CodeEditorView(Connection connection, WebView.DecidePolicyHandler policy, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();
            BuilderHelper.Translate(this.gridEditor);

            this.connection = connection;
            this.txtView = new UndoRedoTextView(builder.GetRawOwnedObject("txtView"));
            this.attachments = new List<AttachmentItem>();

            this.webView = new WebView(false);

            // A caller-supplied policy handler takes the place of the default handler, so the
            // default link handling is not used.
            if (policy != null)
                this.webView.OnDecidePolicyHandler += policy;
            else
                this.webView.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;
            // First render, done before the web view is put into the stack.
            RefreshWebView();
            this.stackView.AddTitled(this.webView, UIResources.gbView, UIResources.gbView);
            this.stackView.AddTitled(this.gridEditor, UIResources.gbEditor, UIResources.gbEditor);
            StackViewList.Add((this.webView, UIResources.gbView));
            StackViewList.Add((this.gridEditor, UIResources.gbEditor));

            // The stack opens on the rendered view, not on the editor.
            this.stackView.SetVisibleChildFull(UIResources.gbView, StackTransitionType.None);

            this.timer = new Timer(1000) { AutoReset = false };
            this.timer.Elapsed += (_, _) => { this.navigationLockedOut = false; };

            UpdateTemporaryAttachmentFolder();
        }

        public int CurrentPage
        {
            get
            {
                // Returns the visible child's index in StackViewList, or 0 when no entry matches.
                // The setter indexes the same list.
                for (int i = 0; i < StackViewList.Count; i++)
                    if (StackViewList[i].ViewWidget == this.stackView.VisibleChild)
                        return i;
                return 0;
            }
            // The name is looked up in StackViewList, so an index outside the list throws from the
            // list indexer.
            set { this.stackView.SetVisibleChildFull(StackViewList[value].Name, StackTransitionType.None); }
        }

        /// <summary>
        /// Registering the widget in StackViewList keeps CurrentPage and the split-mode rebuild
        /// aware of the new page.
        /// </summary>
        public void AddWidgetToStack(Widget widget, string name, string title)
        {
            StackViewList.Add((widget, name));
            this.stackView.AddTitled(widget, name, title);
        }

        #region Properties

        public string Text
        {
            // Reading also caches the buffer text in textValue. Setting replaces the whole buffer.
            get { return textValue = txtView.Buffer.Text; }
            set { txtView.Buffer.Text = textValue = value; }
        }

        private void EnsureTempFolderExist()
        {
            // Per-connection folder under the temp directory: Handbook/<connection ID>.
            string path = System.IO.Path.Combine(FileManager.TempDirectory, "Handbook", connection.ID.ToString());

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Returns the Data of the first handbook stylesheet, or an empty string when there is no
        /// root connection or no sheets.
        /// </summary>
        private string GetStyle()
        {
            var style = string.Empty;

            var sheets = RootConnectionManager.RootConnection?.Root.HandbookStyleSheets;
            if (sheets is { Length: > 0 })
                style = RootConnectionManager.RootConnection.Root.HandbookStyleSheets[0].Data;

            return style;
        }

        public string GetDecisionUri(nint decision) => WebView.GetDecisionUri(decision);

        private void InsertAtBeginningOfMultipleLines(string text)
        {
            TextBuffer buffer = txtView.Buffer;

            int offset = 0;
            int startline = 0;

            if (buffer.HasSelection)
            {
                buffer.GetSelectionBounds(out TextIter startsel, out TextIter endsel);

                offset = endsel.Line - startsel.Line;
                startline = startsel.Line;

                for (int i = 0; i <= offset; i++)
                {
                    TextIter newLineiter = buffer.GetIterAtLine(startline + i);
                    newLineiter.BackwardChars(newLineiter.LineOffset);
                    buffer.InsertMarkup(ref newLineiter, text);
                }

                return;
            }

            InsertTextAtBeginningOfLine(text);
        }

        /// <summary>
        /// Without a selection the text goes in at the cursor. With one, the text is placed after
        /// the first match of the selected string in the buffer, and the buffer text is replaced.
        /// </summary>
        public void InsertTextAfterSelection(string text)
        {
            if (!txtView.Buffer.HasSelection)
            {
                txtView.Buffer.InsertAtCursor(text);
                return;
            }

            txtView.Buffer.GetSelectionBounds(out TextIter start, out TextIter end);

            string selection = txtView.Buffer.GetText(start, end, true);

            int index = txtView.Buffer.Text.IndexOf(selection, StringComparison.Ordinal) + selection.Length;

            txtView.Buffer.Text = txtView.Buffer.Text.Insert(index, text);
        }

        private void InsertTextAtCursor(string text)
        {
            // Null or empty text inserts nothing.
            if (string.IsNullOrEmpty(text))
                return;

            TextIter end = txtView.Buffer.GetIterAtOffset(txtView.Buffer.CursorPosition);
            txtView.Buffer.InsertMarkup(ref end, text);
        }

        #endregion

        #region Events

        #region Button Events

        private void OnButBold(object sender, EventArgs e)
        {
            SurroundSelectedText("**", "**");
        }

        private void OnButBulletedList(object sender, EventArgs e)
        {
            InsertAtBeginningOfMultipleLines("* ");
        }

        private void OnButCode(object sender, EventArgs e)
        {
            var dlg = new MarkdownLanguageSelectionView();

            if (dlg.Run() == (int)ResponseType.Ok)
                SurroundSelectedText("```" + dlg.SelectedLanguage + "\r\n", "```");

            dlg.Destroy();
        }

        private void OnButHeader(object sender, EventArgs e)
        {
            InsertTextAtBeginningOfLine("# ");
        }

        private void OnButHorizontalLine(object sender, EventArgs e)
        {
            InsertTextAtCursor(@"---");
        }

        /// <summary>
        /// Attachments are refreshed whatever the dialog answer is, so images added in the dialog
        /// render. A link is inserted only on Ok.
        /// </summary>
        private void OnButImage(object sender, EventArgs args)
        {
            var dlg = new ConnectionHandbookImagesWindow(connection);
            try
            {
                int answer = dlg.Run();

                UpdateTemporaryAttachmentFolder();

                if (answer == (int)ResponseType.Ok)
                {
                    string handbookImageLink = HandbookManager.GetHandbookImageLink(dlg.SelectedItem);
                    InsertTextAfterSelection(handbookImageLink);
                }
            }
            finally
            {
                dlg.Destroy();
            }
        }

        private void OnButItalic(object sender, EventArgs e)
        {
            SurroundSelectedText("*", "*");
        }

        private void OnButLink(object sender, EventArgs e)
        {
            SurroundSelectedText("[", "](http://)");
        }

        /// <summary>
        /// Runs on the maximize dialog's delete event, so closing the dialog runs the toggle again
        /// and returns the editor.
        /// </summary>
        private void OnButMaximize(object sender, DestroyEventArgs args)
        {
            OnButMaximize(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Toggles between hosting boxEditor in alignment and in a new modal dialog attached to the
        /// current modal window.
        /// </summary>
        private void OnButMaximize(object sender, EventArgs e)
        {
            if (!isFullScreen)
            {
                window = new Dialog(string.Empty, UIManager.GetCurrentModalWindow(), DialogFlags.Modal)
                {
                    TransientFor = UIManager.GetCurrentModalWindow(),
                };

                // A GTK widget can have only one parent, so boxEditor is removed before it is
                // added to the dialog.
                alignment.Remove(boxEditor);
                ((Box)window.Child).Add(boxEditor);
                window.ShowAll();

                isFullScreen = true;
                window.DeleteEvent += OnButMaximize;
            }
            else
            {
                isFullScreen = false;

                ((Box)window.Child).Remove(boxEditor);

                // The editor is detached and put back in alignment before the dialog is destroyed,
                // so it is not destroyed with the dialog.
                window.Hide();
                alignment.Add(boxEditor);
                window.Destroy();
            }
        }

        private void OnButNumberedList(object sender, EventArgs e)
        {
            InsertAtBeginningOfMultipleLines("1. ");
        }

        private void OnButQuote(object sender, EventArgs e)
        {
            InsertAtBeginningOfMultipleLines("> ");
        }

        private void OnButSave(object sender, EventArgs args)
        {
            // The save button stays disabled until the next text change turns it on again.
            // SaveFunction runs with isDeleting false.
            this.butSave.Sensitive = false;
            this.SaveFunction?.Invoke();
        }

        /// <summary>
        /// Split mode moves the web view from the stack into the pane's second child. Leaving it
        /// empties the stack, re-adds every StackViewList entry and shows the editor.
        /// </summary>
        private void OnButSplit(object sender, EventArgs e)
        {
            if (!(sender is ToggleButton tmp))
                return;

            split = tmp.Active;
            if (split)
            {
                stackView.Remove(webView);
                splitContainer.Add2(webView);
                splitContainer.Child2.Visible = true;
            }
            else
            {
                splitContainer.Remove(webView);

                stackView.Remove(gridEditor);
                // The stack is emptied so the pages come back in their StackViewList order.
                stackView.ClearWidgets();

                foreach ((Widget ViewWidget, string Name) view in StackViewList)
                    stackView.AddTitled(view.ViewWidget, view.Name, view.Name);

                stackView.SetVisibleChildFull(UIResources.gbEditor, StackTransitionType.None);
            }

            RefreshWebView();
        }

        private void OnButUnderline(object sender, EventArgs e)
        {
            SurroundSelectedText("<u>", "</u>");
        }

        private void OnButUndo(object sender, EventArgs e)
        {
            txtView.Undo();
        }

        #endregion

        public bool Changed { get; set; }

        // ReSharper disable once UnusedMember.Local
        private void OnTextChanged(object sender, EventArgs args)
        {
            RefreshWebView();
            stopwatch.Reset();
            stopwatch.Start();
            butSave.Sensitive = true;
            if (CurrentHandbookPage != null)
            {
                CurrentHandbookPage.Data = Text;
                CurrentHandbookPage.Changed = true;
            }
            
            Changed = true;

            // When a refresh task is already waiting, the stopwatch reset above only delays it.
            if (refreshTask != null)
                return;

            // Waits until 500 ms pass without a change. With edits at t = 0 and t = 300 ms, the
            // loop exits near t = 800 ms, and the refresh then runs through ThreadManager.Invoke.
            refreshTask = Task.Run(() =>
            {
                while (stopwatch.ElapsedMilliseconds < 500)
                    Task.Delay(10).Wait();

                ThreadManager.Invoke(RefreshWebView, false, false);

                stopwatch.Stop();
                // Clearing the task lets the next change start a new debounce.
                refreshTask = null;
            });
        }

        /// <summary>
        /// Buffer text, or an empty string, goes through image processing with the attachment list,
        /// then legacy link rewriting, then markdown with the stylesheet, and the result is loaded
        /// into the web view.
        /// </summary>
        private void RefreshWebView()
        {
            var text = this.txtView?.Buffer.Text ?? string.Empty;
            text = HandbookManager.ProcessImage(text, this.attachments.ToArray(), this.connection);
            text = this.FormatLegacyPageLinks(text);
            text = MarkdownHelper.GenerateMarkdown(text, this.GetStyle());
            webView.LoadHtml(text);
            webView.ShowAll();
        }

        /// <summary>
        /// Rewrites "](page:" and "](&lt;ref:\"page:" into "](&lt;ref \"page:". Text with neither
        /// "](page:" nor "&lt;ref:" is returned unchanged.
        /// </summary>
        private string FormatLegacyPageLinks(string text)
        {
            if (!text.Contains("](page:") && !text.Contains("<ref:"))
                return text;

            text = text.Replace("](page:", "](<ref \"page:");
            text = text.Replace("](<ref:\"page:", "](<ref \"page:");

            var indexList = Regex.Matches(text, "]\\(<ref \"page:")
                .OfType<Match>()
                .Select(x => x.Index);

            // Works from the last match back, so an insertion does not shift the earlier match
            // indexes. For a match at 10, the character at 59 is checked and "\"> is inserted
            // there unless it is already a quote or lies past the end.
            foreach (var index in indexList.OrderByDescending(x => x))
            {
                if (index + 49 < text.Length && !text[index + 49].Equals('"'))
                    text = text.Insert(index + 49, "\">");
            }

            return text;
        }

        /// <summary>
        /// Without a selection both markers go in at the cursor, so Bold inserts "****".
        /// </summary>
        private void SurroundSelectedText(string val1, string val2)
        {
            if (!txtView.Buffer.HasSelection)
            {
                txtView.Buffer.InsertAtCursor(val1 + val2);
                return;
            }

            txtView.Buffer.GetSelectionBounds(out TextIter start, out TextIter end);

            string selection = txtView.Buffer.GetText(start, end, true);

            // Assigning Text rebuilds the buffer with the markers around each occurrence of the
            // selected string.
            Text = txtView.Buffer.Text.Replace(selection, val1 + selection + val2);
        }

        /// <summary>
        /// Decisions other than navigation reload the markdown render, without image processing or
        /// link rewriting, and return false. Every navigation path returns true.
        /// </summary>
        private bool WebViewOnOnDecidePolicyHandler(nint view, nint decision, WebView.WebKitPolicyDecisionType type)
        {
            if (type != WebView.WebKitPolicyDecisionType.NavigationAction)
            {
                webView.LoadHtml(MarkdownHelper.GenerateMarkdown(txtView?.Buffer.Text ?? string.Empty, GetStyle()));
                return false;
            }

            // Inside the one-second lockout after opening a link, navigations are not followed.
            if (navigationLockedOut)
                return true;

            string uriStr = WebView.GetDecisionUri(decision);

            if (string.IsNullOrEmpty(uriStr) || uriStr.Equals("about:blank")) 
                return true;
            
            var uri = new Uri(uriStr);
            // Relative URIs and schemes other than http, https and mailto open nothing.
            if (!IsExternalLinkScheme(uri))
                return true;

            // xdg-open hands the URI to the desktop's default handler.
            Process.Start("xdg-open", uri.OriginalString);

            if (this.timer != null)
            {
                this.navigationLockedOut = true;
                this.timer.Start();
            }
            
            return true;
        }

        private static bool IsExternalLinkScheme(Uri uri)
        {
            return uri.IsAbsoluteUri
                   && (uri.Scheme == Uri.UriSchemeHttp
                       || uri.Scheme == Uri.UriSchemeHttps
                       || uri.Scheme == Uri.UriSchemeMailto);
        }

        #endregion

        public ConnectionEditMode ConnectionEditMode { get; set; }

        /// <summary>
        /// Reports the undo text view's modified state, which is separate from Changed.
        /// </summary>
        public bool Modified => txtView.Modified;

        private ConnectionHandbookPage currentHandbookPage;
        public ConnectionHandbookPage CurrentHandbookPage
        {
            get => currentHandbookPage;
            // Before switching pages, the editor text is written into the outgoing page so its
            // edits are kept.
            set
            {
                if (currentHandbookPage != null)
                {
                    currentHandbookPage.Data = Text;
                }
                currentHandbookPage = value;
            }
        }

        public void InsertTextAtBeginningOfLine(string text)
        {
            TextIter it = txtView.Buffer.GetIterAtOffset(txtView.Buffer.CursorPosition);
            // Moves the cursor iterator back by its column, so the text goes in at column 0.
            it.BackwardChars(it.LineOffset);

            txtView.Buffer.InsertMarkup(ref it, text);
        }

        /// <summary>
        /// Turns off page switching while keeping the editor box, stack pages and web view
        /// sensitive.
        /// </summary>
        public void SetViewOnlyMode()
        {
            this.switcher.Sensitive = false;
            this.boxEditor.Sensitive = true;
            
            this.stackView.Sensitive = true;
            this.stackView.Children.ForEach(widget => widget.Sensitive = true);
            
            this.webView.Sensitive = true;
        }

        public WebView.WebKitPrintOperationResponse ShowPrintPreviewDialog()
        {
            return this.webView.ShowPrintPreviewDialog(UIManager.GetCurrentModalWindow());
        }

        #region Methods

        /// <summary>
        /// Reloads the handbook attachments, then writes each one that is not yet on disk into the
        /// connection's temp folder. Files that already exist are not fetched again.
        /// </summary>
        private void UpdateTemporaryAttachmentFolder()
        {
            try
            {

                SortableBindingList<AttachmentItem> attachments = ConnectionManager.DataSource.Attachment.GetPrivateAttachments(connection, PrivateAttachmentType.Handbook);
                this.attachments.Clear();
                // With no attachments the list stays empty and no folder is created.
                if (attachments.Count == 0)
                    return;

                EnsureTempFolderExist();

                this.attachments.AddRange(attachments);

                foreach (var attach in attachments)
                {
                    string file = System.IO.Path.Combine(FileManager.TempDirectory, "Handbook", connection.ID.ToString(), attach.Filename);

                    if (System.IO.File.Exists(file)) 
                        continue;
                    
                    var doc = ConnectionManager.DataSource.Attachment.GetDocument(attach);
                    System.IO.File.WriteAllBytes(file, doc);
                }
            }
            catch (Exception ex)
            {
                // TryGoOfflineException is dropped without logging. Any other error is logged
                // silently, and the list keeps whatever was added before the failure.
                if (ex is TryGoOfflineException)
                    return;

                LogManager.LogSilentError(ex);
            }
        }
        
        /// <summary>
        /// The editor page can only be visible when both flags are true, so edit rights without
        /// view rights hide it too.
        /// </summary>
        public void SetVisibility(bool canView, bool canEdit)
        {
            this.stackView.GetChildByName(UIResources.gbView).Visible = canView;
            this.stackView.GetChildByName(UIResources.gbEditor).Visible = canEdit && canView;
        }

        #endregion
    }
}
