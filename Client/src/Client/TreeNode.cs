using System.Collections.Generic;
using Foundation;

namespace Client
{
    /// <summary>
    /// A node of a tree controller: a BindingNode with child nodes, under the "children" and "isLeaf" keys.
    /// </summary>
    [Register("TreeNode")]
    public class TreeNode : BindingNode
    {
        private readonly List<TreeNode> _children = new List<TreeNode>();

        public TreeNode(string text) : base(text)
        {
        }

        public TreeNode(NSString text) : base((string)text)
        {
        }

        /// <summary>A node that stands for contentObject (its ContentObject).</summary>
        public TreeNode(NSObject contentObject) : base(contentObject)
        {
        }

        public List<TreeNode> Children => _children;

        [Export("children")]
        public NSArray ChildNodes => NSArray.FromNSObjects(_children.ToArray());

        [Export("isLeaf")]
        public bool IsLeaf => _children.Count == 0;
    }
}
