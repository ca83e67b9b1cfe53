/*
 * Sorts list marker styles into extended and standard groups and collects the lists that hold the
 * paragraphs the selection targets.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.TextModel;

internal static class TextMarkerStyleRules
{
	internal static bool IsExtendedMarkerStyle(TextMarkerStyle style)
	{
		// Extended means exactly these five numbering styles; any other value counts as standard,
		// because IsStandardMarkerStyle is their complement.
		return style == TextMarkerStyle.Decimal ||
			   style == TextMarkerStyle.LowerAlpha ||
			   style == TextMarkerStyle.UpperAlpha ||
			   style == TextMarkerStyle.LowerRoman ||
			   style == TextMarkerStyle.UpperRoman;
	}

	internal static bool IsStandardMarkerStyle(TextMarkerStyle style)
	{
		return !IsExtendedMarkerStyle(style);
	}

	/// <summary>
	/// The lists that hold the paragraphs the selection touches, each once, in document order.
	/// </summary>
	internal static List[] GetSelectedLists(ITextEditorHost host)
	{
		var lists = new List<List>();
		foreach (var paragraph in TableTargets.ResolveTargetElements(host, TextDocumentNodeKind.Paragraph))
		{
			// Each target paragraph's nearest List ancestor is materialized; the Contains check
			// keeps each list once, in the order it was first met.
			if (TextDocument.FindAncestorOfKind(paragraph.Model, TextDocumentNodeKind.List)?.Materialize() is List list && !lists.Contains(list))
				lists.Add(list);
		}
		return lists.ToArray();
	}
}
