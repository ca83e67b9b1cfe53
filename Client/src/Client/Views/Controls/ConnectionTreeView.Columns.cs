namespace Client.Views.Controls
{
    public partial class ConnectionTreeView
    {
        /// <summary>
        /// The number of columns in the tree (GTK's n-columns, which GtkSharp 3.1.2 doesn't bind).
        /// </summary>
        private uint NColumns => (uint)this.Columns.Length;
    }
}
