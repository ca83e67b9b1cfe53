using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using Daldevel.Utils;

namespace Client.Menus
{
    /// <summary>
    /// Column-header context menu for a connection tree; it keeps the clicked column and tree for
    /// the best-fit and chooser actions.
    /// </summary>
    public class TreeViewColumnMenu : Menu
    {
        private TreeViewColumn senderColumn;
        private ConnectionTreeView senderTreeView;
        public TreeViewColumnMenu(TreeViewColumn senderColumn, ConnectionTreeView senderTreeView) : this(senderColumn, senderTreeView, BuilderHelper.CreateBuilder())
        {
        }

        private TreeViewColumnMenu(TreeViewColumn senderColumn, ConnectionTreeView senderTreeView, Builder builder) : base(builder.GetRawOwnedObject("TreeViewColumnMenu"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.senderColumn = senderColumn;
            this.senderTreeView = senderTreeView;
            // Separator states are set after translation and field setup, once the builder items
            // are in place.
            WidgetUtils.SetSeparatorStates(this);
        }

        /// <summary>
        /// When true, the chooser gets a fresh layout holding only the Name column instead of the
        /// saved layout for the view mode.
        /// </summary>
        public bool DefaultColumnsOnly { get; set; }

        private void OnColumnChooserClick(object sender, EventArgs args)
        {
            // Each view mode passes its own saved layout. Report mode has no saved layout, so it
            // passes null unless DefaultColumnsOnly is set; any mode not listed uses the general
            // connection layout.
            switch (UIManager.ViewMode)
            {
                case ViewMode.PrivateConnections:
                    UIManager.ShowTreeViewColumnChooser(DefaultColumnsOnly? new ListViewInfo { Infos = new [] { new GridColumnInfo("Name") }} : OptionExtension.ConnectionPrivateTreeListViewInfo, senderTreeView);
                    break;
                case ViewMode.Global:
                    UIManager.ShowTreeViewColumnChooser(DefaultColumnsOnly? new ListViewInfo { Infos = new [] { new GridColumnInfo("Name") }} : OptionExtension.ConnectionGlobalTreeListViewInfo, senderTreeView);
                    break;
                case ViewMode.Favorites:
                    UIManager.ShowTreeViewColumnChooser(DefaultColumnsOnly? new ListViewInfo { Infos = new [] { new GridColumnInfo("Name") }} : OptionExtension.ConnectionFavoriteTreeListViewInfo, senderTreeView);
                    break;
                case ViewMode.Report:
                    UIManager.ShowTreeViewColumnChooser(DefaultColumnsOnly? new ListViewInfo { Infos = new [] { new GridColumnInfo("Name") }} : null, senderTreeView);
                    break;
                default:
                    UIManager.ShowTreeViewColumnChooser(DefaultColumnsOnly? new ListViewInfo { Infos = new [] { new GridColumnInfo("Name") }} : OptionExtension.ConnectionTreeListViewInfo, senderTreeView);
                    break;
            }
        }

        private void OnBestFitClick(object sender, EventArgs args)
        {
            // The column may be null, and then nothing happens.
            senderColumn?.BestFitColumn();
        }

        private void OnBestFitAllClick(object sender, EventArgs args)
        {
            // Acts on the tree this menu was opened from; a missing or column-less tree is skipped.
            if (senderTreeView is ConnectionTreeView tree && !tree.Columns.IsNullOrEmpty())
            {
                tree.Columns.ForEach(column => column.BestFitColumn());
            }
        }
    }
}
