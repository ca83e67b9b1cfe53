/*
 * Pushes formatting records onto live document elements: text-level properties, inline decorations
 * and baseline, block layout and pagination, list items, table cells and table rows. Each property
 * follows one pattern: it is set when the record supplies a usable value and cleared back to its
 * default otherwise. So reapplying a record to a reused element never leaves a stale value behind.
 * Some checks treat certain values as unset, such as 0, NaN, empty arrays or spans of 1. Block
 * formatting finishes by handing border settings to a separate helper, which runs after all the
 * other properties.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

/// <summary>
/// Applies formatting data to runtime <see cref="RichTextElement"/> nodes.
/// </summary>
internal static class FormattingApplier
{
    /// <summary>
    /// Applies <see cref="TextElementFormatting"/> to a <see cref="RichTextElement"/>.
    /// Properties that are not specified are cleared.
    /// </summary>
    internal static void ApplyTextElementFormatting(RichTextElement element, TextElementFormatting formatting)
    {
        // A missing value calls ClearValue rather than assigning a default, so the property falls
        // back to inherited or style values.
        if (formatting.FontWeight.HasValue)
            element.FontWeight = formatting.FontWeight.Value;
        else
            element.ClearValue(RichTextElement.FontWeightProperty);

        if (formatting.FontStyle.HasValue)
            element.FontStyle = formatting.FontStyle.Value;
        else
            element.ClearValue(RichTextElement.FontStyleProperty);

        if (formatting.FontStretch.HasValue)
            element.FontStretch = formatting.FontStretch.Value;
        else
            element.ClearValue(RichTextElement.FontStretchProperty);

        // A size of zero or less counts as unspecified and clears the property.
        if (formatting.FontSize.HasValue && formatting.FontSize.Value > 0)
            element.FontSize = formatting.FontSize.Value;
        else
            element.ClearValue(RichTextElement.FontSizeProperty);

        // Both null and an empty family name clear the property instead of building a FontFamily.
        if (!string.IsNullOrEmpty(formatting.FontFamily))
            element.FontFamily = new FontFamily(formatting.FontFamily);
        else
            element.ClearValue(RichTextElement.FontFamilyProperty);

        // This relies on HasForeground implying that ForegroundArgb has a value. Nullable.Value
        // throws InvalidOperationException when it does not.
        if (formatting.HasForeground)
            element.Foreground = new SolidColorBrush(Color.FromUInt32(formatting.ForegroundArgb!.Value));
        else
            element.ClearValue(RichTextElement.ForegroundProperty);

        // The background brush is stored as an immutable copy via ToImmutable. The foreground
        // brush above is stored as the mutable SolidColorBrush.
        if (formatting.BackgroundArgb.HasValue)
            element.Background = new SolidColorBrush(Color.FromUInt32(formatting.BackgroundArgb.Value)).ToImmutable();
        else
            element.ClearValue(RichTextElement.BackgroundProperty);

        if (formatting.LetterSpacing.HasValue)
            element.LetterSpacing = formatting.LetterSpacing.Value;
        else
            element.ClearValue(RichTextElement.LetterSpacingProperty);

        // A null or zero-length feature array clears the property.
        if (formatting.FontFeatures is { Length: > 0 })
            element.FontFeatures = new FontFeatureCollection(formatting.FontFeatures);
        else
            element.ClearValue(RichTextElement.FontFeaturesProperty);
    }

    /// <summary>
    /// Applies <see cref="InlineFormatting"/> to a <see cref="RichInline"/>.
    /// Properties that are not specified are cleared.
    /// </summary>
    internal static void ApplyInlineFormatting(RichInline inline, InlineFormatting formatting)
    {
        // The flags must be present and nonzero. The underline style is passed along so that the
        // underline decoration matches it.
        if (formatting.TextDecorations.HasValue && formatting.TextDecorations.Value != 0)
            inline.TextDecorations = CreateTextDecorations(formatting.TextDecorations.Value, formatting.UnderlineStyle);
        else
            inline.ClearValue(RichInline.TextDecorationsProperty);

        // UnderlineStyle is also stored on the inline by itself, even when no underline flag is
        // set.
        if (formatting.UnderlineStyle.HasValue)
            inline.UnderlineStyle = formatting.UnderlineStyle.Value;
        else
            inline.ClearValue(RichInline.UnderlineStyleProperty);

        // Sub/sup: explicit BaselineAlignment wins; else map from the bool pair

        if (formatting.BaselineAlignment.HasValue)
            inline.BaselineAlignment = formatting.BaselineAlignment.Value;
        else if (formatting.IsSuperscript)
            inline.BaselineAlignment = BaselineAlignment.Superscript;
        else if (formatting.IsSubscript)
            inline.BaselineAlignment = BaselineAlignment.Subscript;
        else
            inline.ClearValue(RichInline.BaselineAlignmentProperty);
    }

    /// <summary>
    /// Creates the decoration collection for the given flags, with the underline in the given style.
    /// </summary>
    private static TextDecorationCollection CreateTextDecorations(
        TextDecorationFlags flags, UnderlineStyle? underlineStyle)
    {
        // A new collection is built on each call. Decorations are added in this order: underline,
        // strikethrough, overline. For example, Underline|Overline gives the underline decorations
        // followed by TextDecorations.Overline.
        var decs = new TextDecorationCollection();

        // The underline is built by UnderlineDecorations using the given style, while
        // strikethrough and overline use the stock TextDecorations sets.
        if ((flags & TextDecorationFlags.Underline) != 0)
            UnderlineDecorations.AddUnderlineDecorations(decs, underlineStyle);

        if ((flags & TextDecorationFlags.Strikethrough) != 0)
            decs.AddRange(TextDecorations.Strikethrough);

        if ((flags & TextDecorationFlags.Overline) != 0)
            decs.AddRange(TextDecorations.Overline);

        return decs;
    }

    /// <summary>
    /// Applies <see cref="BlockFormatting"/> to a <see cref="Block"/> element.
    /// Properties that are not specified are cleared.
    /// </summary>
    internal static void ApplyBlockFormatting(Block block, BlockFormatting formatting)
    {
        if (formatting.TextAlignment.HasValue)
            block.TextAlignment = formatting.TextAlignment.Value;
        else
            block.ClearValue(Block.TextAlignmentProperty);

        // A line height of 0 counts as unspecified.
        if (formatting.LineHeight.HasValue && formatting.LineHeight.Value != 0)
            block.LineHeight = formatting.LineHeight.Value;
        else
            block.ClearValue(Block.LineHeightProperty);

        // A NaN indent counts as unspecified, the same as null.
        if (formatting.TextIndent.HasValue && !double.IsNaN(formatting.TextIndent.Value))
            block.TextIndent = formatting.TextIndent.Value;
        else
            block.ClearValue(Block.TextIndentProperty);

        // An empty array clears the property instead of assigning no tab stops.
        if (formatting.TabStopPositions is { Length: > 0 })
            block.TabStopPositions = formatting.TabStopPositions;
        else
            block.ClearValue(Block.TabStopPositionsProperty);

        if (formatting.CornerRadius.HasValue)
            block.CornerRadius = formatting.CornerRadius.Value;
        else
            block.ClearValue(Block.CornerRadiusProperty);

        if (formatting.Margin.HasValue)
            block.Margin = formatting.Margin.Value;
        else
            block.ClearValue(Block.MarginProperty);

        if (formatting.Padding.HasValue)
            block.Padding = formatting.Padding.Value;
        else
            block.ClearValue(Block.PaddingProperty);

        if (formatting.FlowDirection.HasValue)
            block.FlowDirection = formatting.FlowDirection.Value;
        else
            block.ClearValue(Block.FlowDirectionProperty);

        // Pagination
        if (formatting.PageBreakBefore == true)
            block.BreakPageBefore = true;
        else
            block.ClearValue(Block.BreakPageBeforeProperty);

        // Only true is stored. Both false and null clear the property, so an explicit false comes
        // out the same as the default.
        if (formatting.KeepTogether == true)
            block.KeepTogether = true;
        else
            block.ClearValue(Block.KeepTogetherProperty);

        if (formatting.KeepWithNext == true)
            block.KeepWithNext = true;
        else
            block.ClearValue(Block.KeepWithNextProperty);

        // WidowControl exists only on paragraphs. Only false is stored, and true or null clears
        // it.
        if (block is Paragraph para)
        {
            if (formatting.WidowControl == false)
                para.WidowControl = false;
            else
                para.ClearValue(Paragraph.WidowControlProperty);
        }

        // Borders are applied last, after every other block property.
        ApplyBorderFormatting(block, formatting);
    }

    /// <summary>
    /// Applies border properties from BlockFormatting to a <see cref="Block"/>.
    /// </summary>
    private static void ApplyBorderFormatting(Block block, BlockFormatting formatting)
    {
        // A thickness equal to default, all zeros, is treated like no thickness.
        if (formatting.BorderThickness.HasValue && formatting.BorderThickness.Value != default)
            block.BorderThickness = formatting.BorderThickness.Value;
        else
            block.ClearValue(Block.BorderThicknessProperty);

        // A color value of 0 is treated as no brush and clears BorderBrush.
        if (formatting.BorderBrushArgb.HasValue && formatting.BorderBrushArgb.Value != 0)
            block.BorderBrush = new SolidColorBrush(Color.FromUInt32(formatting.BorderBrushArgb.Value));
        else
            block.ClearValue(Block.BorderBrushProperty);
    }

    /// <summary>
    /// Applies <see cref="BlockFormatting"/> to a <see cref="ListItem"/> element.
    /// </summary>
    internal static void ApplyListItemFormatting(ListItem item, BlockFormatting formatting)
    {
        // List items follow the block rules without pagination or widow control. Clearing uses a
        // mix of Block.* and ListItem.* property fields.
        if (formatting.TextAlignment.HasValue)
            item.TextAlignment = formatting.TextAlignment.Value;
        else
            item.ClearValue(Block.TextAlignmentProperty);

        if (formatting.LineHeight.HasValue && formatting.LineHeight.Value != 0)
            item.LineHeight = formatting.LineHeight.Value;
        else
            item.ClearValue(Block.LineHeightProperty);

        // A NaN indent clears ListItem.TextIndentProperty, as it does for blocks.
        if (formatting.TextIndent.HasValue && !double.IsNaN(formatting.TextIndent.Value))
            item.TextIndent = formatting.TextIndent.Value;
        else
            item.ClearValue(ListItem.TextIndentProperty);

        if (formatting.TabStopPositions is { Length: > 0 })
            item.TabStopPositions = formatting.TabStopPositions;
        else
            item.ClearValue(ListItem.TabStopPositionsProperty);

        if (formatting.Margin.HasValue)
            item.Margin = formatting.Margin.Value;
        else
            item.ClearValue(Block.MarginProperty);

        if (formatting.Padding.HasValue)
            item.Padding = formatting.Padding.Value;
        else
            item.ClearValue(Block.PaddingProperty);

        if (formatting.FlowDirection.HasValue)
            item.FlowDirection = formatting.FlowDirection.Value;
        else
            item.ClearValue(Block.FlowDirectionProperty);

        // Border handling is done inline here with the same zero checks as ApplyBorderFormatting.
        if (formatting.BorderThickness.HasValue && formatting.BorderThickness.Value != default)
            item.BorderThickness = formatting.BorderThickness.Value;
        else
            item.ClearValue(ListItem.BorderThicknessProperty);

        if (formatting.BorderBrushArgb.HasValue && formatting.BorderBrushArgb.Value != 0)
            item.BorderBrush = new SolidColorBrush(Color.FromUInt32(formatting.BorderBrushArgb.Value));
        else
            item.ClearValue(ListItem.BorderBrushProperty);

        if (formatting.CornerRadius.HasValue)
            item.CornerRadius = formatting.CornerRadius.Value;
        else
            item.ClearValue(ListItem.CornerRadiusProperty);
    }

    /// <summary>
    /// Applies <see cref="BlockFormatting"/> to a <see cref="TableCell"/>.
    /// </summary>
    internal static void ApplyTableCellFormatting(TableCell cell, BlockFormatting formatting)
    {
        // Cells get a subset of the block rules plus vertical alignment and spans. Indent, margin,
        // corner radius and tab stops are not touched.
        if (formatting.TextAlignment.HasValue)
            cell.TextAlignment = formatting.TextAlignment.Value;
        else
            cell.ClearValue(TableCell.TextAlignmentProperty);

        if (formatting.LineHeight.HasValue && formatting.LineHeight.Value != 0)
            cell.LineHeight = formatting.LineHeight.Value;
        else
            cell.ClearValue(TableCell.LineHeightProperty);

        if (formatting.Padding.HasValue)
            cell.Padding = formatting.Padding.Value;
        else
            cell.ClearValue(TableCell.PaddingProperty);

        if (formatting.BorderThickness.HasValue && formatting.BorderThickness.Value != default)
            cell.BorderThickness = formatting.BorderThickness.Value;
        else
            cell.ClearValue(TableCell.BorderThicknessProperty);

        if (formatting.BorderBrushArgb.HasValue && formatting.BorderBrushArgb.Value != 0)
            cell.BorderBrush = new SolidColorBrush(Color.FromUInt32(formatting.BorderBrushArgb.Value));
        else
            cell.ClearValue(TableCell.BorderBrushProperty);

        if (formatting.FlowDirection.HasValue)
            cell.FlowDirection = formatting.FlowDirection.Value;
        else
            cell.ClearValue(TableCell.FlowDirectionProperty);

        // Vertical alignment appears only in the table cell path.
        if (formatting.VerticalAlignment.HasValue)
            cell.VerticalAlignment = formatting.VerticalAlignment.Value;
        else
            cell.ClearValue(TableCell.VerticalAlignmentProperty);

        // A span of 1 or less clears the property. For example, ColumnSpan 1 clears it and 3 sets
        // it.
        if (formatting.ColumnSpan.HasValue && formatting.ColumnSpan.Value > 1)
            cell.ColumnSpan = formatting.ColumnSpan.Value;
        else
            cell.ClearValue(TableCell.ColumnSpanProperty);

        if (formatting.RowSpan.HasValue && formatting.RowSpan.Value > 1)
            cell.RowSpan = formatting.RowSpan.Value;
        else
            cell.ClearValue(TableCell.RowSpanProperty);
    }

    /// <summary>
    /// Applies <see cref="BlockFormatting"/> to a <see cref="TableRow"/>.
    /// </summary>
    internal static void ApplyTableRowFormatting(TableRow row, BlockFormatting formatting)
    {
        // MinHeight sets the row's Height. A height of zero or less clears it.
        if (formatting.MinHeight.HasValue && formatting.MinHeight.Value > 0)
            row.Height = formatting.MinHeight.Value;
        else
            row.ClearValue(TableRow.HeightProperty);
    }
}
