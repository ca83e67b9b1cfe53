/*
 * Builds the header context menu for a connection tree from a builder definition and handles its
 * three actions: opening the column chooser, best-fitting the clicked column, and best-fitting
 * every column of the tree. The column chooser gets the saved column layout for the current view
 * mode, or only a Name column when DefaultColumnsOnly is set.
 */
using System;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using ConnectionTreeView = Client.Views.Controls.ConnectionTreeView;

namespace Client.Menus;

public class TreeViewColumnMenu : Gtk.Menu
{
    private Gtk.TreeViewColumn senderColumn;
    private ConnectionTreeView senderTreeView;

    public TreeViewColumnMenu(Gtk.TreeViewColumn senderColumn, ConnectionTreeView senderTreeView)
        : this(senderColumn, senderTreeView, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Menus/TreeViewColumnMenu.cs"))
    {
    }

    private TreeViewColumnMenu(Gtk.TreeViewColumn senderColumn, ConnectionTreeView senderTreeView, Gtk.Builder builder)
        : base(builder.GetRawOwnedObject("TreeViewColumnMenu"))
    {
        // Autoconnect binds the builder's signal handlers to this instance's methods, and that is
        // how the click handlers below are reached.
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);

        this.senderColumn= senderColumn;
        this.senderTreeView= senderTreeView;

        WidgetUtils.SetSeparatorStates(this);
    }

    /// <summary>
    /// When true, the column chooser opens with only the Name column instead of the layout saved
    /// for the view mode.
    /// </summary>
    public bool DefaultColumnsOnly { get; set; }

    private void OnColumnChooserClick(object sender, EventArgs args)
    {
        ListViewInfo? listViewInfo;
        if (DefaultColumnsOnly)
        {
            listViewInfo = new()
            {
                Infos = new GridColumnInfo[] { new GridColumnInfo("Name", -1, true) }
            };
        }
        else
        {
            // Each tree view mode has its own saved layout. The search results view passes null,
            // and any mode not listed here uses the general tree layout.
            switch (UIManager.ViewMode)
            {
                case ViewMode.TreePrivateOpen:
                {
                    listViewInfo = OptionManager.OptionExtension.ConnectionPrivateTreeListViewInfo;
                    break;
                }
                case ViewMode.TreeFavorite:
                {
                    listViewInfo = OptionManager.OptionExtension.ConnectionFavoriteTreeListViewInfo;
                    break;
                }
                case ViewMode.TreeGlobal:
                {
                    listViewInfo = OptionManager.OptionExtension.ConnectionGlobalTreeListViewInfo;
                    break;
                }
                case ViewMode.TreeSearchResult:
                {
                    listViewInfo = null;
                    break;
                }
                default:
                {
                    listViewInfo = OptionManager.OptionExtension.ConnectionTreeListViewInfo;
                    break;
                }
            }
        }
        UIManager.ShowTreeViewColumnChooser(listViewInfo, this.senderTreeView);
    }

    private void OnBestFitClick(object sender, EventArgs args)
    {
        // When the menu has no clicked column, best fit does nothing.
        if (this.senderColumn == null)
        {
            return;
        }

        this.senderColumn.BestFitColumn();
    }

    private void OnBestFitAllClick(object sender, EventArgs args)
    {
        // This fits every column of senderTreeView, the tree whose header was clicked.
        // A tree with no columns is skipped.
        if (this.senderTreeView is ConnectionTreeView ctv
            && !ctv.Columns.IsNullOrEmpty())
        {
            // A null senderTreeView fails the pattern match as well, so the action does nothing.
            ctv.Columns.ForEach(column => column.BestFitColumn());
        }
    }
}
