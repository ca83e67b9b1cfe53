/*
 * Shared base for actions that read and write one styled property on block-level targets found
 * through TableTargets. Reads use the first target. Writes and clears apply to every target inside
 * one undo unit named from DisplayName. When the current selection yields no targets, a saved
 * selection is restored once before giving up. Subclasses supply Property and may narrow
 * ResolveTargetElements.
 */
using Avalonia.Controls.Documents;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Base action for modifying block-level text element properties.
/// </summary>
public abstract class BlockPropertyAction<T> : EditorAction, IBlockPropertyAction<T>
{
    protected abstract StyledProperty<T> Property { get; }
    
    public virtual IEnumerable<T>? GetAvailableValues() => null;

    protected virtual RichTextElement[] ResolveTargetElements(ITextEditorHost host) =>
        TableTargets.GetTargets(host);

    protected RichTextElement? ResolveTargetElement(ITextEditorHost host)
    {
        var targets = ResolveTargetElements(host);
        return targets.Length == 0 ? null : targets[0];
    }

    public override bool CanExecute(ITextEditorHost host)
    {
        if (host.IsReadOnly)
            return false;
        // The action is enabled when a target resolves now, or when TableTargets reports a block
        // selection or container that a later restore could turn into targets.
        return ResolveTargetElement(host) != null || TableTargets.BlockSelectionOrContainer(host);
    }

    public virtual T? GetValue(ITextEditorHost host)
    {
        var element = ResolveTargetElement(host);
        if (element == null)
            return default;
        return element.GetValue(Property);
    }

    public virtual void SetValue(ITextEditorHost host, T? value)
    {
        // A null value is ignored rather than written; use ClearValue to remove a local value.
        if (value == null)
            return;

        var elements = GetTargetsWithRestore(host);
        if (elements.Length == 0)
            return;

        using (host.TextDocument?.UndoManager?.BeginUndoUnit($"Set {DisplayName}"))
        {
            foreach (var element in elements)
                element.SetValue(Property, value);
        }
    }

    /// <summary>
    /// Tries the current targets first. If there are none, it restores the saved selection once and
    /// resolves again, returning an empty array when the restore fails.
    /// </summary>
    private RichTextElement[] GetTargetsWithRestore(ITextEditorHost host)
    {
        var targets = ResolveTargetElements(host);
        if (targets.Length > 0)
            return targets;
        if (!TableTargets.RestoreSavedSelectionIfNeeded(host))
            return targets;
        return ResolveTargetElements(host);
    }

    public virtual bool HasConsistentValue(ITextEditorHost host)
    {
        var targets = ResolveTargetElements(host);
        if (targets.Length == 0)
            return false;
        // A single target always counts as consistent. With several, every value is compared to
        // the first using the default equality for T.
        if (targets.Length == 1)
            return true;

        var first = targets[0].GetValue(Property);
        for (var i = 1; i < targets.Length; i++)
        {
            var value = targets[i].GetValue(Property);
            if (!EqualityComparer<T>.Default.Equals(first, value))
                return false;
        }

        return true;
    }

    public override object? GetState(ITextEditorHost host) => GetValue(host);

    /// <summary>
    /// Empty on purpose: changes go through SetValue and ClearValue, not Execute.
    /// </summary>
    public override void Execute(ITextEditorHost host)
    {
    }

    public virtual void ClearValue(ITextEditorHost host)
    {
        var elements = GetTargetsWithRestore(host);
        if (elements.Length == 0)
            return;

        using (host.TextDocument?.UndoManager?.BeginUndoUnit($"Clear {DisplayName}"))
        {
            foreach (var element in elements)
                element.ClearValue(Property);
        }
    }
}
