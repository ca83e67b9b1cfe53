/*
 * Shows text read-only inside an embedded connection view, as plain or rich text. Each constructor
 * stores the text in a property that sends key-value change notifications and records which kind
 * of text it received. LoadView then builds a scrolling NSTextView and binds it to the matching
 * text property and to the editable flag.
 */
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedTextViewController : BaseEmbeddedViewController
    {
        private NSAttributedString attributedText;
        private bool isEditable;
        /// <summary>
        /// Set only by the constructors; LoadView reads it to choose which text property to bind.
        /// </summary>
        private bool isRichText;
        private string simpleText;

        [Export("attributedText")]
        NSAttributedString AttributedText
        {
            get { return this.attributedText; }
            // The change notifications let the bound text view pick up later assignments.
            set { this.WillChangeValue("attributedText"); this.attributedText = value; this.DidChangeValue("attributedText"); }
        }

        [Export("isEditable")]
        bool IsEditable
        {
            get { return this.isEditable; }
            set { this.WillChangeValue("isEditable"); this.isEditable = value; this.DidChangeValue("isEditable"); }
        }

        [Export("simpleText")]
        string SimpleText
        {
            get { return this.simpleText; }
            set { this.WillChangeValue("simpleText"); this.simpleText = value; this.DidChangeValue("simpleText"); }
        }

        /// <summary>
        /// Plain-text variant: binds the view's string.
        /// </summary>
        public EmbeddedTextViewController(EmbeddedConnectionResult embeddedConnectionResult, string text) : base(embeddedConnectionResult, null)
        {
            SimpleText = text;
            IsEditable = false;
            this.isRichText = false;
        }

        /// <summary>
        /// Rich-text variant: binds the view's attributed string.
        /// </summary>
        public EmbeddedTextViewController(EmbeddedConnectionResult embeddedConnectionResult, NSAttributedString text) : base(embeddedConnectionResult, null)
        {
            AttributedText = text;
            IsEditable = false;
            this.isRichText = true;
        }

        public override void LoadView()
        {
            // The root view is built in code, not loaded from a nib; the scroll view and text view
            // copy its frame and stretch with it.
            View = new BaseView();

            var scrollarea = new NSScrollView
            {
                Frame = View.Frame,
                AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable,
                HasVerticalScroller = true
            };

            var textView = new NSTextView
            {
                Frame = View.Frame,
                AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable,
            };

            // Only the property filled by the constructor holds text, so the binding has to follow
            // isRichText.
            if (isRichText)
            {
                textView.RichText = true;
                textView.Bind("attributedString".ToNSString(), this, "attributedText", null);
            }
            else
            {
                textView.RichText = false;
                textView.Bind("string".ToNSString(), this, "simpleText", null);
            }
          
            // Both constructors leave IsEditable false, so the text stays read-only unless that
            // property is changed later.
            textView.Bind("editable".ToNSString(), this, "isEditable", null);
            scrollarea.DocumentView = textView;

            View.AddSubview(scrollarea);
        }
    }
}
