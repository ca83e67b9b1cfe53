using Gtk;

namespace Client.Views.Controls
{
    public partial class ConnectionTreeView
    {
        /// <summary>
        /// The tree model's columns under the names the rename and drag code uses (as ItemDataIndex).
        /// </summary>
        private static class TreeSchema
        {
            public const int Icon = (int)ConnectionTreeViewColumnID.Image;
            // The row's object: the connection, a folder or a root node's tag.
            public const int Tag = (int)ConnectionTreeViewColumnID.Value;
            public const int RenameMode = (int)ConnectionTreeViewColumnID.Editable;
        }

        /// <summary>
        /// The row's object at an iter of Model (as GetTagFromPath for a path).
        /// </summary>
        object GetTagFromIter(TreeIter iter)
        {
            return this.Model.GetValue(iter, TreeSchema.Tag);
        }
    }
}
