using System;
using Avalonia.Controls.Documents.Serialization.Authoring;

internal sealed partial class DocxDocumentConverter
{
    /// <summary>
    /// A run inside its wrapper layers, the first wrapper outermost, with the run's metadata on
    /// the run itself.
    /// </summary>
    private static InlineDraft CreateWrappedRunInline(string text, GetEmptyBandId? metadata, scoped ReadOnlySpan<InlineWrapper> wrappers)
    {
        InlineDraft inline = new RunInlineDraft(text) { FormatMetadata = metadata };
        for (var index = wrappers.Length - 1; index >= 0; index--)
        {
            var layer = CreateWrapperInline(in wrappers[index]);
            layer.Inlines.Add(inline);
            inline = layer;
        }

        return inline;
    }
}
