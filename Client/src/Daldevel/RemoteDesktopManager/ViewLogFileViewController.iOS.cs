/*
 * Shows log text read-only in a dialog and exposes three extra buttons through
 * AdditionalDialogControls: Copy puts the text on the clipboard, Clear Log deletes the log file
 * and empties the view, and Open hands the file to FileHelper.RevealInFinder. The four-argument
 * constructor stores the text, file path and two flags; AwakeFromNib then builds the buttons,
 * renames OK to butClose, hides Cancel and fills the text view. The buttons exist only after
 * AwakeFromNib, so reading AdditionalDialogControls earlier yields null entries.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.ViewModels.EntryMenuItems;
using Foundation;
using System;
using System.Collections.Generic;
using System.IO;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ViewLogFileViewController")]
    public class ViewLogFileViewController : BaseViewController
    {
        /// <summary>
        /// Set only by the four-argument constructor; decides once whether Clear Log starts
        /// enabled.
        /// </summary>
        private readonly bool _canClear;
        /// <summary>
        /// Null with the handle or coder constructors; File.Exists(null) is false, so Clear Log
        /// then does nothing.
        /// </summary>
        private readonly string _fileName;
        private readonly bool _scrollToEnd;
        private NSButton btClearLog;
        private NSButton btCopy;
        private NSButton btOpen;

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new NSButton[] { btCopy, btClearLog, btOpen };
            }
        }

        [Export("applicationImage")]
        public NSImage ApplicationImage
        {
            get
            {
                return (NSImage)Daldevel.RemoteDesktopManager.Managers.ImageManager.ApplicationLarge;
            }
        }

        [Export("applicationName")]
        public string ApplicationName
        {
            get
            {
                return Kernel.ApplicationService.ApplicationName;
            }
        }

        /// <summary>
        /// Clear Log does not change Text, so Copy still places the text shown at open on the
        /// clipboard.
        /// </summary>
        public string Text { get; private set; }

        public new ViewLogFileView View
        {
            get
            {
                return (ViewLogFileView)base.View;
            }
        }

        #region Outlets

        [Outlet]
        private RDMTextView tvLog { get; set; }

        private void ReleaseDesignerOutlets()
        {
        }

        #endregion

        #region Constructors

        public ViewLogFileViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ViewLogFileViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Only this constructor sets Text and the flags; the nib ViewLogFileView is looked up in
        /// the main bundle.
        /// </summary>
        public ViewLogFileViewController(string text, string fileName, bool scrollToEnd, bool canClear) : base("ViewLogFileView", NSBundle.MainBundle)
        {
            Text = text;
            _scrollToEnd = scrollToEnd;
            _canClear = canClear;
            _fileName = fileName;
        }
        
        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();


            btCopy = new NSButton
            {
                Title = Properties.UIResources.butCopy,
                BezelStyle = NSBezelStyle.Rounded,
                Bordered = true,
                Font = NSFont.SystemFontOfSize(13),
            };
            btCopy.SetButtonType(NSButtonType.MomentaryPushIn);
            btCopy.Activated += _btCopy_Activated;

            // Enabled is fixed at creation from _canClear and is not changed after a clear.
            btClearLog = new NSButton
            {
                Title = Properties.UIResources.butClearLog,
                Enabled = _canClear,
                BezelStyle = NSBezelStyle.Rounded,
                Bordered = true,
                Font = NSFont.SystemFontOfSize(13),
            };
            btClearLog.SetButtonType(NSButtonType.MomentaryPushIn);
            btClearLog.Activated += _btClearLog_Activated;

            btOpen = new NSButton
            {
                Title = Properties.UIResources.butOpen,
                BezelStyle = NSBezelStyle.Rounded,
                Bordered = true,
                Font = NSFont.SystemFontOfSize(13),
            };
            btOpen.SetButtonType(NSButtonType.MomentaryPushIn);
            btOpen.Activated += _btOpen_Activated;

            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = Properties.UIResources.butClose;
                DialogHost.CancelButton.Hidden = true;
            }

            tvLog.Value = Text;
            tvLog.Editable = false;
            tvLog.HorizontallyResizable = true;
            // An unbounded container with WidthTracksTextView off keeps long lines unwrapped, so
            // the view scrolls sideways instead.
            tvLog.TextContainer.ContainerSize = new CGSize(float.MaxValue, float.MaxValue);
            tvLog.TextContainer.WidthTracksTextView = false;
            tvLog.SelectAll(this);
            if (_scrollToEnd)
            {
                // A zero-length range at Text.Length marks the end: a 500-character log scrolls to
                // offset 500.
                tvLog.ScrollRangeToVisible(new NSRange(Text.Length, 0));
                tvLog.NeedsDisplay = true;
            }
        }

        private void _btCopy_Activated(object sender, EventArgs e)
        {
            var temp = Kernel.ClipboardService.Copy(Text);
        }

        private void _btClearLog_Activated(object sender, EventArgs e)
        {
            // A missing file leaves the displayed text as it is; an exception from File.Delete is
            // not caught here.
            if (File.Exists(_fileName))
            {
                File.Delete(_fileName);

                tvLog.Value = string.Empty;
                tvLog.NeedsDisplay = true;
            }
        }

        private void _btOpen_Activated(object sender, EventArgs e)
        {
            // The path is passed without an existence check.
            FileHelper.RevealInFinder(_fileName);
        }
    }
}
