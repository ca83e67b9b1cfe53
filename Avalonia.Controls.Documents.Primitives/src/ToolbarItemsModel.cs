/*
 * Keeps a list of editor tools mirrored into a host panel's children. Changes to the list are
 * applied to the attached panel as they happen. With no panel attached they only change the list,
 * and attaching later copies every tool in list order. ItemsLayoutChanged fires after each list
 * change and after each attach, once the panel is updated. Tools, Panel and ToolsChanged are
 * second names for Items, HostPanel and that event.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Documents.Primitives.Toolbar;

/// <summary>
/// Manages the collection of tools within a <see cref="ToolbarGroup"/> and
/// synchronises them with the visual host <see cref="Panel"/>.
/// </summary>
internal sealed class ToolbarItemsModel
{
    private readonly AvaloniaList<EditorTool> _items;
    private Panel? _hostPanel;

    public ToolbarItemsModel()
    {
        _items = new AvaloniaList<EditorTool>();
        _items.CollectionChanged += OnCollectionChanged;
    }

    public AvaloniaList<EditorTool> Items => _items;

    public Panel? HostPanel => _hostPanel;

    public event EventHandler? ItemsLayoutChanged;

    // The names the toolbar uses for the members above.
    public AvaloniaList<EditorTool> Tools => _items;

    public Panel? Panel => _hostPanel;

    public event EventHandler? ToolsChanged
    {
        add => ItemsLayoutChanged += value;
        remove => ItemsLayoutChanged -= value;
    }

    /// <summary>
    /// Attaching the same panel again does nothing; for a different panel, the tools are first
    /// removed from the old one, since a control can belong to only one parent.
    /// </summary>
    public void AttachItemsHost(Panel panel)
    {
        if (ReferenceEquals(_hostPanel, panel))
        {
            return;
        }

        DetachItemsHost();
        _hostPanel = panel;

        for (var i = 0; i < _items.Count; i++)
        {
            _hostPanel.Children.Add(_items[i]);
        }

        ItemsLayoutChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Removes the tools from the panel without raising ItemsLayoutChanged.
    /// </summary>
    public void DetachItemsHost()
    {
        if (_hostPanel is null)
        {
            return;
        }

        for (var i = _items.Count - 1; i >= 0; i--)
        {
            _hostPanel.Children.Remove(_items[i]);
        }

        _hostPanel = null;
    }

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                AddItems(e.NewItems, e.NewStartingIndex);
                break;
            case NotifyCollectionChangedAction.Remove:
                RemoveItems(e.OldItems);
                break;
            case NotifyCollectionChangedAction.Replace:
                RemoveItems(e.OldItems);
                AddItems(e.NewItems, e.NewStartingIndex);
                break;
            case NotifyCollectionChangedAction.Move:
                MoveItems(e.OldStartingIndex, e.NewStartingIndex, e.NewItems?.Count ?? 0);
                break;
            case NotifyCollectionChangedAction.Reset:
                ResetItems();
                break;
        }

        // Raised for every action, including those that left the panel untouched because none is
        // attached.
        ItemsLayoutChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Maps list indices to panel indices, which holds while the panel's children are exactly the
    /// tools in list order. Example: two tools added at index 2 of a three-child panel go to
    /// positions 2 and 3; an index of -1 or one past the end appends instead. The index advances
    /// only for entries that are EditorTool.
    /// </summary>
    private void AddItems(IList? items, int startIndex)
    {
        if (items is null || _hostPanel is null)
        {
            return;
        }

        var index = startIndex;
        foreach (var raw in items)
        {
            if (raw is EditorTool tool)
            {
                if (index >= 0 && index <= _hostPanel.Children.Count)
                {
                    _hostPanel.Children.Insert(index, tool);
                }
                else
                {
                    _hostPanel.Children.Add(tool);
                }

                index++;
            }
        }
    }

    private void RemoveItems(IList? items)
    {
        if (items is null || _hostPanel is null)
        {
            return;
        }

        foreach (var raw in items)
        {
            if (raw is EditorTool tool)
            {
                _hostPanel.Children.Remove(tool);
            }
        }
    }

    /// <summary>
    /// Moves each item by the same offset: for old index 1, new index 3 and count 2, it calls
    /// Move(1, 3) then Move(2, 4). Stops at the first source index past the panel's children.
    /// </summary>
    private void MoveItems(int oldIndex, int newIndex, int count)
    {
        if (_hostPanel is null || count <= 0)
        {
            return;
        }

        for (var offset = 0; offset < count; offset++)
        {
            var src = oldIndex + offset;
            if (src >= _hostPanel.Children.Count)
            {
                break;
            }

            _hostPanel.Children.Move(src, newIndex + offset);
        }
    }

    /// <summary>
    /// Clears every child of the panel, not only the tools.
    /// </summary>
    private void ResetItems()
    {
        _hostPanel?.Children.Clear();
    }
}
