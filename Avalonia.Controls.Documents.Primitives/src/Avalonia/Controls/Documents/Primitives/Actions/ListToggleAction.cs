using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed partial class ListToggleAction
{
	/// <summary>
	/// Puts the selected paragraphs into lists of this action's kind: a list of the other kind
	/// takes this action's marker, and runs of plain paragraphs under one parent become a list each.
	/// </summary>
	private void AddToLists(ITextEditorHost host, TextDocument document)
	{
		var runs = new List<List<TextNode>>();
		TextNode? runParent = null;
		foreach (var element in TableTargets.ResolveTargetElements(host, TextDocumentNodeKind.Paragraph))
		{
			if (element.Model is not { } node || node.Kind != TextDocumentNodeKind.Paragraph)
				continue;
			if (TextDocument.FindAncestorOfKind(node, TextDocumentNodeKind.List)?.Materialize() is List list)
			{
				list.MarkerStyle = defaultMarkerStyle;
				runParent = null;
				continue;
			}
			if (!ReferenceEquals(node.Parent, runParent))
			{
				runs.Add(new List<TextNode>());
				runParent = node.Parent;
			}
			runs[^1].Add(node);
		}

		using var context = host.Selection is { } selection ? document.BeginSelectionContext(selection) : null;
		using var change = document.BeginChange();
		foreach (var run in runs)
			document.WrapParagraphsInList(run.ToArray(), defaultMarkerStyle);
	}

	/// <summary>
	/// Takes the selected paragraphs out of their lists: each list they are in is unwrapped into
	/// plain paragraphs.
	/// </summary>
	private void RemoveFromLists(ITextEditorHost host, TextDocument document)
	{
		var lists = new List<TextNode>();
		foreach (var element in TableTargets.ResolveTargetElements(host, TextDocumentNodeKind.Paragraph))
		{
			if (TextDocument.FindAncestorOfKind(element.Model, TextDocumentNodeKind.List) is { } list && !lists.Contains(list))
				lists.Add(list);
		}

		using var context = host.Selection is { } selection ? document.BeginSelectionContext(selection) : null;
		using var change = document.BeginChange();
		// Lists are unwrapped from the last, so unwrapping one never moves another still to come.
		for (var i = lists.Count - 1; i >= 0; i--)
			document.UnwrapList(lists[i]);
	}
}
