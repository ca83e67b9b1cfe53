/*
 * SilentErrorViewController is loaded from the SilentError nib and shows a read-only message
 * inside a dialog whose cancel button is hidden. The string constructor formats the message into a
 * template, and AwakeFromNib then writes that text into the outlet text view. The nested
 * SilentErrorTextView refuses first-responder status, so the message cannot take keyboard focus.
 */
using System;
using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Controls;

namespace Client
{
    [Register ("SilentErrorViewController")]
    public class SilentErrorViewController : BaseViewController
    {
        /// <summary>
        /// Set only by the string constructor; the handle and coder constructors leave it null, and
        /// then AwakeFromNib writes null into the text view.
        /// </summary>
        private readonly string messageString;

        #region Constructors
        public SilentErrorViewController(IntPtr handle) : base(handle)
		{ }

		[Export("initWithCoder:")]
		public SilentErrorViewController(NSCoder coder) : base(coder)
		{ }

		public SilentErrorViewController(string message) : base(StringConstant.NibSilentError, NSBundle.MainBundle)
		{
            // The caller's message becomes the format argument of the
            // FormatSilentParagraphWithSite template.
            messageString = string.Format(global::Daldevel.RemoteDesktopManager.Properties.StringConstant.FormatSilentParagraphWithSite, message);
        }
        #endregion

        /// <summary>
        /// The cast throws InvalidCastException if the nib's root view is not a SilentErrorView.
        /// </summary>
        public new SilentErrorView View { get { return (SilentErrorView)base.View; } }

        #region Cocoa things
        #region Outlets
        [Outlet]
        NSTextView messageTextView { get; set; }
        #endregion

        /// <summary>
        /// The null check makes repeated calls harmless, because the outlet is cleared after its
        /// first disposal.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (messageTextView != null)
            {
                messageTextView.Dispose();
                messageTextView = null;
            }
        }
        #endregion

        #region Methods
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            // When the controller is not hosted in a dialog, DialogHost is null and the cancel
            // button is left alone.
            if (DialogHost != null)
                DialogHost.CancelButton.Hidden = true;

            // The view is editable only around the assignment and is locked again straight after,
            // so the user always sees a read-only message.
            messageTextView.Editable = true;
            messageTextView.Value = messageString;
            messageTextView.Editable = false;
        }
        #endregion

        [global::Foundation.Register ("SilentErrorTextView")]
        private class SilentErrorTextView : global::AppKit.NSTextView
        {
            public SilentErrorTextView () : base ()
            {
            }

            public SilentErrorTextView (global::Foundation.NSCoder coder) : base (coder)
            {
            }

            public SilentErrorTextView (global::CoreGraphics.CGRect frameRect) : base (frameRect)
            {
            }

            public SilentErrorTextView (global::CoreGraphics.CGRect frameRect, global::AppKit.NSTextContainer container) : base (frameRect, container)
            {
            }

            protected internal SilentErrorTextView (IntPtr handle) : base (handle)
            {
            }

            protected SilentErrorTextView (global::Foundation.NSObjectFlag t) : base (t)
            {
            }

            /// <summary>
            /// Returning false keeps the text view from taking keyboard focus or a selection caret.
            /// </summary>
            public override bool AcceptsFirstResponder()
            {
                return false;
            }
        }
    }
}
