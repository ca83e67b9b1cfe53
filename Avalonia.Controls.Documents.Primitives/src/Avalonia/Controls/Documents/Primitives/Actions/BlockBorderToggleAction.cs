/*
 * Toggles a border on the current block targets as one undoable step. Turning it on gives each
 * target a uniform 1-unit border and a gray brush if it has none. Turning it off zeroes the
 * thickness and keeps any brush.
 */
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class BlockBorderToggleAction : EditorAction, IToggleAction
{
    private static readonly Thickness DefaultBlockBorder = new(1);
    private static readonly IBrush DefaultBlockBorderBrush = Brushes.Gray;

    public override string Id => "Block.BorderToggle";
    public override string DisplayName => "Block Border";

    public override bool CanExecute(ITextEditorHost host)
        => TableTargets.BlockSelectionOrContainer(host);

    public override void Execute(ITextEditorHost host)
    {
        // With no targets, a saved selection is restored once and the lookup retried; if that
        // still finds nothing, the command does nothing.
        var targets = GetTargets(host);
        if (targets.Length == 0)
        {
            if (!TableTargets.RestoreSavedSelectionIfNeeded(host))
                return;
            targets = GetTargets(host);
            if (targets.Length == 0)
                return;
        }

        // The new state is the inverse of IsChecked, so a mix of bordered and unbordered targets
        // reads as unchecked and gets borders on all of them.
        var on = !IsChecked(host);
        using (host.TextDocument?.UndoManager?.BeginUndoUnit(on ? "Enable Block Border" : "Disable Block Border"))
        {
            for (var i = 0; i < targets.Length; i++)
            {
                var el = targets[i];
                if (on)
                {
                    el.SetValue(Block.BorderThicknessProperty, DefaultBlockBorder);
                    // An existing brush is kept, so a custom border colour survives switching the
                    // border off and on again.
                    if (el.GetValue(Block.BorderBrushProperty) == null)
                        el.SetValue(Block.BorderBrushProperty, DefaultBlockBorderBrush);
                }
                else
                    el.SetValue(Block.BorderThicknessProperty, default(Thickness));
            }
        }
    }

    public bool IsChecked(ITextEditorHost host)
    {
        var targets = GetTargets(host);
        if (targets.Length == 0)
            return false;
        for (var i = 0; i < targets.Length; i++)
        {
            var t = targets[i].GetValue(Block.BorderThicknessProperty);
            // A target counts as bordered when any side is above zero; one target with all sides
            // at zero or below makes the whole toggle unchecked.
            if (t.Left <= 0 && t.Top <= 0 && t.Right <= 0 && t.Bottom <= 0)
                return false;
        }

        return true;
    }

    public override object? GetState(ITextEditorHost host) => IsChecked(host);

    private static RichTextElement[] GetTargets(ITextEditorHost host)
        => TableTargets.GetTargets(host);
}
