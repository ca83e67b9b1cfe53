/*
 * Handles the task list item node kind. The checked state is captured as a boolean in CustomData,
 * and formatting writes it back to IsChecked. The item then gets the "taskListItem" class plus
 * "checked" or "unchecked".
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Handlers;

internal sealed class TaskListItemKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
        => new MarkdownTaskListItem();

    public override DocumentNode? CreateDocumentNode(RichTextElement element)
    {
        if (element is not MarkdownTaskListItem taskListItemElement)
        {
            // Returns no node for other element types instead of throwing on a cast.
            return null;
        }

        return new TaskListItemNode(taskListItemElement);
    }

    public override SnapshotNode CaptureSnapshot(
        TextDocumentNodeKind kind,
        int start,
        int end,
        RichTextElement element,
        SnapshotNode? baselineSnapshot,
        SnapshotNodeChildren children)
    {
        var node = base.CaptureSnapshot(kind, start, end, element, baselineSnapshot, children);
        if (element is MarkdownTaskListItem taskListItem)
            node.CustomData = taskListItem.IsChecked;
        return node;
    }

    public override void ApplyFormatting(RichTextElement element, SnapshotNode node)
    {
        base.ApplyFormatting(element, node);

        if (element is MarkdownTaskListItem taskListItem)
        {
            // The `is true` test makes missing, null or non-boolean data read as unchecked.
            taskListItem.IsChecked = node.CustomData is true;

            taskListItem.Classes.Add("taskListItem");
            // The state class is picked after IsChecked is set, so it always matches the restored
            // value.
            taskListItem.Classes.Add(taskListItem.IsChecked ? "checked" : "unchecked");
        }
    }
}
