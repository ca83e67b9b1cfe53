using System;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed partial class ReplaceImageAction
{
	/// <summary>Gives the target image new encoded data, as one undoable change.</summary>
	private static void SetImageData(ITextEditorHost host, ReadOnlyMemory<byte> data, string mimeType)
	{
		if (TableTargets.GetTargetImage(host) is not { } image || ((IInteractiveTextHost)host).TextDocument is not { } document)
			return;

		using (document.UndoManager?.BeginUndoUnit("Replace Image"))
		using (document.BeginChange())
			image.Source = new EmbeddedImageSource(data, mimeType);
	}
}
