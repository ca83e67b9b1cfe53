/*
 * Deletes the image resolved from the selection by removing its span from the document text, then
 * moves the selection to the position that the deletion returns.
 */
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Input;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class DeleteImageAction : EditorAction
{
    public override string Id => "Image.Delete";

    public override string DisplayName => "Delete Image";

    /// <summary>
    /// Requires a writable editor and an image resolved from the selection.
    /// </summary>
    public override bool CanExecute(ITextEditorHost host) => !host.IsReadOnly && TableTargets.GetTargetImage(host) != null;

    public override void Execute(ITextEditorHost host)
    {
        // Execute repeats the CanExecute checks and also needs a document and a selection, so a
        // stale call simply returns.
        if (host.IsReadOnly || host.TextDocument is not { } document || host.Selection is not { } selection
            || TableTargets.GetTargetImage(host)?.Model is not { } image)
            return;

        using (document.BeginSelectionContext(selection))
        using (document.BeginChange())
            selection.MoveTo(document.DeleteText(image.AbsoluteOffset, image.Span.Length));
    }
}
