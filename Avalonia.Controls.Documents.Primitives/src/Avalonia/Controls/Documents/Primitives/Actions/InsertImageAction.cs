using System;
using System.Threading.Tasks;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Picks an image from disk and inserts it at the current selection, replacing it.
/// </summary>
public sealed class InsertImageAction : EditorAction
{
	public override string Id => "Image.Insert";
	public override string DisplayName => "Insert Image";

	public override bool CanExecute(ITextEditorHost host)
	{
		return !host.IsReadOnly &&
			   ((IInteractiveTextHost)host).TextDocument != null &&
			   ((IInteractiveTextHost)host).Selection != null;
	}

	/// <summary>
	/// Does nothing; picking a file is asynchronous, so inserting happens only through
	/// ExecuteAsync.
	/// </summary>
	public override void Execute(ITextEditorHost host)
	{
	}

	/// <inheritdoc/>
	public override async Task ExecuteAsync(ITextEditorHost host)
	{
		// CanExecute is checked again because the state may have changed since the command was
		// last enabled, and the picker needs a Visual host to locate its top level.
		if (!CanExecute(host) || host is not Visual visual)
			return;

		var picked = await ImagePicker.PickImageAsync(visual, "Insert Image");
		if (picked == null)
			return;

		// The file name becomes the alt text.
		ExecuteWith(host, picked.Value.Data, picked.Value.MimeType, altText: picked.Value.Name);
	}

	/// <summary>
	/// Inserts already-supplied image data at the current selection, replacing it. Used by
	/// <see cref="ExecuteAsync"/> once the data has been chosen, and useful for inserting an image without
	/// the interactive <see cref="ImagePicker"/>.
	/// </summary>
	/// <param name="host">The host to act upon.</param>
	/// <param name="data">The encoded image file contents.</param>
	/// <param name="mimeType">The image's MIME type, e.g. <c>"image/png"</c>.</param>
	/// <param name="width">The width the image should occupy; <see cref="double.NaN"/> for automatic.</param>
	/// <param name="height">The height the image should occupy; <see cref="double.NaN"/> for automatic.</param>
	/// <param name="altText">Alternative text describing the image, or <see langword="null"/>.</param>
	public void ExecuteWith(ITextEditorHost host, ReadOnlyMemory<byte> data, string mimeType,
		double width = double.NaN, double height = double.NaN, string? altText = null)
	{
		var doc = ((IInteractiveTextHost)host).TextDocument;
		var selection = ((IInteractiveTextHost)host).Selection;
		if (doc == null || selection == null)
			return;

		using (doc.BeginSelectionContext(selection))
		using (doc.BeginChange())
		{
			// Replaces the selected content; a collapsed selection just inserts at the caret.
			var range = new TextRange(selection.Start, selection.End);
			var position = range.InsertImage(data, mimeType, width, height, altText);
			// Collapses the selection to the returned position, after the image.
			selection.MoveTo(position, false);
		}
	}
}
