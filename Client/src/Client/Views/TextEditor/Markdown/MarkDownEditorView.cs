/*
 * Markdown editor with a live HTML preview. A notebook holds the WebView preview page at index 0
 * and the builder-defined editor page after it; split mode moves the preview into a paned
 * container beside the editor. Toolbar handlers edit the text buffer by inserting or wrapping
 * Markdown syntax, and text changes refresh the preview both at once and again after 500 ms
 * without further typing. Links clicked in the preview open with xdg-open, followed by a
 * one-second lockout. A maximize button moves the whole control into its own maximized modal
 * window and back.
 */
namespace Client.Views.TextEditor.Markdown;

using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Client.Controls;
using Client.Views.Controls;
using Client.Views.Controls.Editor;
using static Client.Controls.WebView;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using SystemTimer = System.Timers.Timer;

public class MarkDownEditorView : Gtk.Container
{
    [Gtk.Builder.Object] private readonly Gtk.Notebook notebook;
    [Gtk.Builder.Object] private readonly Gtk.Grid gridEditor;
    [Gtk.Builder.Object] private readonly Gtk.Paned splitContainer;
    [Gtk.Builder.Object] private readonly Gtk.Button butMaximizeMinimize;

    /// <summary>
    /// Measures time since the last text change for the delayed preview refresh.
    /// </summary>
    private readonly Stopwatch stopwatch = new();

    private readonly UndoRedoTextView txtView;
    private readonly WebView webView;
    /// <summary>
    /// Non-null while a delayed refresh is pending, so that bursts of typing share one background
    /// task.
    /// </summary>
    private Task? refreshTask;

    /// <summary>
    /// True while the preview sits in the paned container instead of the notebook.
    /// </summary>
    private bool split;

    #region Custom timer

    /// <summary>
    /// One-shot 1000 ms timer that clears navigationLockedOut after a link is opened externally.
    /// </summary>
    private readonly SystemTimer timer;
    private bool navigationLockedOut;

    #endregion

    #region Full screen

    /// <summary>
    /// The container the view came from before being moved into the maximize window; the view is
    /// re-added to it on restore.
    /// </summary>
    private Gtk.Container? originalParent;

    #endregion

    public MarkDownEditorView()
        : this(Client.Helpers.BuilderHelper.CreateBuilder())
    { }

    private MarkDownEditorView(Gtk.Builder builder)
        : base(builder.GetRawOwnedObject("MarkDownEditorView"))
    {
        builder.Autoconnect(this);
        Client.Helpers.BuilderHelper.Translate(this);
        Client.Helpers.BuilderHelper.Translate(this.gridEditor);

        this.txtView = new UndoRedoTextView(builder.GetRawOwnedObject("txtView"));
        
        this.webView = new WebView(false)
        {
            Visible = true, Sensitive = true, Expand = true
        };
        this.webView.OnDecidePolicyHandler += this.WebViewOnOnDecidePolicyHandler;

        // The preview is rendered once before its page is inserted at index 0, which pushes the
        // editor page to index 1. Later code relies on that order.
        this.RefreshWebView();
        var index = this.notebook.InsertPage(this.webView, new Gtk.Label(UIResources.lblView), 0);
        this.notebook.CurrentPage = index;

        this.timer = new SystemTimer(1000) { AutoReset = false };
        // Elapsed runs on a timer thread; it only resets a flag.
        this.timer.Elapsed += (_, _) => { this.navigationLockedOut = false; };
    }

    public string Text
    {
        get => this.txtView.Buffer.Text;
        set => this.txtView.Buffer.Text = value;
    }

    /// <summary>
    /// Shows every page of the notebook, the preview and the editor.
    /// </summary>
    public void ShowAllTabs() => this.notebook.ShowAll();

    /// <summary>
    /// Removes index 1, the editor page, leaving only the preview.
    /// </summary>
    public void SetViewOnlyMode()
    {
        this.Sensitive = true;
        this.notebook.RemovePage(1);
    }

    /// <summary>
    /// Uses the first handbook style sheet of the root connection, or an empty string when there is
    /// none.
    /// </summary>
    private string GetStyle()
    {
        string style = string.Empty;
        if (RootConnectionManager.RootConnection.Root.HandbookStyleSheets is not null &&
            RootConnectionManager.RootConnection.Root.HandbookStyleSheets.Length > 0)
        {
            style = RootConnectionManager.RootConnection.Root.HandbookStyleSheets[0].Data;
        }

        return style;
    }

