using System;
using System.Collections.Generic;
using System.IO;
using AppKit;
using Foundation;

namespace Client
{
	/// <summary>
	/// The local side of a file view: the folder shown, the drag and pasteboard types its items
	/// travel under, and the hooks through which the owner takes drops and pastes from elsewhere.
	/// </summary>
	[Register("FileExplorerView")]
	public class FileExplorerView : NSView
	{
		private readonly List<string> _dragTypes = new List<string>();

		public FileExplorerView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FileExplorerView(NSCoder coder) : base(coder)
		{
		}

		public event Func<bool> CanPasteFromOutside;

		public event Action<PathNode> PasteFromOutside;

		public event Func<NSDraggingInfo, PathNode, bool> OnDragDrop;

		public event Func<NSDraggingInfo, NSDragOperation> OnValidateDrop;

		/// <summary>The type under which this explorer's own items are dragged.</summary>
		public string DragUTI { get; } = "com.daldevel.rdm.local_drag.filelist";

		/// <summary>The type under which this explorer's items are put on the pasteboard.</summary>
		public string PasteboardType { get; } = "com.daldevel.rdm.local_copy.filelist";

		public PathNode RootNode { get; private set; }

		public void RegisterForMoreDragTypes(string[] types)
		{
			_dragTypes.AddRange(types);
			RegisterForDraggedTypes(_dragTypes.ToArray());
		}

		/// <summary>Shows the folder; an empty or missing path falls back to the user's home folder.</summary>
		public void SetPath(string path, bool isRoot)
		{
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
			{
				path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			}

			RootNode = new PathNode(System.IO.Path.GetFileName(path.TrimEnd(System.IO.Path.DirectorySeparatorChar)), path, NSImage.ImageNamed(NSImageName.Folder));
		}

		/// <summary>The shown folder's node with that path, among the folders loaded so far; null when none is.</summary>
		public PathNode GetNodeFromPath(string path) => Find(RootNode, path);

		private static PathNode Find(PathNode node, string path)
		{
			if (node == null || node.Path == path) return node;
			for (nuint i = 0; i < node.Folders.Count; i++)
			{
				var found = Find(node.Folders.GetItem<PathNode>(i), path);
				if (found != null) return found;
			}

			return null;
		}

		public bool CanPaste() => CanPasteFromOutside?.Invoke() ?? false;

		public void Paste(PathNode node) => PasteFromOutside?.Invoke(node);

		public bool Drop(NSDraggingInfo info, PathNode node) => OnDragDrop?.Invoke(info, node) ?? false;

		public NSDragOperation ValidateDrop(NSDraggingInfo info) => OnValidateDrop?.Invoke(info) ?? NSDragOperation.None;
	}
}
