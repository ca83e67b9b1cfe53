/*
 * Shows a log text read-only in a dialog and adds Copy, Clear Log and Open buttons to the dialog's
 * controls. The constructor stores the text, the file path and two flags. AwakeFromNib then builds
 * the buttons, relabels the host dialog and fills the text view, so AdditionalDialogControls holds
 * null entries until that has run. Clear deletes the file at the stored path and empties the view,
 * and Open reveals that path in Finder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Controls;
using Client;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ViewLogFileViewController")]
    public class ViewLogFileViewController : BaseViewController
    {
        /// <summary>
        /// Sets whether the Clear button starts enabled; the click handler itself does not check
        /// it.
        /// </summary>
        private readonly bool _canClear;
        /// <summary>
        /// Path used by both Clear, which deletes the file, and Open, which reveals it in Finder.
        /// </summary>
        private readonly string          _fileName;
        /// <summary>
        /// When true, AwakeFromNib scrolls the view to the end of Text.
        /// </summary>
        private readonly bool _scrollToEnd;
        private NSButton _btnCopy;
        private NSButton _btnClear;
        private NSButton _btnOpen;

        public ViewLogFileViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ViewLogFileViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// The text shown is taken as given and is not read from fileName.
        /// </summary>
        public ViewLogFileViewController(string text, string fileName, bool scrollToEnd, bool canClear) 
            : base("ViewLogFileViewController", Foundation.NSBundle.MainBundle)
        {
            Text = text;
            _scrollToEnd = scrollToEnd;
            _canClear = canClear;
            _fileName = fileName;
        }

        [Outlet] private RDMTextView tvLog { get; set; }

        private void ReleaseDesignerOutlets()
        {
        }

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            // The buttons are created in AwakeFromNib, so before it runs this array holds three
            // nulls.
            get => new NSButton[] { this._btnCopy, _btnClear, _btnOpen };
        }

        [Export("applicationImage")]
        public NSImage ApplicationImage => ImageManager.ApplicationLarge.ToNSImage();

        [Export("applicationName")]
        public string ApplicationName => ApplicationService.ApplicationName;

        public string Text { get; private set; }

        new public ViewLogFileView View => (ViewLogFileView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            _btnCopy = new NSButton
            {
                Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butCopy,
                BezelStyle = NSBezelStyle.Rounded,
                Bordered = true,
                Font = NSFont.SystemFontOfSize(13)
            };
            this._btnCopy.SetButtonType(NSButtonType.MomentaryPushIn);
            // Copies the Text given to the constructor, which stays the same even after Clear
            // empties the view.
            this._btnCopy.Activated += (sender, e) =>
            {
                var result = ClipboardService.Copy(this.Text);
            };
            
            this._btnClear = new NSButton()
            {
                Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butClearLog,
                Enabled = this._canClear,
                BezelStyle = NSBezelStyle.Rounded,
                Bordered = true,
                Font = NSFont.SystemFontOfSize(13)
            };
            this._btnClear.SetButtonType(NSButtonType.MomentaryPushIn);
            this._btnClear.Activated += (sender, e) =>
            {
                // Nothing happens if the file is already gone, so the view keeps showing the old
                // text.
                if (!File.Exists(this._fileName))
                {
                    return;
                }

                File.Delete(this._fileName);
                // Only the view is emptied; Text keeps the old content, and Copy still uses it.
                this.tvLog.Value = string.Empty;
                this.tvLog.NeedsDisplay = true;
            };

            this._btnOpen = new NSButton
            {
                Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butOpen,
                BezelStyle = NSBezelStyle.Rounded,
                Bordered = true,
                Font = NSFont.SystemFontOfSize(13)
            };
            this._btnOpen.SetButtonType(NSButtonType.MomentaryPushIn);
            this._btnOpen.Activated += (sender, e) =>
            {
                FileHelper.RevealInFinder(this._fileName);
            };

            // Only when hosted in a dialog: OK is relabelled Close and Cancel is hidden.
            if (this.DialogHost != null)
            {
                this.DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butClose;
                this.DialogHost.CancelButton.Hidden = true;
            }

            this.tvLog.Value = this.Text;
            this.tvLog.Editable = false;
            this.tvLog.HorizontallyResizable = true;
            // An unbounded container with WidthTracksTextView off keeps long log lines unwrapped,
            // so the view scrolls horizontally instead.
            this.tvLog.TextContainer.ContainerSize = new CGSize(float.MaxValue, float.MaxValue);
            this.tvLog.TextContainer.WidthTracksTextView = false;
            this.tvLog.SelectAll(this);

            if (this._scrollToEnd)
            {
                // A zero-length range at Text.Length sits after the last character, so the view
                // scrolls to the bottom.
                this.tvLog.ScrollRangeToVisible(new NSRange(this.Text.Length,0));
                this.tvLog.NeedsDisplay = true;
            }
        }
    }
}
