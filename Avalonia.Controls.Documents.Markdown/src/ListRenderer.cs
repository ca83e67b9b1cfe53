/*
 * Writes a Markdown list as a list container with one list-item container per item. An ordered
 * list uses decimal markers and starts at its written start number; other lists use discs. An item
 * whose first paragraph begins with a task marker uses the TaskListItem kind and stores its
 * checked state as custom data. Each item's children are written right after its AddListItem call,
 * which places their blocks inside that item.
 */
using System.Globalization;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.TextModel;
using Markdig.Renderers;
using Markdig.Syntax;
using Markdig.Extensions.TaskLists;

/// <summary>
/// Renders ordered, unordered, and task list blocks with list/list-item snapshot containers.
/// </summary>
internal sealed class ListRenderer : ObjectRenderer<ListBlock>
{
    protected override void Write(DocumentSnapshotRenderer renderer, ListBlock obj)
    {
        var style = obj.IsOrdered ? TextMarkerStyle.Decimal : TextMarkerStyle.Disc;
        var startNumber = 1;

        // The start is parsed only when it differs from the default; "3." gives startNumber 3,
        // while the default start leaves it at 1.
        if (obj.IsOrdered && obj.OrderedStart is not null && obj.DefaultOrderedStart != obj.OrderedStart)
        {
            startNumber = int.Parse(obj.OrderedStart, NumberFormatInfo.InvariantInfo);
        }

        renderer.SnapshotBuilder.StartList(style, startNumber);

        foreach (var child in obj)
        {
            // The cast assumes every child of a ListBlock is a ListItemBlock.
            var listItem = (ListItemBlock)child;
            var task = TryGetTaskList(listItem);

            if (task is not null)
            {
                renderer.SnapshotBuilder.AddListItem(MarkdownNodeKinds.TaskListItem);
                renderer.SnapshotBuilder.SetContainerCustomData(task.Checked);
            }
            else
            {
                renderer.SnapshotBuilder.AddListItem();
            }

            renderer.WriteChildren(listItem);
        }

        renderer.SnapshotBuilder.EndList();
    }

    private static TaskList? TryGetTaskList(ListItemBlock listItem)
    {
        // Only a task marker that is the first inline of the item's first block counts as a task,
        // and that block must be a paragraph.
        if (listItem.Count > 0 &&
            listItem[0] is ParagraphBlock { Inline.FirstChild: TaskList task })
        {
            return task;
        }

        return null;
    }
}
