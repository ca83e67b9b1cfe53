/*
 * Toggles the target paragraphs in or out of a list of one kind, numbered or bullet, decided by
 * the marker style given at construction. IsChecked drives Execute: when every target paragraph
 * already sits in a list of the matching kind, Execute removes them from lists, and otherwise it
 * adds them. Both paths run inside one undo unit whose label follows the same check.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Undo;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed partial class ListToggleAction : EditorAction, IToggleAction, IEditorAction
{
	private readonly TextMarkerStyle defaultMarkerStyle;

	/// <summary>
	/// True when the default marker style counts as an extended (numbered) style. IsChecked and the
	/// default Id and DisplayName all depend on it.
	/// </summary>
	private readonly bool isNumbered;

	private readonly string? customId;

	private readonly string? customDisplayName;

	/// <summary>
	/// A custom id, when given, replaces the default that is picked by list kind.
	/// </summary>
	public override string Id => this.customId ?? (this.isNumbered ? "List.ToggleNumberedList" : "List.ToggleBulletList");

	public override string DisplayName => this.customDisplayName ?? (this.isNumbered ? "Numbered List" : "Bullet List");

	internal ListToggleAction(TextMarkerStyle defaultMarkerStyle)
	{
		this.defaultMarkerStyle = defaultMarkerStyle;
		this.isNumbered = TextMarkerStyleRules.IsExtendedMarkerStyle(defaultMarkerStyle);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public ListToggleAction(TextMarkerStyle defaultMarkerStyle, string? id, string? displayName)
		: this(defaultMarkerStyle)
	{
		this.customId = id;
		this.customDisplayName = displayName;
	}

	public override bool CanExecute(ITextEditorHost host)
	{
		return TableTargets.CanToggleList(host);
	}

	public override void Execute(ITextEditorHost host)
	{
		TextDocument textDocument = ((IInteractiveTextHost)host).TextDocument;
		if (textDocument == null)
		{
			return;
		}
		if (!TableTargets.HasTargetParagraphs(host))
		{
			return;
		}
		// The label is chosen before any change, so IsChecked here and at the branch below see the
		// same document. The scope is disposed when the method returns, so the whole add or remove
		// undoes as one step.
		IUndoManager undoManager = ((IInteractiveTextHost)host).TextDocument?.UndoManager;
		using IUndoScope edit = ((undoManager != null) ? undoManager.BeginUndoUnit(IsChecked(host) ? "Remove List" : "Create List", null) : null);
		if (IsChecked(host))
		{
			RemoveFromLists(host, textDocument);
		}
		else
		{
			AddToLists(host, textDocument);
		}
	}

	/// <summary>
	/// Fails as soon as any paragraph has no model, has no list ancestor, or has a list of the
	/// other kind. For example, with the numbered action, one paragraph in a numbered list plus one
	/// in a bullet list gives false.
	/// </summary>
	public bool IsChecked(ITextEditorHost host)
	{
		if (((IInteractiveTextHost)host).TextDocument == null)
		{
			return false;
		}
		RichTextElement[] paragraphs = TableTargets.ResolveTargetElements(host, TextDocumentNodeKind.Paragraph);
		if (paragraphs.Length == 0)
		{
			return false;
		}
		for (int i = 0; i < paragraphs.Length; i++)
		{
			RichTextElement richTextElement = paragraphs[i];
			if (richTextElement.Model == null)
			{
				return false;
			}
			List list = TextDocument.FindAncestorOfKind(richTextElement.Model, TextDocumentNodeKind.List)?.Owner as List;
			if (list == null)
			{
				return false;
			}
			if (TextMarkerStyleRules.IsExtendedMarkerStyle(list.MarkerStyle) != isNumbered)
			{
				return false;
			}
		}
		return true;
	}

	public override object? GetState(ITextEditorHost host)
	{
		return IsChecked(host);
	}
}
