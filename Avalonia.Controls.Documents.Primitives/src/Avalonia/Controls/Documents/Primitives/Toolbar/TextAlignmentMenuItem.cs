/*
 * Builds a submenu of alignment commands, one child per entry in the static table. It also sets
 * the parent's icon to the first entry whose toggle action reports checked for the editor host.
 * Both steps run on attach to the visual tree; the children are created once, while the icon is
 * recomputed on every attach.
 */
using System;

using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Templates;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

/// <summary>
/// A sub-menu item that exposes each paragraph alignment as a child menu item.
/// Clicking a child dispatches the corresponding action; the parent's icon
/// reflects the active alignment so the user can see the current state
/// without opening the submenu.
/// </summary>
public class TextAlignmentMenuItem : EditorMenuItem
{
    /// <summary>
    /// Entry order sets the menu order and the default icon: the first entry's icon is used when
    /// there is no host or no entry is checked.
    /// </summary>
    private static readonly (IEditorAction Action, string Title, string IconKey)[] s_entries =
    [
        (EditorActions.AlignLeft,    "Align Left",  "EditorIcons.AlignLeft"),
        (EditorActions.AlignCenter,  "Align Center","EditorIcons.AlignCenter"),
        (EditorActions.AlignRight,   "Align Right", "EditorIcons.AlignRight"),
        (EditorActions.AlignJustify, "Justify",     "EditorIcons.AlignJustify"),
    ];

    private bool _hasBuiltItems;

    protected override void OnAttachedToVisualTree(Avalonia.VisualTreeAttachmentEventArgs e)
    {
        base.OnAttachedToVisualTree(e);
        BuildItems();
        UpdateParentIcon();
    }

    private void UpdateParentIcon()
    {
        var host = EditorHost;
        var activeKey = s_entries[0].IconKey;

        if (host is not null)
        {
            for (var i = 0; i < s_entries.Length; i++)
            {
                if ((s_entries[i].Action as IToggleAction)?.IsChecked(host) == true)
                {
                    activeKey = s_entries[i].IconKey;
                    break;
                }
            }
        }

        Icon = CreateIconControl(activeKey);
    }

    private void BuildItems()
    {
        // Guard so that reattaching does not duplicate children; Clear drops any items present
        // before the first build.
        if (_hasBuiltItems)
        {
            return;
        }

        _hasBuiltItems = true;
        Items.Clear();

        for (var i = 0; i < s_entries.Length; i++)
        {
            var (action, title, iconKey) = s_entries[i];
            Items.Add(new EditorMenuItem
            {
                Action = action,
                Header = title,
                Icon = CreateIconControl(iconKey),
            });
        }
    }

    /// <summary>
    /// Builds a fresh control from a data template resource on each call, so the parent and each
    /// child get their own icon instance. Returns null when the key is not found or its value is
    /// not a template.
    /// </summary>
    private Control? CreateIconControl(string resourceKey)
    {
        if (this.TryFindResource(resourceKey, out var value)
            && value is IDataTemplate dataTemplate)
        {
            return dataTemplate.Build(null);
        }

        return null;
    }
}
