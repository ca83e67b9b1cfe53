/*
 * Reads and changes the marker style of the lists in the current selection. Each member asks
 * TextMarkerStyleRules for the selected lists, then looks only at lists whose current style passes
 * IsStandardMarkerStyle and skips all others. Setting a value wraps every change in one undo unit,
 * so a single undo reverts all the affected lists.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Undo;
using Avalonia.Input;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class BulletMarkerStyleAction : EditorAction, IBlockPropertyAction<TextMarkerStyle>
{
    public override string Id => "List.BulletMarkerStyle";

    public override string DisplayName => "Bullet List Style";

    /// <summary>
    /// Enabled only in an editable host where at least one selected list has a standard style.
    /// </summary>
    public override bool CanExecute(ITextEditorHost host)
    {
        if (host.IsReadOnly)
            return false;

        foreach (var list in TextMarkerStyleRules.GetSelectedLists(host))
        {
            if (TextMarkerStyleRules.IsStandardMarkerStyle(list.MarkerStyle))
                return true;
        }

        return false;
    }

    public override void Execute(ITextEditorHost host)
    {
    }

    public override object? GetState(ITextEditorHost host) => GetValue(host);

    public TextMarkerStyle GetValue(ITextEditorHost host)
    {
        foreach (var list in TextMarkerStyleRules.GetSelectedLists(host))
        {
            if (TextMarkerStyleRules.IsStandardMarkerStyle(list.MarkerStyle))
                return list.MarkerStyle;
        }

        // Disc is the fallback when no selected list has a standard style, including an empty
        // selection.
        return TextMarkerStyle.Disc;
    }

    public void SetValue(ITextEditorHost host, TextMarkerStyle value)
    {
        var lists = TextMarkerStyleRules.GetSelectedLists(host);

        // Returning before the undo unit opens means an empty selection leaves no empty entry in
        // the undo history.
        if (lists.Length == 0)
            return;

        // With no document, the null-conditional yields null and no undo unit is opened, but the
        // lists are still changed.
        using var undoUnit = host.TextDocument?.UndoManager.BeginUndoUnit("Change Bullet List Style");

        for (var i = 0; i < lists.Length; i++)
        {
            if (TextMarkerStyleRules.IsStandardMarkerStyle(lists[i].MarkerStyle))
                lists[i].MarkerStyle = value;
        }
    }

    /// <summary>
    /// Compares only standard-styled lists. For example, Disc and Disc gives true, Disc and Circle
    /// gives false, and a selection with no standard list gives false.
    /// </summary>
    public bool HasConsistentValue(ITextEditorHost host)
    {
        var lists = TextMarkerStyleRules.GetSelectedLists(host);
        TextMarkerStyle? firstList = null;

        for (var i = 0; i < lists.Length; i++)
        {
            var listStyle = lists[i].MarkerStyle;
            if (!TextMarkerStyleRules.IsStandardMarkerStyle(listStyle))
                continue;

            if (firstList == null)
                firstList = listStyle;
            else if (listStyle != firstList)
                return false;
        }

        return firstList != null;
    }

    public void ClearValue(ITextEditorHost host)
    {
    }
}
