/*
 * Shows text, plain or attributed, in a scrolling NSTextView built in code. Each constructor
 * stores the text in an exported, key-value observable property and records whether it is rich.
 * LoadView then uses Cocoa bindings to tie the text view to either attributedText or simpleText,
 * and to isEditable.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public class EmbeddedTextViewController : BaseEmbeddedViewController
	{
		NSAttributedString _AttributedText;
		bool               _IsEditable;
		bool               _RichText;
		string             _SimpleText;

		public EmbeddedTextViewController(EmbeddedConnectionResult embeddedConnectionResult, string text) : base(embeddedConnectionResult)
		{
			SimpleText  = text;
			IsEditable  = false;
			_RichText   = false;
		}

		public EmbeddedTextViewController(EmbeddedConnectionResult embeddedConnectionResult, NSAttributedString text) : base(embeddedConnectionResult)
		{
			AttributedText  = text;
			IsEditable      = false;
			_RichText       = true;
		}

		[Export("attributedText")]
		NSAttributedString AttributedText
		{
			get
			{
				return _AttributedText;
			}
			set
			{
				// The key strings must match the Export names, or the bound text view is not told
				// about the change and keeps showing the old value.
				WillChangeValue("attributedText");
				_AttributedText = value;
				DidChangeValue("attributedText");
			}
		}

		[Export("isEditable")]
		bool IsEditable
		{
			get
			{
				return _IsEditable;
			}

			set
			{
				WillChangeValue("isEditable");
				_IsEditable = value;
				DidChangeValue("isEditable");
			}
		}

		[Export("simpleText")]
		string SimpleText
		{
			get
			{
				return _SimpleText;
			}
			set
			{
				WillChangeValue("simpleText");
				_SimpleText = value;
				DidChangeValue("simpleText");
			}
		}

		/// <summary>
		/// Both subviews copy the new view's frame and resize with it in width and height, so the
		/// text fills the container as it changes size.
		/// </summary>
		public override void LoadView()
		{
			View            = new BaseView();

			NSScrollView _ScrollView = new NSScrollView {
				Frame                   = View.Frame,
				AutoresizingMask        = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				HasVerticalScroller     = true
			};

			NSTextView _TextView = new NSTextView {
				Frame               = View.Frame,
				AutoresizingMask    = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable
			};

			// _RichText is fixed by the constructor used; only one of the two text properties is
			// bound, matching the text view's rich text mode.
			if (_RichText)
			{
				_TextView.RichText = true;
				_TextView.Bind("attributedString", this, "attributedText", null);    // bind to attributedText
			}
			else
			{
				_TextView.RichText = false;
				_TextView.Bind("string", this, "simpleText", null); // bind to simpleText
			}
			_TextView.Bind("editable", this, "isEditable", null);    // bind to isEditable
			_ScrollView.DocumentView = _TextView;
			View.AddSubview(_ScrollView);
		}
	}
}