    private void InsertAtBeginningOfMultipleLines(string text)
    {
        Gtk.TextBuffer buffer = this.txtView.Buffer;

        int numberOfLines = 0;
        int startLine = 0;
        if (buffer.HasSelection)
        {
            buffer.GetSelectionBounds(out var start, out var end);
            numberOfLines = end.Line - start.Line;
            startLine = start.Line;

            for (int i = 0; i <= numberOfLines; i++)
            {
                var it = buffer.GetIterAtLine(startLine + i);
                // Moves the iterator back by its offset within the line, so the insert lands at
                // column 0.
                it.BackwardChars(it.LineOffset);
                buffer.InsertMarkup(ref it, text);
            }
        }
        else
        {
            this.InsertTextAtBeginningOfLine(text);
        }
    }

    private void InsertTextAtBeginningOfLine(string text)
    {
        Gtk.TextBuffer buffer = this.txtView.Buffer;
        var iter = buffer.GetIterAtOffset(buffer.CursorPosition);
        iter.BackwardChars(iter.LineOffset);
        buffer.InsertMarkup(ref iter, text);
    }

    /// <summary>
    /// Empty text is ignored so no empty insert reaches the buffer.
    /// </summary>
    private void InsertTextAtCursor(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        Gtk.TextBuffer buffer = this.txtView.Buffer;
        var iter = buffer.GetIterAtOffset(buffer.CursorPosition);
        buffer.InsertMarkup(ref iter, text);
    }

    private void OnButBold(object? sender, EventArgs e)
    {
        this.SurroundSelectedText("**", "**");
    }

    private void OnButBulletedList(object? sender, EventArgs e)
    {
        this.InsertAtBeginningOfMultipleLines("* ");
    }

    /// <summary>
    /// The code fence opens with the chosen language and a CRLF. Nothing is inserted if the dialog
    /// is not confirmed with OK. The dialog is disposed either way.
    /// </summary>
    private void OnButCode(object? sender, EventArgs e)
    {
        MarkdownLanguageSelectionView dialog = new MarkdownLanguageSelectionView();

        if (dialog.Run() == (int)Gtk.ResponseType.Ok)
        {
            this.SurroundSelectedText("```" + dialog.SelectedLanguage + "\r\n", "```");
        }

        dialog.Dispose();
    }

    private void OnButHeader(object? sender, EventArgs e)
    {
        this.InsertTextAtBeginningOfLine("# ");
    }

    private void OnButHorizontalLine(object? sender, EventArgs e)
    {
        this.InsertTextAtCursor("---");
    }

    private void OnButItalic(object? sender, EventArgs e)
    {
        this.SurroundSelectedText("*", "*");
    }

    private void OnButLink(object? sender, EventArgs e)
    {
        this.SurroundSelectedText("[", "](http://)");
    }

    /// <summary>
    /// Toggles fullscreen editing and also serves as the DeleteEvent handler of the maximize
    /// window, so closing that window restores the view. When the parent is a window, the view is
    /// put back into originalParent and that window is disposed. Otherwise a maximized modal window
    /// is created, registered with UIManager, and the view is moved into it.
    /// </summary>
    private void OnButMaximize(object? sender, EventArgs e)
    {
        if (this.Parent is Gtk.Window w)
        {
            w.DeleteEvent -= this.OnButMaximize;
            w.Remove(this);

            this.butMaximizeMinimize.TooltipText = UIResources.mnuMaximize;
            if (this.butMaximizeMinimize.Child is Gtk.Image imageMinimize)
            {
                imageMinimize.Pixbuf = ImageResources.RibbonFullscreenSmall;
            }

            this.originalParent?.Add(this);
            UIManager.UnregisterModalWindow();

            w.Dispose();
        }
        else
        {
            w = new Gtk.Window(this.Toplevel is Gtk.Window window ? window.Title : string.Empty!)
            {
                Modal = true,
                TransientFor = UIManager.GetCurrentModalWindow(),
                Visible = true,
                Sensitive = true,
                Deletable = true,
                Resizable = true
            };

            w.DeleteEvent += this.OnButMaximize;
            UIManager.RegisterModalWindow(w);

            w.Maximize();
            // The parent is recorded before removal; it must be a container for the restore path
            // to re-add the view.
            this.originalParent = (this.Parent as Gtk.Container)!;
            this.originalParent.Remove(this);

            this.butMaximizeMinimize.TooltipText = UIResources.mnuMinimize;
            if (this.butMaximizeMinimize.Child is Gtk.Image imageMaximize)
            {
                imageMaximize.Pixbuf = ImageResources.RibbonExitFullscreenSmall;
            }

            w.Add(this);
            w.Show();
        }
    }

