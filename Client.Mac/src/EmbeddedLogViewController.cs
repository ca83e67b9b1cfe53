/*
 * Backs a log pane loaded from the EmbeddedLog nib. It exposes enabled, font and log to
 * Objective-C under exported key names; enabled always returns false and font always returns Menlo
 * at 12 points.
 */
using AppKit;
using Foundation;
using System;
using Daldevel.RemoteDesktopManager.Services;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("EmbeddedLogViewController")]
    public class EmbeddedLogViewController : BaseViewController
    {
        string _Log = string.Empty;

        #region Constructors
        public EmbeddedLogViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedLogViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the view from the nib named EmbeddedLog in the main bundle.
        /// </summary>
        public EmbeddedLogViewController() : base("EmbeddedLog", NSBundle.MainBundle)
        {
        }
        #endregion

        [Outlet]
        NSTextView tvLog { get; set; }

        //strongly typed view accessor
        public new EmbeddedLogView View
        {
            get
            {
                return (EmbeddedLogView)base.View;
            }
        }

        [Export("enabled")]
        public bool Enabled
        {
            get { return false; }
        }

        [Export("font")]
        public NSFont Font
        {
            get
            {
                return FontHelper.GetFont("Menlo", 12);
            }
        }

        [Export("log")]
        public string Log
        {
            get
            {
                return _Log;
            }

            set
            {
                // The will/did change calls around the assignment notify key-value observers of
                // "log"; without them, observers would not see the new text.
                this.WillChangeValue("log");
                _Log = value;
                this.DidChangeValue("log");
            }
        }
    }
}
