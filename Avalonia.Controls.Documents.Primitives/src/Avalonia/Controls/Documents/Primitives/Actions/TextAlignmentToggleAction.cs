/*
 * Defines a checkable action that applies one fixed text alignment to the targeted blocks. Execute
 * writes that alignment through the block-property base. IsChecked is true only when every
 * targeted block already has an equivalent alignment. The list of available values holds just that
 * one alignment.
 */
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Media;
using System.Collections.Generic;
using System.ComponentModel;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Toggle alignment to a specific value.
/// </summary>
public sealed class TextAlignmentToggleAction : BlockPropertyAction<TextAlignment>, IToggleAction
{
    private readonly TextAlignment alignment;
    private readonly string? id;
    private readonly string? displayName;
    private readonly TextAlignment[] availableValues;

    /// <summary>
    /// Leaves id and display name null, so the getters build them from the alignment; for example,
    /// Center gives "Block.TextAlignment.Center" and "Align Center".
    /// </summary>
    internal TextAlignmentToggleAction(TextAlignment value)
    {
        this.alignment = value;
        this.availableValues = [value];
    }

    /// <summary>
    /// Creates a toggle for the given alignment with a custom id suffix and display name.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public TextAlignmentToggleAction(TextAlignment value, string idSuffix, string displayName)
        : this(value)
    {
        id = "Block.TextAlignment." + idSuffix;
        this.displayName = displayName;
    }

    /// <inheritdoc/>
    public override string Id => id ?? $"Block.TextAlignment.{alignment}";

    /// <inheritdoc/>
    public override string DisplayName => displayName ?? (alignment == TextAlignment.Justify ? "Justify" : $"Align {alignment}");

    /// <inheritdoc/>
    protected override StyledProperty<TextAlignment> Property => Block.TextAlignmentProperty;

    /// <inheritdoc/>
    public override IEnumerable<TextAlignment> GetAvailableValues() => availableValues;

    /// <inheritdoc/>
    public override void Execute(ITextEditorHost host) => SetValue(host, alignment);

    /// <inheritdoc/>
    public bool IsChecked(ITextEditorHost host)
    {
        var blocks = ResolveTargetElements(host);
        if (blocks.Length == 0)
        {
            // With no target blocks there is nothing to report as checked.
            return false;
        }

        var normalized = Normalize(alignment);

        for (int i = 0; i < blocks.Length; i++)
        {
            // Both sides are normalized, so a block stored as Start still counts as checked for a
            // Left toggle, and End counts for Right.
            if (Normalize(((AvaloniaObject)blocks[i]).GetValue<TextAlignment>(Property)) != normalized)
            {
                return false;
            }
        }

        return true;
    }

    private static TextAlignment Normalize(TextAlignment v)
    {
        return v switch
        {
            TextAlignment.Start => TextAlignment.Left,
            TextAlignment.End => TextAlignment.Right,
            _ => v,
        };
    }
}