    private void OnButNumberedList(object? sender, EventArgs e)
    {
        this.InsertAtBeginningOfMultipleLines("1. ");
    }

    private void OnButQuote(object? sender, EventArgs e)
    {
        this.InsertAtBeginningOfMultipleLines("> ");
    }

    /// <summary>
    /// Moves the preview between the notebook and the paned container depending on the toggle
    /// state. Tabs are hidden while split, since only the editor page remains.
    /// </summary>
    private void OnButSplit(object? sender, EventArgs e)
    {
        if (sender is not Gtk.ToggleButton button)
        {
            return;
        }

        this.split = button.Active;

        if (this.split)
        {
            // Add the preview control
            this.notebook.RemovePage(0);

            this.splitContainer.Add2(this.webView);
            this.splitContainer.Child2.Visible = true;
        }
        else
        {
            // remove preview control
            this.splitContainer.Remove(this.webView);

            this.notebook.InsertPage(this.webView, new Gtk.Label(UIResources.lblView), 0);
            // After reinserting the preview at index 0, page 1 is selected so the editor stays in
            // view.
            this.notebook.CurrentPage = 1;
        }

        this.notebook.ShowTabs = !this.split;

        this.RefreshWebView();
    }

    private void OnButUnderline(object? sender, EventArgs e)
    {
        this.SurroundSelectedText("<u>", "</u>");
    }

    private void OnButUndo(object? sender, EventArgs e)
    {
        this.txtView.Undo();
    }

    /// <summary>
    /// The preview is refreshed at once, then the stopwatch restarts on every change. A single
    /// background task polls every 10 ms until 500 ms pass with no further change, then refreshes
    /// again on the UI thread and clears refreshTask.
    /// </summary>
    private void OnTextChanged(object? sender, EventArgs args)
    {
        this.RefreshWebView();

        this.stopwatch.Reset();
        this.stopwatch.Start();

        if (this.refreshTask is not null)
        {
            return;
        }

        this.refreshTask = Task.Run(() =>
        {
            while (this.stopwatch.ElapsedMilliseconds < 500)
            {
                Task.Delay(10).Wait();
            }

            ThreadManager.Invoke(this.RefreshWebView, false, false);
            this.stopwatch.Stop();
            this.refreshTask = null;
        });
    }

    private void RefreshWebView()
    {
        // The null-conditional covers the constructor call made before txtView is assigned only by
        // falling back to an empty string once the buffer is missing.
        this.webView.LoadHtml(MarkdownHelper.GenerateMarkdown(this.txtView?.Buffer.Text ?? string.Empty, this.GetStyle(), false));
    }

    /// <summary>
    /// With a selection, the text is replaced by val1 + selection + val2; for example, "word" with
    /// "**" becomes "**word**". Without one, both markers are inserted at the cursor with nothing
    /// between them.
    /// </summary>
    private void SurroundSelectedText(string val1, string val2)
    {
        if (!this.txtView.Buffer.HasSelection)
        {
            this.txtView.Buffer.InsertAtCursor(val1 + val2);
        }
        else
        {
            this.txtView.Buffer.GetSelectionBounds(out var start, out var end);
            string selection = this.txtView.Buffer.GetText(start, end, true);
            this.txtView.Buffer.Delete(ref start, ref end);
            this.txtView.Buffer.Insert(ref start, val1 + selection + val2);
        }
    }

    /// <summary>
    /// Response decisions reload the generated HTML and return false. Every other path returns
    /// true: during the lockout, for empty or about:blank URIs, and for URIs that are not absolute
    /// http or https. Only an absolute http or https URI is handed to xdg-open, which then starts
    /// the one-second lockout.
    /// </summary>
    private bool WebViewOnOnDecidePolicyHandler(nint view, nint decision, WebKitPolicyDecisionType type)
    {
        if (type == WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_RESPONSE)
        {
            this.webView.LoadHtml(MarkdownHelper.GenerateMarkdown(this.txtView?.Buffer.Text ?? string.Empty, this.GetStyle(), false));
            return false;
        }

        if (this.navigationLockedOut)
        {
            return true;
        }

        string uriString = GetDecisionUri(decision);
        if (string.IsNullOrEmpty(uriString) || uriString.Equals("about:blank"))
        {
            return true;
        }

        if (!Uri.TryCreate(uriString, UriKind.Absolute, out var uri) ||
            (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
        {
            return true;
        }

        Process.Start("xdg-open", new[] { uri.OriginalString });

        if (this.timer is not null)
        {
            this.navigationLockedOut = true;
            this.timer.Start();
        }

        return true;
    }
}
