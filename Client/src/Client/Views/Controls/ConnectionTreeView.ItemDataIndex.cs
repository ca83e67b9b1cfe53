namespace Client.Views.Controls
{
    public partial class ConnectionTreeView
    {
        /// <summary>
        /// The tree model's columns under the names the row code uses: the eight columns of
        /// ConnectionTreeTypes, in the order of ConnectionTreeViewColumnID.
        /// </summary>
        private static class ItemDataIndex
        {
            public const int Image = (int)ConnectionTreeViewColumnID.Image;
            public const int NameFormatted = (int)ConnectionTreeViewColumnID.Name;
            // The row's object: the connection, a folder name or a root node's tag.
            public const int CustomField = (int)ConnectionTreeViewColumnID.Value;
            public const int Visible = (int)ConnectionTreeViewColumnID.Visible;
            public const int IsSelected = (int)ConnectionTreeViewColumnID.Selected;
        }
    }
}
