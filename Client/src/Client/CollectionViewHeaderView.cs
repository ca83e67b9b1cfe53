/*
 * Header view that shows one line of read-only, non-selectable text filling its whole bounds,
 * truncated at the tail when too long. The appearance and text properties keep no state of their
 * own and forward straight to an inner NSTextField. InitializeTextField creates that field, adds
 * it as a subview and pins it with Auto Layout. The frame and handle constructors run it, so the
 * accessors depend on that setup having happened.
 */
using AppKit;
using CoreGraphics;
using ObjCRuntime;

namespace Client
{
	public class CollectionViewHeaderView : NSView
	{
		/// <summary>
		/// Backing label; every property below reads and writes through it rather than storing its
		/// own value.
		/// </summary>
		NSTextField textField;

		/// <summary>
		/// Nominal header height in points; the label's own height constraint uses this plus 10, so
		/// 20 gives 30.
		/// </summary>
		public const int HEADER_HEIGHT = 20;

		#region Computed Properties

		public NSColor BackgroundColor
		{
			get
			{
				return textField.BackgroundColor;
			}
			set
			{
				textField.BackgroundColor = value;
			}
		}

		public NSFont Font
		{
			get
			{
				return textField.Font;
			}
			set
			{
				textField.Font = value;
			}
		}

		public string Text
		{
			get
			{
				return textField.StringValue;
			}
			set
			{
				textField.StringValue = value;
			}
		}

		public NSColor TextColor
		{
			get
			{
				return textField.TextColor;
			}
			set
			{
				textField.TextColor = value;
			}
		}

		#endregion

		#region Constructors

		// Called when created directly from a XIB file
		[Foundation.Export("initWithCoder:")]
		public CollectionViewHeaderView(Foundation.NSCoder coder)
			: base(coder)
		{
		}

		// Initializes the object with a size
		public CollectionViewHeaderView(CGRect frameRect)
			: base(frameRect)
		{
			InitializeTextField();
		}

		// Called when created from unmanaged code
		protected internal CollectionViewHeaderView(NativeHandle handle)
			: base(handle)
		{
			InitializeTextField();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Meant to run once per instance; a second call would add another label with its own
		/// constraints on top of the first.
		/// </summary>
		void InitializeTextField()
		{

			// Create new text field
			textField = new NSTextField
			{
				Editable = false,
				Selectable = false,
				DrawsBackground = true,
				Bordered = false,
				Bezeled = false,
				TranslatesAutoresizingMaskIntoConstraints = false,
				LineBreakMode = NSLineBreakMode.TruncatingTail
			};
			// Add to view
			AddSubview(textField);

			// Config constraints
			textField.AddConstraint(NSLayoutConstraint.Create(textField,
																	NSLayoutAttribute.Height,
																	NSLayoutRelation.Equal,
																	1,
																	CollectionViewHeaderView.HEADER_HEIGHT + 10));

			// Pins all four label edges to this view with multiplier 1 and offset 0 so the label
			// follows the view's size. These go on the parent because they relate two views, while
			// the height constraint above involves only the label. They take effect because
			// autoresizing-mask translation was turned off when the field was created.
			this.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(textField,NSLayoutAttribute.Left,NSLayoutRelation.Equal,this,NSLayoutAttribute.Left,1,0),
				NSLayoutConstraint.Create(textField,NSLayoutAttribute.Top,NSLayoutRelation.Equal,this,NSLayoutAttribute.Top,1,0),
				NSLayoutConstraint.Create(textField,NSLayoutAttribute.Right,NSLayoutRelation.Equal,this,NSLayoutAttribute.Right,1,0),
				NSLayoutConstraint.Create(textField,NSLayoutAttribute.Bottom,NSLayoutRelation.Equal,this,NSLayoutAttribute.Bottom,1,0)
			});
		}

		#endregion
	}
}
