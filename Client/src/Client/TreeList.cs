using System.Collections;
using System.Collections.Generic;
using Foundation;

namespace Client
{
    /// <summary>
    /// The nodes of a tree view, or the child nodes of one of its nodes, as a tree controller's content
    /// ("treeNodes"). Each node holds its column values (0 is the name) and its own child list.
    /// </summary>
    [Register("TreeList")]
    public class TreeList : NSObject, ITreeList
    {
        private readonly List<TreeListNode> _nodes = new List<TreeListNode>();

        public TreeList()
        {
        }

        internal TreeList(TreeListNode owner)
        {
            Owner = owner;
        }

        public event RenameNodeEventHandler NodeRenamed;

        /// <summary>
        /// The node whose children these are; null for the tree's top level.
        /// </summary>
        internal TreeListNode Owner { get; }

        public int Count => _nodes.Count;

        public ITreeListNode[] Nodes => _nodes.ToArray();

        [Export("treeNodes")]
        public NSArray TreeNodes => NSArray.FromNSObjects(_nodes.ToArray());

        public TreeListNode this[int index] => _nodes[index];

        /// <summary>
        /// Adds a node holding these column values at this list's level.
        /// </summary>
        public TreeListNode Add(object[] values)
        {
            return (TreeListNode)AppendNode(values);
        }

        /// <summary>
        /// Adds a node holding these column values under parent, or at this list's level when parent is null.
        /// </summary>
        public ITreeListNode AppendNode(object[] values, ITreeListNode parent = null)
        {
            if (parent is TreeListNode parentNode && parentNode != Owner)
            {
                return parentNode.Nodes.AppendNode(values);
            }

            var node = new TreeListNode(this, values);
            Change(() => _nodes.Add(node));
            return node;
        }

        public void Clear(ITreeListNode parent = null)
        {
            if (parent is TreeListNode parentNode && parentNode != Owner)
            {
                parentNode.Nodes.Clear();
                return;
            }

            Change(() => _nodes.Clear());
        }

        public IEnumerator GetEnumerator()
        {
            return _nodes.ToArray().GetEnumerator();
        }

        public void Refresh()
        {
            Change(null);
        }

        public void Refresh(bool recalcNodeHeights)
        {
            Refresh();
        }

        public void RemoveNode(ITreeListNode node, ITreeListNode parent = null)
        {
            var list = (parent as TreeListNode)?.Nodes ?? (node as TreeListNode)?.List ?? this;
            list.Change(() => list._nodes.Remove(node as TreeListNode));
        }

        public void RemoveNodeAt(int index, ITreeListNode parent = null)
        {
            var list = (parent as TreeListNode)?.Nodes ?? this;
            list.Change(() => list._nodes.RemoveAt(index));
        }

        /// <summary>
        /// Moves the node to index among its siblings.
        /// </summary>
        public void SetNodeIndex(ITreeListNode node, int index)
        {
            var treeListNode = node as TreeListNode;
            var list = treeListNode?.List;
            if (list == null || !list._nodes.Contains(treeListNode))
            {
                return;
            }

            list.Change(() =>
            {
                list._nodes.Remove(treeListNode);
                list._nodes.Insert(System.Math.Min(index, list._nodes.Count), treeListNode);
            });
        }

        /// <summary>
        /// The top-level list of the tree.
        /// </summary>
        internal TreeList Root => Owner == null ? this : Owner.List.Root;

        internal void OnNodeRenamed(TreeListNode node)
        {
            NodeRenamed?.Invoke(this, new RenameNodeEventArgs(node, false));
        }

        /// <summary>
        /// Applies a change to the nodes and tells the observers of "treeNodes" (and of the owner's "children").
        /// </summary>
        private void Change(System.Action change)
        {
            WillChangeValue("treeNodes");
            Owner?.WillChangeValue("children");
            change?.Invoke();
            Owner?.DidChangeValue("children");
            DidChangeValue("treeNodes");
        }
    }
}
