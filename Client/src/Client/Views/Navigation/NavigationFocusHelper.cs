/*
 * Runs a focus callback when a left click on the connection tree leaves the current connection
 * unchanged, and detects whether typing in a text box drove selection.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Daldevel.CynoNor.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using System;

namespace Client.Views.Navigation;

internal static class NavigationFocusHelper
{
    public static void FocusOnClickWithoutSelectionChange(Control treeView, TreeViewViewModel viewModel, Action<Connection> handleFocus)
    {
        if (treeView is not IConnectionTreeSelectionFocusView selectionFocusView)
        {
            return;
        }

        selectionFocusView.SelectionFocusRequested += isRightClick =>
        {
            if (isRightClick)
            {
                return;
            }

            // Captured before selection handling so the posted check can see whether this click
            // changed the connection.
            var before = viewModel.CurrentConnectionEx.Item2;

            // Focus after selection work has finished.
            Dispatcher.UIThread.Post(() =>
            {
                var currentConnection = viewModel.CurrentConnectionEx.Item2;
                // Reference equality means the same object stayed current, so a click that selects
                // another connection skips handleFocus.
                if (currentConnection is not null && ReferenceEquals(before, currentConnection))
                {
                    handleFocus(currentConnection);
                }
            }, DispatcherPriority.Background);
        };
    }

    public static bool IsSelectionFromTyping(Avalonia.Visual treeView)
    {
        // A missing top level or focus manager yields false.
        return TopLevel.GetTopLevel(treeView)?.FocusManager?.GetFocusedElement() is TextBox;
    }
}
