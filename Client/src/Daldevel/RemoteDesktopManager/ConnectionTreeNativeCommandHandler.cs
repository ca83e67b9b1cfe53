/*
 * Decides whether each native tree command is available and runs it. Copy, delete and paste go to
 * the command menu; Find focuses the tree's filter box or falls back to the toolbar filter item;
 * SelectAll selects every row when the selection allows multiple rows. The three dependencies are
 * fetched through their delegates on every call, and a null from any of them makes the command
 * unavailable in CanExecute or a no-op in Execute.
 */
using System;
using Daldevel.CynoNor.Controls;
using Avalonia.Controls.Selection;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager;

internal sealed class ConnectionTreeNativeCommandHandler
{
    private readonly Func<IConnectionTreeNativeCommandMenu> getCommandMenu;
    private readonly Func<ConnectionTreeAvaloniaView> getTreeView;
    private readonly Func<TreeViewViewModel> getTreeViewModel;

    public ConnectionTreeNativeCommandHandler(
        Func<IConnectionTreeNativeCommandMenu> getCommandMenu,
        Func<ConnectionTreeAvaloniaView> getTreeView,
        Func<TreeViewViewModel> getTreeViewModel)
    {
        this.getCommandMenu = getCommandMenu;
        this.getTreeView = getTreeView;
        this.getTreeViewModel = getTreeViewModel;
    }

    public bool CanExecute(ConnectionTreeNativeCommand command)
    {
        switch (command)
        {
            case ConnectionTreeNativeCommand.Copy:
            case ConnectionTreeNativeCommand.Delete:
            case ConnectionTreeNativeCommand.Paste:
                // Comparing with true turns a missing menu, which yields null, into false.
                return getCommandMenu()?.CanExecute(command) == true;

            case ConnectionTreeNativeCommand.Find:
                var treeView = getTreeView()?.NestedAvaloniaView as INavigationFilterHostView;
                // Find is available when either the nested filter can take focus or a toolbar
                // filter item exists, matching the two targets that Execute tries in order.
                return treeView?.IsFilterFocusable == true
                    || UIManager.FilterToolbarItem != null;

            case ConnectionTreeNativeCommand.SelectAll:
                var rowSelection = getTreeViewModel()?.TreeViewModel.RowSelection;
                // The property pattern is false both for a null selection and for single-select
                // mode.
                return rowSelection is { SingleSelect: false };

            default:
                return false;
        }
    }

    public void Execute(ConnectionTreeNativeCommand command)
    {
        switch (command)
        {
            case ConnectionTreeNativeCommand.Copy:
            case ConnectionTreeNativeCommand.Delete:
            case ConnectionTreeNativeCommand.Paste:
                getCommandMenu()?.Execute(command);
                break;

            case ConnectionTreeNativeCommand.Find:
                var treeView = getTreeView()?.NestedAvaloniaView as INavigationFilterHostView;
                // The toolbar item is used when the nested view is not a filter host or when
                // FocusFilter reports failure.
                if (treeView is null || !treeView.FocusFilter())
                {
                    UIManager.FilterToolbarItem?.Focus();
                }
                break;

            case ConnectionTreeNativeCommand.SelectAll:
                getTreeViewModel()?.TreeViewModel.RowSelection?.SelectAll();
                break;
        }
    }
}
