/*
 * Defines a collection view item whose identifier, large image and text are exported as key-value
 * properties for bindings in the item's view. Its Selected property notifies observers of the
 * selected key. The constructors cover each way AppKit or managed code can create the item, and
 * none of them adds state.
 */
using System;
using System.ComponentModel;

using Foundation;
using AppKit;

namespace Client
{
    [Register ("SimpleCollectionViewItem")]
    public partial class SimpleCollectionViewItem : NSCollectionViewItem
    {
		string identifier;
		NSImage largeImage;
		NSString text; 

		// The key-value key of the item's Selected property.
		static readonly NSString NSStringModelSelected = new NSString("selected");


		#region Constructors

		// Called when created from unmanaged code
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public SimpleCollectionViewItem (IntPtr handle) : base (handle)
        {
        }

		// Called when created with a nib name and bundle
		[Export("initWithNibName:bundle:")]
		public SimpleCollectionViewItem(string nibNameOrNull, NSBundle nibBundleOrNull) : base(nibNameOrNull, nibBundleOrNull)
		{
		}

		/// <summary>
		/// Lets a derived class skip the default native initialization, following the NSObjectFlag
		/// convention of the Xamarin bindings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public SimpleCollectionViewItem(NSObjectFlag t) : base(t)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export("init")]
		public SimpleCollectionViewItem()
		{
		}
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public SimpleCollectionViewItem (NSCoder coder) : base (coder)
        {
        }
        #endregion

		[Export("identifier")]
		public override string Identifier
		{
			get {
				return identifier;
			}
			set {
				identifier = value;
			}
		}


		[Export ("largeImage")]
		public NSImage LargeImage {
			get { return largeImage;}
			// These setters send no key-value change notices, so bound views see new values only
			// when they read them again.
			set { largeImage = value;}
		}

		[Export ("text")]
		public NSString Text {
			get { return text;}
			set { text = value;}
		}

		public override bool Selected {
			get {
				return base.Selected;
			}
			set {
				// Wrapping the base setter in the will/did pair lets bindings on the selected key
				// refresh whenever Selected is set.
				WillChangeValue (NSStringModelSelected);
				base.Selected = value;
				DidChangeValue (NSStringModelSelected);
			}
		}

	}
}
