/*
 * Provides the toolbar's overflow button, which owns a MenuFlyout that is filled on demand with
 * menu items for the tools passed to it as overflowed. The owner supplies the overflowed sources
 * and tools through SetTools or clears them with Reset, and neither call builds any menu items.
 * When the menu opens, OnMenuOpening resolves themes from resources and BuildMenuItems walks the
 * top-level groups in source order. It recurses into nested groups, adds each overflowed tool's
 * OverflowMenuItem and places separators between groups that contributed items. The button stays
 * hidden while no tool is overflowed.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Primitives;
using Avalonia.LogicalTree;
using Avalonia.Styling;
using Avalonia.Utilities;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

public class OverflowTool : ActionTool
{
    // Theme keys looked up in the resources.
    private const string OverflowMenuFlyoutPresenterThemeKey = "EditorOverflowMenuFlyoutPresenterTheme";
    private const string OverflowMenuItemThemeKey = "EditorOverflowMenuItemTheme";

    public static readonly StyledProperty<FlyoutBase?> FlyoutProperty =
        AvaloniaProperty.Register<OverflowTool, FlyoutBase?>(nameof(Flyout));

    /// <summary>
    /// The single menu this tool fills; the constructor also sets it as the Flyout value.
    /// </summary>
    private readonly MenuFlyout _menuFlyout;
    /// <summary>
    /// These hold copies of what SetTools receives, so later changes to the caller's collections do
    /// not reach the menu.
    /// </summary>
    private readonly List<Control> _overflowSources = new();
    private readonly HashSet<EditorTool> _overflowTools = new();
    /// <summary>
    /// Cached after the first successful resource lookup and not cleared again.
    /// </summary>
    private ControlTheme? _menuItemTheme;

    public FlyoutBase? Flyout
    {
        get => GetValue(FlyoutProperty);
        set => SetValue(FlyoutProperty, value);
    }

    public OverflowTool()
    {
        _menuFlyout = new MenuFlyout();
        // Hooking Opening means items are rebuilt each time the menu opens, not when tools are
        // set.
        _menuFlyout.Opening += OnMenuOpening;
        SetCurrentValue(FlyoutProperty, _menuFlyout);
        SetCurrentValue(ToolTipTextProperty, "More actions");
        SetCurrentValue(IsVisibleProperty, false);
    }

    protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
        base.OnAttachedToLogicalTree(e);
        // Theme lookups are tried on attach and again on every opening, so a resource that is not
        // found yet can still be picked up later.
        UpdateTheme();
    }

    internal void Reset()
    {
        _overflowSources.Clear();
        _overflowTools.Clear();
        _menuFlyout.Items.Clear();
        _menuFlyout.ItemsSource = null;
        SetCurrentValue(IsVisibleProperty, false);
    }

    internal void SetTools(IReadOnlyList<Control> sources, HashSet<EditorTool> tools)
    {
        _overflowSources.Clear();
        for (int i = 0; i < sources.Count; i++)
        {
            _overflowSources.Add(sources[i]);
        }

        _overflowTools.Clear();
        foreach (EditorTool tool in tools)
        {
            _overflowTools.Add(tool);
        }

        bool hasOverflow = _overflowTools.Count > 0;
        // Visibility follows the tool count alone, and with no tools the old menu contents are
        // dropped at once.
        SetCurrentValue(IsVisibleProperty, hasOverflow);

        if (!hasOverflow)
        {
            _menuFlyout.Items.Clear();
            _menuFlyout.ItemsSource = null;
        }
    }

    /// <summary>
    /// Empty override: visibility and contents are driven by SetTools, Reset and BuildMenuItems
    /// instead.
    /// </summary>
    protected override void UpdateState()
    {
    }

    private void OnMenuOpening(object? sender, EventArgs e)
    {
        UpdateTheme();
        BuildMenuItems();
    }

    private void UpdateTheme()
    {
        // Each theme is set only while still unset, so a theme assigned elsewhere is kept and
        // lookups stop after the first success.
        if (_menuFlyout.FlyoutPresenterTheme is null &&
            this.TryFindResource(OverflowMenuFlyoutPresenterThemeKey, out object? flyoutPresenterResource) &&
            flyoutPresenterResource is ControlTheme flyoutPresenterTheme)
        {
            _menuFlyout.FlyoutPresenterTheme = flyoutPresenterTheme;
        }

        if (_menuItemTheme is null &&
            this.TryFindResource(OverflowMenuItemThemeKey, out object? menuItemResource) &&
            menuItemResource is ControlTheme menuItemTheme)
        {
            _menuItemTheme = menuItemTheme;
        }
    }

    private void BuildMenuItems()
    {
        // ItemsSource is cleared before Items is edited, because an ItemsControl's Items
        // collection cannot be modified while ItemsSource is set.
        _menuFlyout.ItemsSource = null;
        _menuFlyout.Items.Clear();

        if (_overflowTools.Count == 0)
        {
            return;
        }

        bool hadPreviousGroup = false;
        for (int i = 0; i < _overflowSources.Count; i++)
        {
            // Only top-level sources that are ToolbarGroup instances are walked.
            if (_overflowSources[i] is not ToolbarGroup group)
            {
                continue;
            }

            // Records where this group's items start, so a separator can go before them once the
            // group is known to have contributed. For groups A with 2 items, B with 0 and C with
            // 1, the menu becomes A1, A2, separator, C1.
            int groupStartIndex = _menuFlyout.Items.Count;
            if (CollectMenuItems(group))
            {
                if (hadPreviousGroup)
                {
                    _menuFlyout.Items.Insert(groupStartIndex, new Separator());
                }

                hadPreviousGroup = true;
            }
        }

        // If no group produced items, for example because the overflowed tools have no
        // OverflowMenuItem, the button hides itself even though SetTools showed it.
        if (!hadPreviousGroup)
        {
            SetCurrentValue(IsVisibleProperty, false);
        }
    }

    /// <summary>
    /// Nested groups are flattened into the same menu without separators of their own. A tool is
    /// added only if it is in the overflow set and supplies an OverflowMenuItem.
    /// </summary>
    private bool CollectMenuItems(ToolbarGroup group)
    {
        bool hasItems = false;
        foreach (EditorTool child in group.Tools)
        {
            if (child is ToolbarGroup childGroup)
            {
                hasItems |= CollectMenuItems(childGroup);
                continue;
            }

            if (!_overflowTools.Contains(child))
            {
                continue;
            }

            if (child.OverflowMenuItem is { } menuItem)
            {
                ApplyMenuItemTheme(menuItem);
                _menuFlyout.Items.Add(menuItem);
                hasItems = true;
            }
        }

        return hasItems;
    }

    private void ApplyMenuItemTheme(MenuItem menuItem)
    {
        // Only items without their own theme receive the cached one. Submenu items are visited
        // recursively even when no theme was found.
        if (_menuItemTheme is not null && menuItem.Theme is null)
        {
            menuItem.Theme = _menuItemTheme;
        }

        foreach (object? item in menuItem.Items)
        {
            if (item is MenuItem childMenuItem)
            {
                ApplyMenuItemTheme(childMenuItem);
            }
        }
    }
}
