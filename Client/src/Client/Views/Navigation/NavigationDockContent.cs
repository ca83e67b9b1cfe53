/*
 * Arranges a navigation bar, selector controls and the active content in two nested DockPanels
 * whose child lists are rebuilt on each Refresh. The root holds the navigation bar followed by the
 * body. The body holds the selectors that are present, followed by the active content.
 * UpdateChildren reconciles the existing children in place rather than clearing them, so controls
 * kept across refreshes are not detached and re-added.
 */
using Avalonia.Controls;
using Avalonia.Layout;

namespace Client.Views.Navigation;

/// <summary>
/// Share one navigation dock between all top-level views while preserving the
/// active view's separately configurable data-source and vault selectors.
/// </summary>
public sealed class NavigationDockContent : UserControl
{
    private const double SelectorHeight = 32.0;

    private readonly DockPanel body = new();
    private readonly DockPanel root = new();

    public NavigationDockContent()
    {
        Content = root;
    }

    public void Refresh(
        Control navigationBar,
        Daldevel.RemoteDesktopManager.CynoNor.ViewModels.NavigationBarDockPlacement placement,
        Control dataSourceSelector,
        Dock dataSourceDock,
        Control vaultSelector,
        Dock vaultDock,
        Control secondarySelector,
        Control activeContent)
    {
        var rootChildren = new List<Control>();
        var navigationChild = navigationBar;
        // Any placement other than Top or Left docks the bar at the bottom.
        var navigationDock = placement switch
        {
            Daldevel.RemoteDesktopManager.CynoNor.ViewModels.NavigationBarDockPlacement.Top => Dock.Top,
            Daldevel.RemoteDesktopManager.CynoNor.ViewModels.NavigationBarDockPlacement.Left => Dock.Left,
            _ => Dock.Bottom,
        };
        // A left-docked bar gets a width of 40 with free height; a top or bottom bar gets a height
        // of 40 with free width.
        ConfigureDocked(navigationChild, navigationDock, 40.0);
        rootChildren.Add(navigationBar);
        // DockPanel gives the remaining space to its last child by default, so the body is added
        // last here, as is the active content within the body.
        rootChildren.Add(body);

        var bodyChildren = new List<Control>();
        AddSelector(bodyChildren, dataSourceSelector, dataSourceDock);
        AddSelector(bodyChildren, vaultSelector, vaultDock);
        AddSelector(bodyChildren, secondarySelector, Dock.Bottom);
        if (activeContent is not null)
        {
            activeContent.IsVisible = true;
            bodyChildren.Add(activeContent);
        }

        UpdateChildren(body, bodyChildren);
        UpdateChildren(root, rootChildren);
    }

    private static void AddSelector(ICollection<Control> children, Control? selector, Dock dock)
    {
        // Absent selectors are skipped and take no space.
        if (selector is null)
        {
            return;
        }

        ConfigureDocked(selector, dock, SelectorHeight);
        children.Add(selector);
    }

    private static void ConfigureDocked(Control child, Dock dock, double dockedLength)
    {
        child.IsVisible = true;
        DockPanel.SetDock(child, dock);
        if (dock is Dock.Left or Dock.Right)
        {
            child.Width = dockedLength;
            child.Height = double.NaN;
        }
        else
        {
            child.Width = double.NaN;
            child.Height = dockedLength;
        }
    }

    private static void UpdateChildren(DockPanel parent, IReadOnlyList<Control> desiredChildren)
    {
        // Walking backward keeps the remaining indexes valid while children that are no longer
        // wanted are removed.
        for (var index = parent.Children.Count - 1; index >= 0; index--)
        {
            if (!desiredChildren.Contains(parent.Children[index]))
            {
                parent.Children.RemoveAt(index);
            }
        }

        for (var index = 0; index < desiredChildren.Count; index++)
        {
            var child = desiredChildren[index];
            // A child already at its target index stays put; otherwise it is moved. For example,
            // with desired [A, B] and current [B, A], A is found at index 1, removed and inserted
            // at 0, giving [A, B], and B then matches.
            var currentIndex = parent.Children.IndexOf(child);
            if (currentIndex == index)
            {
                continue;
            }

            if (currentIndex >= 0)
            {
                parent.Children.RemoveAt(currentIndex);
            }

            parent.Children.Insert(index, child);
        }
    }
}
