/*
 * Serves as the model object for one list row and exposes text, font, image index, group name and
 * sub-items to Cocoa bindings. The row is always a leaf with no children. Setting the text raises
 * OnChangedName, which ListItemCollection forwards to its own subscribers. Bold switches between
 * two shared system fonts and sends change notices for the font key.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Foundation;
using ObjCRuntime;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Client
{
	public class ListItem : NSObject, IListItem, IImageNode, ITagNode, ICloneable
	{
		private const string NSStringChildren = "children";
		private const string NSStringCount = "count";
		private const string NSStringFont = "font";
		private const string NSStringGroupName = "groupName";
		private const string NSStringImageIndex = "imageIndex";
		private const string NSStringLeaf = "leaf";
		private const string NSStringSubItems = "subItems";
		private const string NSStringText = "text";

		public event RenameListItemEventHandler OnChangedName;

		private int imageIndex;
		private NSDictionary nsDictionaryItems;
		private NSString nsStringText;
		private readonly Dictionary<string, string> subItems = new Dictionary<string, string>();
		private NSFont nsFont = NSFontNormal;
		private IListGroup group;
		private object tag;

		public ListItem(string text)
		{
			Text = text.ToNSString();
		}

		/// <summary>
		/// Used by the runtime to wrap an existing native object, for example when
		/// ListItemCollection's indexer resolves a stored handle.
		/// </summary>
		public ListItem(IntPtr handle) : base(handle)
		{
		}

		private ListItem(ListItem original)
		{
			Group = original.Group;
			ImageIndex = original.ImageIndex;
			// Assigns the same Dictionary instance, so the clone and the original share their
			// sub-item entries. Event handlers and the font are not carried over to the clone.
			subItems = original.subItems;
			Tag = original.Tag;
			Text = original.Text;
		}

		private static readonly NSFont NSFontBold = NSFont.BoldSystemFontOfSize(NSFont.SystemFontSize);
		private static readonly NSFont NSFontNormal = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
		#region IListItem Members

		public bool Bold
		{
			// A reference comparison works here because the setter only ever assigns one of the
			// two static fonts.
			get { return NSFont == NSFontBold; }
			set 
			{
				NSFont = value ? NSFontBold : NSFontNormal;
			}
		}

		[Export(NSStringChildren)]
		public NSMutableArray Children
		{
			get { return null; }
		}

		[Export(NSStringCount)]
		public int Count
		{
			get { return 0; }
		}

		public IListGroup Group
		{
			get { return group; }
			set { group = value; }
		}

		[Export(NSStringGroupName)]
		public NSString GroupName
		{
			// Group must be set before this is read, because a null Group makes it throw
			// NullReferenceException.
			get { return Group.Name.ToNSString(); }
		}

		[Export(NSStringImageIndex)]
		public int ImageIndex
		{
			get { return imageIndex; }
			set { imageIndex = value; }
		}

		[Export(NSStringLeaf)]
		public bool Leaf
		{
			get { return true; }
		}

		public IDictionary SubItems
		{
			get { return subItems; }
		}

		[Export(NSStringSubItems)]
		public NSDictionary SubItemsDictionary
		{
			// Built once on first read from the sub-item dictionary, with null values replaced by
			// StringHelper.NSStringEmpty, and then returned from the cache on later reads.
			get { return nsDictionaryItems ?? (nsDictionaryItems = NSDictionary.FromObjectsAndKeys(subItems.Values.Select(s => (NSString)(s != null ? s.ToNSString() : StringHelper.NSStringEmpty)).ToArray(), subItems.Keys.Select(s => s.ToNSString()).ToArray())); }
		}

		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		[Export(NSStringText)]
		public NSString Text
		{
			get { return nsStringText; }
			private set 
            {
                WillChangeValue(NSStringText);
                var ok = false;

				// A null value keeps the current text and raises the event with ok set to true. A
				// non-null value replaces the text and passes false.
				if (value != null)
				{
					nsStringText = value;
				}
				else 
				{
					ok = true;
				}

				if (OnChangedName != null)
				{
					OnChangedName(this, new RenameListItemEventArgs(this, ok));
				}

                DidChangeValue(NSStringText);
			}
		}
		#endregion

		#region NSObject Members

		[Export(NSStringFont)]
		private NSFont NSFont
		{
			get { return nsFont; }
			set
			{
                WillChangeValue(NSStringFont);
                nsFont = value;
                DidChangeValue(NSStringFont);
			}
		}

		#endregion



		#region ICloneable Members

		public virtual object Clone()
		{
			return new ListItem(this);
		}

		[Export("copyWithZone:")]
		public virtual NSObject CopyWithZone(IntPtr zone)
		{
			var item = (ListItem) Clone();
			// Retains the clone and queues a matching release in the autorelease pool, so the
			// native object stays alive at least until the pool drains.
			var x = item.DangerousRetain().DangerousAutorelease();

			return item;
		}

		#endregion
	}
}
