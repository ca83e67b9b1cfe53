using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace Client
{
    /// <summary>
    /// A node of a TreeList, as a tree controller's object: its column values (0 is the name shown), its
    /// tag (a Connection, a folder path string or a root's int), its images and its child nodes ("children").
    /// </summary>
    [Register("TreeListNode")]
    public class TreeListNode : NSObject, ITreeListNode
    {
        private readonly List<object> _values;
        private bool _bold;
        private int _imageIndex;
        private bool _isExpanded;
        private NSTableRowView _rowView;
        private bool _selected;
        private int _selectImageIndex;
        private string _toolTip;

        internal TreeListNode(TreeList list, object[] values)
        {
            List = list;
            _values = new List<object>(values ?? Array.Empty<object>());
            Nodes = new TreeList(this);
        }

        public event RenameNodeEventHandler OnChangedName;

        /// <summary>
        /// The list that holds this node.
        /// </summary>
        internal TreeList List { get; }

        [Export("bold")]
        public bool Bold
        {
            get => _bold;
            set => SetField(ref _bold, value, "bold");
        }

        [Export("children")]
        public NSArray Children => Nodes.TreeNodes;

        /// <summary>
        /// The names from the top down, joined by "\", leaving out the roots (int tags).
        /// </summary>
        public string FullPath => ParentNode != null && ParentNode.Tag is not int ? ParentNode.FullPath + "\\" + Name : Name;

        [Export("imageIndex")]
        public int ImageIndex
        {
            get => _imageIndex;
            set => SetField(ref _imageIndex, value, "imageIndex");
        }

        [Export("isExpanded")]
        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetField(ref _isExpanded, value, "isExpanded");
        }

        [Export("isLeaf")]
        public bool Leaf => Nodes.Count == 0;

        public int Level => ParentNode == null ? 0 : ParentNode.Level + 1;

        /// <summary>
        /// Column 0. Renaming tells OnChangedName and the tree's NodeRenamed.
        /// </summary>
        [Export("name")]
        public string Name
        {
            get => GetValue(0)?.ToString() ?? string.Empty;
            set
            {
                if (Name == value)
                {
                    return;
                }

                SetValue(0, value);
                var args = new RenameNodeEventArgs(this, false);
                OnChangedName?.Invoke(this, args);
                List.Root.OnNodeRenamed(this);
            }
        }

        public TreeList Nodes { get; }

        /// <summary>
        /// Whether the node's check box is ticked, in views that select entries.
        /// </summary>
        [Export("selected")]
        public bool Selected
        {
            get => _selected;
            set => SetField(ref _selected, value, "selected");
        }

        ITreeList ITreeListNode.Nodes => Nodes;

        public TreeListNode ParentNode => List.Owner;

        ITreeListNode ITreeListNode.ParentNode => ParentNode;

        /// <summary>
        /// The first node of the tree.
        /// </summary>
        public ITreeListNode RootNode => List.Root.Count == 0 ? null : List.Root[0];

        [Export("selectImageIndex")]
        public int SelectImageIndex
        {
            get => _selectImageIndex;
            set => SetField(ref _selectImageIndex, value, "selectImageIndex");
        }

        public object Tag { get; set; }

        /// <summary>
        /// The row view that the outline view shows this node in, made once.
        /// </summary>
        public NSTableRowView GetTableRowView()
        {
            return _rowView ??= new NSTableRowView();
        }

        [Export("toolTip")]
        public string ToolTip
        {
            get => _toolTip;
            set => SetField(ref _toolTip, value, "toolTip");
        }

        public ITreeList TreeList => List.Root;

        /// <summary>
        /// The value of a column; null past the last one.
        /// </summary>
        public object GetValue(int index)
        {
            return index >= 0 && index < _values.Count ? _values[index] : null;
        }

        public void SetValue(int index, object value)
        {
            while (_values.Count <= index)
            {
                _values.Add(null);
            }

            WillChangeValue("name");
            _values[index] = value;
            DidChangeValue("name");
        }

        private void SetField<T>(ref T field, T value, string key)
        {
            WillChangeValue(key);
            field = value;
            DidChangeValue(key);
        }
    }
}
