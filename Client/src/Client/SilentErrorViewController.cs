/*
 * Shows an error message as formatted text in a dialog whose Cancel button is hidden. The
 * constructor wraps the message in a small HTML page. AwakeFromNib turns that page into an
 * attributed string and writes it into the text view. The nested text view class refuses first
 * responder.
 */
using System;
using AppKit;
using Foundation;

namespace Client
{
	[Register ("SilentErrorViewController")]
	public partial class SilentErrorViewController : BaseViewController
    {
        private readonly string _message;

		public SilentErrorViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SilentErrorViewController (NSCoder coder) : base (coder)
		{
        }

        public SilentErrorViewController(string message) : base("SilentErrorView", NSBundle.MainBundle)
        {
            // The message goes into the body as HTML; the meta tag declares UTF-8 and the body
            // style sets 12px text.
            _message = $@"<html><head><meta charset=""utf-8""></head><body style=""font-size: 12px;"">{message}</body></html>";
        }

		new public SilentErrorView View {
			get { return (SilentErrorView)base.View; }
        }

        [Register("SilentErrorTextView")]
        private class SilentErrorTextView : NSTextView
        {
            public SilentErrorTextView()
            {
            }

            public SilentErrorTextView(NSCoder coder) : base(coder)
            {
            }

            public SilentErrorTextView(CoreGraphics.CGRect frameRect) : base(frameRect)
            {
            }

            public SilentErrorTextView(CoreGraphics.CGRect frameRect, NSTextContainer container) : base(frameRect, container)
            {
            }

            protected internal SilentErrorTextView(IntPtr handle) : base(handle)
            {
            }

            protected SilentErrorTextView(NSObjectFlag flag) : base(flag)
            {
            }

            /// <summary>
            /// Returning false keeps this text view from taking keyboard focus.
            /// </summary>
            public override bool AcceptsFirstResponder()
            {
                return false;
            }
        }
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // DialogHost may be null when the view is not hosted in a dialog; otherwise its Cancel
            // button is hidden.
            if (DialogHost != null)
            {
                DialogHost.CancelButton.Hidden = true;
            }

            // Editing is switched on only while the text storage is replaced and switched off
            // again afterwards, leaving the text read-only.
            messageTextView.Editable = true;
            NSDictionary documentAttributes;
            var formattedMessage = NSAttributedString.CreateWithHTML(NSData.FromString(_message), out documentAttributes);
            messageTextView.TextStorage.SetString(formattedMessage);
            messageTextView.Editable = false;
        }
    }
}
