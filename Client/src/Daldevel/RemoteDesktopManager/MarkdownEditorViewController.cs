/*
 * Runs a Markdown editor: a text view whose key-value observed text drives a debounced HTML
 * re-render into web view previews, toolbar actions that wrap the selection or prefix whole lines
 * with Markdown syntax, a toggle for the second split pane, and a button that moves the view into
 * its own full-screen modal window and back. Each text assignment restarts a shared stopwatch, and
 * one background task waits until 500 ms pass without a restart before rendering on the main
 * thread. The window and modalReturn fields are shared with WindowDelegate, which puts the view
 * back into its old superview when the window closes.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Interface;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Properties;
using WebKit;
using Daldevel.RemoteDesktopManager.Utils;
using Client;


namespace Daldevel.RemoteDesktopManager
{
    public partial class MarkdownEditorViewController : BaseViewController
    {
        #region Fields
        [Outlet]
        private NSButton butMaximize { get; set; }

        [Outlet]
        private NSSplitView splitview { get; set; }

        [Outlet]
        private NSTextView txtEditor { get; set; }

        [Outlet]
        private WebView wbPreview { get; set; }

        [Outlet]
        private WebView wbSideBySide { get; set; }

        /// <summary>
        /// Holds the result of the last RunModalForWindow call. WindowDelegate passes this value to
        /// StopModalWithCode.
        /// </summary>
        private nint modalReturn;
        /// <summary>
        /// Non-null only while the view is maximized. butMaximizeClick uses it to choose between
        /// opening and closing, and WindowDelegate clears it on close.
        /// </summary>
        private NSWindow window;

        /// <summary>
        /// Null when no render is pending. The task clears it itself just before it dispatches the
        /// render.
        /// </summary>
        private Task updateTask;
        /// <summary>
        /// Starts false, so ViewDidLoad hides the second pane.
        /// </summary>
        private bool splitViewVisible;
        private string text;
        private readonly Stopwatch updateTaskWatch = new Stopwatch();
        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public MarkdownEditorViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public MarkdownEditorViewController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public MarkdownEditorViewController() : base("MarkdownEditorViewController", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties
        private string butMaximizeToolTip;

        [Export("butMaximizeToolTip")]
        public string ButMaximizeToolTip
        {
            get => this.butMaximizeToolTip;
            // WillChangeValue and DidChangeValue wrap the assignment so that bindings to the
            // tooltip key see the new value.
            set
            {
                WillChangeValue("butMaximizeToolTip");
                this.butMaximizeToolTip = value;
                DidChangeValue("butMaximizeToolTip");
            }
        }

        public string Text
        {
            get => this.TextValue;
            set => this.TextValue = value;
        }

        public Action TextChanged { get; set; }

        [Export("textValue")]
        private string TextValue
        {
            get => this.text;
            // TextChanged fires on every assignment, but the render is debounced. For edits at 0,
            // 300 and 700 ms, the first edit starts the task, and each later edit resets the
            // watch. The watch first reaches 500 at about 1200 ms, so only one render happens.
            set
            {
                WillChangeValue("textValue");
                this.text = value;
                if (this.TextChanged != null)
                {
                    this.TextChanged();
                }

                this.updateTaskWatch.Reset();
                this.updateTaskWatch.Start();
                // Only one waiting task exists at a time. An assignment made while it runs only
                // resets the watch.
                if (this.updateTask == null)
                {
                    this.updateTask = Task.Run(() =>
                    {
                        while (this.updateTaskWatch.ElapsedMilliseconds < 500)
                        {
                            // The watch is polled every 10 ms, so the render lands 500 to 510 ms
                            // after the last edit.
                            Task.Delay(10).Wait();
                        }

                        this.updateTaskWatch.Stop();
                        // The field is cleared before dispatch, so an edit that arrives after this
                        // point starts a new task.
                        this.updateTask = null;
                        // OnTextChanged loads web views, so it is marshalled to the main thread.
                        NSApplication.SharedApplication.InvokeOnMainThread(() => { this.OnTextChanged(); });
                    });
                }

                DidChangeValue("textValue");
            }
        }

        /// <summary>
        /// Casts the base view and throws InvalidCastException if the loaded view is of another
        /// type.
        /// </summary>
        public new MarkdownEditorView View => (MarkdownEditorView)base.View;
        #endregion

        #region Base Class Override Methods

        public override void ViewDidLoad()
        {
            // The delegate is installed before ToggleSplitView so that the initially hidden pane
            // also hides and disables its divider.
            this.splitview.Delegate = new SplitViewDelegate();
            this.ButMaximizeToolTip = UIResources.mnuMaximize;
            this.ToggleSplitView();
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Uses the first handbook stylesheet of the root connection when one exists, and ignores
        /// the rest. Otherwise it concatenates two bundled CSS resources.
        /// </summary>
        private string GetCurrentStyle()
        {
            string style1 = string.Empty;

            if (RootConnectionManager.RootConnection.Root.HandbookStyleSheets == null || RootConnectionManager.RootConnection.Root.HandbookStyleSheets.Length == 0)
            {
                style1 = MarkdownHelper.GetResourceContent("native-mac-default.css");
                style1 += MarkdownHelper.GetResourceContent("native-mac-highlight-github.css");
            }
            else
            {
                style1 = RootConnectionManager.RootConnection.Root.HandbookStyleSheets[0].Data;
            }

            return style1;
        }

        partial void butBoldClick(NSObject sender)
        {
            this.FormatText("**", "**");
        }

        partial void butBulletedListClick(NSObject sender)
        {
            this.AddListItem("- ");
        }

        partial void butCodeClick(NSObject sender)
        {
            // This local shadows the window field and holds the language picker, not a window.
            var window = new MarkdownLanguageSelectionViewController();
            var r = DialogHelper.RunSheetForController(window);

            if (r != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            
            // Example: language "csharp" with selection "x" gives "```csharp\nx```". The closing
            // fence follows the text directly.
            this.FormatText("```" + window.SelectedLanguage + "\n", "```");
        }

        partial void butHeaderClick(NSObject sender)
        {
            this.AddListItem("## ");
        }

        partial void butHorizontalLineClick(NSObject sender)
        {
            this.AddTextAtSelectionPosition("\n***\n");
        }

        partial void butItalicClick(NSObject sender)
        {
            this.FormatText("*", "*");
        }

        partial void butLinkClick(NSObject sender)
        {
            this.FormatText("[", "](http://)");
        }

        partial void butMaximizeClick(NSObject sender)
        {
            if (this.window != null)
            {
                // Closing fires WindowDelegate.WillClose, which stops the modal loop opened by the
                // earlier click. That earlier call then resumes after RunModalForWindow.
                this.window.Close();
                this.butMaximize.Image = Managers.ImageResources.RibbonFullscreenLarge;
                this.ButMaximizeToolTip = UIResources.mnuMaximize;
                return;
            }

            NSView superView = this.View.Superview;
            this.window = new NSWindow();
            // WindowDelegate records View.Superview in its constructor, so it must be created
            // before RemoveFromSuperview detaches the view.
            this.window.Delegate = new WindowDelegate(this);
            this.View.RemoveFromSuperview();
            this.window.ContentView = this.View;
            this.window.StyleMask = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Resizable;
            // VisibleFrame excludes the menu bar and Dock.
            this.window.SetFrame(NSScreen.MainScreen.VisibleFrame, true, true);
            this.butMaximize.Image = Managers.ImageResources.RibbonExitFullscreenLarge;
            this.ButMaximizeToolTip = UIResources.mnuMinimize;

            // Blocks until WindowDelegate.WillClose calls StopModalWithCode.
            this.modalReturn = NSApplication.SharedApplication.RunModalForWindow(this.window);
            this.butMaximize.Image = Managers.ImageResources.RibbonFullscreenLarge;
            this.ButMaximizeToolTip = UIResources.mnuMaximize;
        }

        partial void butNumberedListClick(NSObject sender)
        {
            this.AddListItem("1. ");
        }

        partial void butQuoteClick(NSObject sender)
        {
            this.AddListItem(">");
        }

        partial void butSplitClick(NSObject sender)
        {
            this.ToggleSplitViewClick();
        }

        partial void butUnderlineClick(NSObject sender)
        {
            this.FormatText("++", "++");
        }

        /// <summary>
        /// Expands the selection to whole lines, then puts the prefix at the start and after every
        /// newline inside. Example with "- " on "a\nb\n": the newline step gives "a\n- b\n- ", the
        /// trailing prefix is trimmed to "a\n- b\n", and the result is "- a\n- b\n".
        /// </summary>
        private void AddListItem(string listType)
        {
            NSRange range = this.txtEditor.SelectedRange;
            NSString s = new NSString(this.txtEditor.String);
            NSRange range2 = s.LineRangeForRange(range);
            string text = s.ToString().Substring((int)range2.Location, (int)range2.Length).Replace("\n", "\n" + listType);

            if (text.EndsWith("\n" + listType))
            {
                // TrimEnd removes any trailing run of the prefix's characters, not just one copy
                // of the prefix.
                text = text.TrimEnd(listType.ToCharArray());
            }

            text = listType + text;
            // Rebuilds the full string with the line range replaced and assigns it as the editor's
            // whole value.
            this.txtEditor.Value = s.Replace(range2, new NSString(text));
        }

        /// <summary>
        /// When replaceRange is null, the text replaces the current selection, or is inserted at
        /// the caret if nothing is selected.
        /// </summary>
        private void AddTextAtSelectionPosition(string text, NSRange? replaceRange = null)
        {
            if (replaceRange != null)
            {
                this.txtEditor.Replace((NSRange)replaceRange, text);
                return;
            }

            this.txtEditor.Replace(this.txtEditor.SelectedRange, text);
        }

        private void UpdatePreview(String html)
        {
            // Feeds only the side-by-side pane. wbPreview is loaded separately in OnTextChanged.
            this.wbSideBySide.MainFrame.LoadHtmlString(html, null);
        }

        private void OnTextChanged()
        {
            // Renders from the editor's current value, not from the text field.
            string html = MarkdownHelper.GenerateMarkdown(this.txtEditor.Value, GetCurrentStyle());
            this.wbPreview.MainFrame.LoadHtmlString(html, null);
            if (this.splitViewVisible)
            {
                UpdatePreview(html);
            }
        }

        private void FormatText(string startTag, string endTag)
        {
            NSRange range = this.txtEditor.SelectedRange;
            // Both NSRange and .NET strings count UTF-16 units, so the indices line up.
            string text = this.txtEditor.String.Substring((int)range.Location, (int)range.Length);
            // Example: "word" with "**" becomes "**word**". An empty selection inserts "****" at
            // the caret.
            this.txtEditor.Replace(range, startTag + text + endTag);
        }

        private void ToggleSplitViewClick()
        {
            this.splitViewVisible = !this.splitViewVisible;
            this.ToggleSplitView();
        }

        /// <summary>
        /// Shows or hides subview 1 and puts the divider at 200 when shown. It then re-renders so a
        /// newly shown pane gets current HTML, and AdjustSubviews resizes the remaining panes.
        /// </summary>
        private void ToggleSplitView()
        {
            if (this.splitViewVisible)
            {
                this.splitview.Subviews[1].Hidden = false;
                this.splitview.SetPositionOfDivider(200, 0);
            }
            else
            {
                this.splitview.Subviews[1].Hidden = true;
            }

            this.OnTextChanged();
            this.splitview.AdjustSubviews();
        }
        #endregion

        #region Nested Types and Delegates
        /// <summary>
        /// While subview 1 is hidden, the divider has an empty drag area and is hidden.
        /// </summary>
        private class SplitViewDelegate : NSSplitViewDelegate
        {
            public SplitViewDelegate()
            {
            }

            public override CGRect GetEffectiveRect(NSSplitView splitView, CGRect proposedEffectiveRect, CGRect drawnRect, nint dividerIndex)
            {
                if (splitView.Subviews[1].Hidden)
                {
                    return CGRect.Empty;
                }

                return proposedEffectiveRect;
            }

            public override bool ShouldHideDivider(NSSplitView splitView, nint dividerIndex)
            {
                if (splitView.Subviews[1].Hidden)
                {
                    return true;
                }

                return false;
            }
        }

        private class WindowDelegate : NSWindowDelegate
        {
            private readonly MarkdownEditorViewController controller;
            /// <summary>
            /// The superview that the view is returned to when the window closes.
            /// </summary>
            private readonly NSView toView;
            public WindowDelegate(MarkdownEditorViewController controller)
            {
                this.controller = controller;
                this.toView = this.controller.View.Superview;
            }

            public override void WillClose(NSNotification notification)
            {
                // ContentView is read before the window field is cleared.
                var view = this.controller.window.ContentView;
                NSApplication.SharedApplication.StopModalWithCode(this.controller.modalReturn);

                this.controller.window = null;

                // Switches the view to Auto Layout. The four constraints below pin every edge to
                // toView with multiplier 1 and offset 0, so the view fills its former superview.
                view.TranslatesAutoresizingMaskIntoConstraints = false;
                view.RemoveFromSuperview();
                this.toView.AddSubview(view);

                this.toView.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this.toView, NSLayoutAttribute.Leading, 1, 0));
                this.toView.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this.toView, NSLayoutAttribute.Trailing, 1, 0));
                this.toView.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.toView, NSLayoutAttribute.Bottom, 1, 0));
                this.toView.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.toView, NSLayoutAttribute.Top, 1, 0));
            }
        }
        #endregion
    }
}
