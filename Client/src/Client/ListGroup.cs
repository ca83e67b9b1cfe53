/*
 * Represents a named group node for a key-value bound AppKit list or outline. The exported keys
 * supply its text, image index, font, leaf flag, count and child array, and AddItem fills that
 * child array with ListItem objects. The group shows its Name as its text, always uses the normal
 * system font and has no sub-items. Leaf and Count are read from the child array on every access,
 * so they follow AddItem without any separate state.
 */
using AppKit;
using Daldevel.RemoteDesktopManager;
using Foundation;
using ObjCRuntime;


namespace Client
{
	public class ListGroup : NSObject, IListGroup, IImageNode, ITagNode
	{
		private const string NSStringChildren = "children";
		private const string NSStringCount = "count";
		private const string NSStringFont = "font";
		private const string NSStringImageIndex = "imageIndex";
		private const string NSStringLeaf = "leaf";
		private const string NSStringSubItems = "subItems";
		private const string NSStringText = "text";

		private string headerText;
		private int imageIndex;
		private string name;
		private object tag;

		public ListGroup(string name, string headerText)
		{
			Name = name;
			HeaderText = headerText;
		}

		private static readonly NSFont NSFontNormal = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
		private readonly NSMutableArray children = new NSMutableArray();

		#region IListGroup Members

		[Export(NSStringChildren)]
		public NSArray Children
		{
			get { return children; }
		}

		[Export(NSStringCount)]
		public int Count
		{
			get { return (int)Children.Count; }
		}

		public string HeaderText
		{
			get { return headerText; }
			private set { headerText = value; }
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
			get { return Children.Count == 0; }
		}

		public string Name
		{
			get { return name; }
			private set { name = value; }
		}

		[Export(NSStringSubItems)]
		public NSDictionary SubItemsDictionary
		{
			get { return ObjectHelper.NSDictionaryEmpty; }
		}

		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		[Export(NSStringText)]
		public NSString Text
		{
			get { return Name.ToNSString(); }
		}

		#endregion

		#region NSObject Members

		[Export(NSStringFont)]
		private NSFont NSFont
		{
			get { return NSFontNormal; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Only ListItem instances are stored, and any other IListItem is ignored without error. No
		/// key-value change notice is sent for children or count.
		/// </summary>
		public void AddItem(IListItem item)
		{
			var listItem = item as ListItem;

			if (null != listItem)
			{
				children.Add(listItem);
			}
		}
		#endregion
	}
}
