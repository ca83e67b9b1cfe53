/*
 * Wraps one row of a GTK tree model, given as an iterator, as a tree-list node whose name and tag
 * come from the column indexes passed in. Reads and writes go straight to the model through
 * GetValue and SetValue, which box int and string values as IntTag and StringTag and unwrap them
 * again on read. ParentNode and RootNode build fresh wrappers over the same model and columns.
 * Level follows sort and filter models down to the underlying TreeStore.
 */
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Controls
{
    public class TreeListNode : ITreeListNode, IImageNode, ITagNode
    {
        private readonly ITreeModel model;
        private readonly TreeIter iter;
        private readonly int nameIndex;
        private readonly int tagIndex;

        public TreeListNode(ITreeModel model, TreeIter iter, int nameIndex, int tagIndex)
        {
            this.model = model;
            this.iter = iter;
            this.nameIndex = nameIndex;
            this.tagIndex = tagIndex;
        }

        public int ImageIndex { get; set; }

        /// <summary>
        /// The row of the model the node stands for.
        /// </summary>
        public TreeIter Iter => iter;

        public object Tag
        {
            get => GetValue(tagIndex) switch
            {
                StringTag stringTag => stringTag.Value,
                IntTag intTag => intTag.Value,
                var other => other
            };
            set
            {
                value = value switch
                {
                    int v => new IntTag(v),
                    string v => new StringTag(v),
                    _ => value
                };

                SetValue(tagIndex, value);
            }
        }

        public event RenameNodeEventHandler OnChangedName;

        public bool Bold { get; set; }
        public string FullPath
        {
            get
            {
                // A parent whose tag is an int ends the path. With a string-tagged parent "Folder"
                // the result is "Folder\Server"; with an int-tagged parent it is just "Server".
                if (ParentNode != null && ((ITagNode)ParentNode).Tag is not int)
                {
                    return ParentNode.FullPath + "\\" + Name;
                }

                return Name;
            }
        }
        public int Level => GetNodeDepth(model, iter);
        public ITreeList Nodes { get; }
        public ITreeListNode ParentNode
        {
            get
            {
                // Top-level rows have no parent, so null is returned for them.
                if (!model.IterParent(out var parentIter, iter))
                {
                    return null;
                }

                return new TreeListNode(model, parentIter, nameIndex, tagIndex);
            }
        }

        public ITreeListNode RootNode
        {
            get
            {
                // Returns the model's first top-level row, not an ancestor of this node; an empty
                // model gives null.
                if (!model.GetIterFirst(out var firstIter))
                {
                    return null;
                }

                return new TreeListNode(model, firstIter, nameIndex, tagIndex);
            }
        }
        
        public int SelectImageIndex { get; set; }
        public string ToolTip { get; set; }
        public ITreeList TreeList { get; }

        public string Name
        {
            get
            {
                // Rows tagged with a string or int take their name from the name column; any other
                // tag supplies the name through its ToString, and a null tag gives an empty
                // string.
                if (Tag is string or int)
                {
                    return GetValue(nameIndex).ToString();
                }

                return Tag?.ToString() ?? string.Empty;
            }
        }

        public object GetValue(int index)
        {
            return model.GetValue(iter, index) switch
            {
                StringTag stringTag => stringTag.Value,
                IntTag intTag => intTag.Value,
                var other => other
            };
        }

        public void SetValue(int index, object value)
        {
            value = value switch
            {
                int v => new IntTag(v),
                string v => new StringTag(v),
                _ => value
            };

            model.SetValue(iter, index, value);
        }

        /// <summary>
        /// Converts the iterator through each sort or filter layer to its child model until a
        /// TreeStore gives the depth, which is 0 for top-level rows; any other model counts as
        /// depth 0.
        /// </summary>
        private static int GetNodeDepth(ITreeModel model, TreeIter iter)
        {
            return model switch
            {
                TreeModelSort sortModel => GetNodeDepth(sortModel.Model, sortModel.ConvertIterToChildIter(iter)),
                TreeModelFilter filterModel => GetNodeDepth(filterModel.Model, filterModel.ConvertIterToChildIter(iter)),
                TreeStore store => store.IterDepth(iter),
                _ => 0
            };
        }
    }
}
