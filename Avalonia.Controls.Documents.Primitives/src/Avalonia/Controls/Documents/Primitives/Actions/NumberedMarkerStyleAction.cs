/*
 * Reads and sets the marker style of the selected lists that already use a numbered (extended)
 * style. Bullet lists in the selection are ignored by every member. CanExecute needs at least one
 * numbered list.
 */
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Undo;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class NumberedMarkerStyleAction : EditorAction, IBlockPropertyAction<TextMarkerStyle>, IBlockPropertyAction, IPropertyAction, IEditorAction, IPropertyAction<TextMarkerStyle>
{
	public override string Id => "List.NumberedMarkerStyle";

	public override string DisplayName => "Numbered List Style";

	public override bool CanExecute(ITextEditorHost host)
	{
		if (host.IsReadOnly)
		{
			return false;
		}
		List[] lists = TextMarkerStyleRules.GetSelectedLists(host);
		foreach (List list in lists)
		{
			if (TextMarkerStyleRules.IsExtendedMarkerStyle(list.MarkerStyle))
			{
				return true;
			}
		}
		return false;
	}

	public override void Execute(ITextEditorHost host)
	{
	}

	public override object? GetState(ITextEditorHost host)
	{
		return GetValue(host);
	}

	/// <summary>
	/// Returns the style of the first numbered list in the selection, or Decimal when there is
	/// none.
	/// </summary>
	public TextMarkerStyle GetValue(ITextEditorHost host)
	{
		List[] lists = TextMarkerStyleRules.GetSelectedLists(host);
		for (int i = 0; i < lists.Length; i++)
		{
			if (TextMarkerStyleRules.IsExtendedMarkerStyle(lists[i].MarkerStyle))
			{
				return lists[i].MarkerStyle;
			}
		}
		return TextMarkerStyle.Decimal;
	}

	/// <summary>
	/// Only lists that already use an extended style are restyled, so a mixed selection leaves its
	/// bullet lists as they were. All changes share one undo unit.
	/// </summary>
	public void SetValue(ITextEditorHost host, TextMarkerStyle value)
	{
		List[] lists = TextMarkerStyleRules.GetSelectedLists(host);
		if (lists.Length == 0)
		{
			return;
		}
		IUndoManager undoManager = ((IInteractiveTextHost)host).TextDocument?.UndoManager;
		using IUndoScope edit = ((undoManager != null) ? undoManager.BeginUndoUnit("Change Numbered List Style", null) : null);
		for (int i = 0; i < lists.Length; i++)
		{
			if (TextMarkerStyleRules.IsExtendedMarkerStyle(lists[i].MarkerStyle))
			{
				lists[i].MarkerStyle = value;
			}
		}
	}

	/// <summary>
	/// True only when at least one numbered list exists and all numbered lists share one style.
	/// With Decimal, Decimal and a bullet list the result is true. With no numbered lists it is
	/// false.
	/// </summary>
	public bool HasConsistentValue(ITextEditorHost host)
	{
		List[] lists = TextMarkerStyleRules.GetSelectedLists(host);
		TextMarkerStyle? firstStyle = null;
		for (int i = 0; i < lists.Length; i++)
		{
			if (!TextMarkerStyleRules.IsExtendedMarkerStyle(lists[i].MarkerStyle))
			{
				continue;
			}
			if (!firstStyle.HasValue)
			{
				firstStyle = lists[i].MarkerStyle;
				continue;
			}
			if (lists[i].MarkerStyle != firstStyle)
			{
				return false;
			}
		}
		return firstStyle.HasValue;
	}

	public void ClearValue(ITextEditorHost host)
	{
	}
}
