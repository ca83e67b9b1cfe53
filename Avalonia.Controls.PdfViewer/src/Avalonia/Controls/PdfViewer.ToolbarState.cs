/*
 * Keeps the PDF viewer's annotation toolbar in step with its state: text formatting, color
 * swatches, hex color entry, and the mutually exclusive tool and shape toggles. A swatch click or
 * Enter in the hex box sets TextAnnotationTextColor, calls RefreshAsync and then
 * SaveTextFormatToSlot; UpdateSwatchSelection and RefreshHexColorText read that color back into
 * the controls. The toggle-clearing methods raise isSyncingToggles or isShapeSelecting while they
 * change IsChecked, then remove entries from ActiveAnnotationKinds or reset SelectedShapeType.
 * Most methods null-check their control references and return or skip when a control is absent.
 */
using System;
using Avalonia;
using Avalonia.Controls.Metadata;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    /// <summary>
    /// Acts only when the slot differs from the last one recorded, so repeated calls with the same
    /// slot do nothing. Only the Single and Double slots restore a saved text format; any other new
    /// slot is just recorded.
    /// </summary>
    private void UpdateLoadState()
    {
        var state = GetAnnotationStateSlot();
        if (state == currentLoadState) return;

        currentLoadState = state;

        if (state == AnnotationStateSlot.Single || state == AnnotationStateSlot.Double)
        {
            RestoreTextFormatFromSlot(state);
        }
    }

    /// <summary>
    /// Same effect as SelectFirstCarouselItemOnClick; the two differ only in event-args type, so
    /// this one fits a plain EventArgs event.
    /// </summary>
    private void SelectFirstCarouselItem(object? sender, EventArgs e)
    {
        if (formatCarousel is not null) formatCarousel.SelectedIndex = 0;
    }

    private void SelectSecondCarouselItem(object? sender, RoutedEventArgs e)
    {
        if (formatCarousel is not null) formatCarousel.SelectedIndex = 1;
    }

    private void SelectFirstCarouselItemOnClick(object? sender, RoutedEventArgs e)
    {
        if (formatCarousel is not null) formatCarousel.SelectedIndex = 0;
    }

    /// <summary>
    /// Order is all single colors, then every first member of the pairs, then every second member,
    /// so pair members are not adjacent: pairs (A,B),(C,D) give A, C, B, D. A color listed twice
    /// yields two buttons, and both get the selected marker.
    /// </summary>
    private void RebuildColorSwatches()
    {
        if (textColorSwatchPanel is null) return;
        textColorSwatchPanel.Children.Clear();

        foreach (var color in colorSwatches)
            AddTextColorSwatch(color);
        foreach (var pair in colorPairSwatches)
            AddTextColorSwatch(pair.Item1);
        foreach (var pair in colorPairSwatches)
            AddTextColorSwatch(pair.Item2);

        // New buttons start without the selected class, so the marker is reapplied after each
        // rebuild.
        UpdateSwatchSelection();
    }

    private void AddTextColorSwatch(Avalonia.Media.Color color)
    {
        var swatch = new Button
        {
            Background = new Avalonia.Media.SolidColorBrush(color),
            Tag = color
        };
        swatch.Classes.Add("color-swatch");
        // Only pure white gets an explicit light gray border brush; other swatches keep whatever
        // border the style gives them.
        if (color == Avalonia.Media.Colors.White)
            swatch.BorderBrush = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(224, 224, 224));
        swatch.Click += OnColorSwatchClicked;
        // Callers must have checked textColorSwatchPanel for null first, as RebuildColorSwatches does.
        textColorSwatchPanel!.Children.Add(swatch);
    }

    private void OnColorSwatchClicked(object? sender, RoutedEventArgs e)
    {
        if (sender is not Button btn || btn.Tag is not Avalonia.Media.Color c) return;

        // Alpha is forced to 255, so a swatch click drops any transparency entered earlier through
        // the hex box, and the Tag color's own alpha is not used.
        TextAnnotationTextColor = new Avalonia.Controls.Pdf.Core.PdfAnnotationColor(
            c.R, c.G, c.B, 255);
        RefreshAsync();
        SaveTextFormatToSlot();

        // The carousel returns to its first item once a color is chosen.
        if (formatCarousel is not null)
            formatCarousel.SelectedIndex = 0;
    }

    private void UpdateSwatchSelection()
    {
        if (textColorSwatchPanel is null) return;
        var current = TextAnnotationTextColor;
        foreach (var child in textColorSwatchPanel.Children)
        {
            if (child is not Button btn) continue;
            if (btn.Tag is not Avalonia.Media.Color c) continue;

            // Only RGB is compared, so a current color of 1A2B3C80 still marks the 1A2B3C swatch
            // as selected.
            bool match = c.R == current.R && c.G == current.G && c.B == current.B;
            if (match && !btn.Classes.Contains("color-swatch-selected"))
                btn.Classes.Add("color-swatch-selected");
            else if (!match && btn.Classes.Contains("color-swatch-selected"))
                btn.Classes.Remove("color-swatch-selected");
        }
    }

    private void RefreshHexColorText()
    {
        if (textColorHexInput is null) return;
        var c = TextAnnotationTextColor;
        // Alpha is written only when below 255: (255,0,0,128) gives "FF000080", opaque red gives
        // "FF0000". No '#' is added, and TryParseHexColor accepts input with or without one.
        textColorHexInput.Text = c.A < 255
            ? $"{c.R:X2}{c.G:X2}{c.B:X2}{c.A:X2}"
            : $"{c.R:X2}{c.G:X2}{c.B:X2}";
    }

    private void OnHexColorInputKeyDown(object? sender, KeyEventArgs e)
    {
        // Only Enter acts; other keys pass through without being marked handled.
        if (e.Key != Avalonia.Input.Key.Enter) return;
        if (textColorHexInput is null) return;

        if (TryParseHexColor(textColorHexInput.Text, out var parsed))
        {
            TextAnnotationTextColor = parsed;
            RefreshAsync();
            SaveTextFormatToSlot();
        }
        else
        {
            // Invalid input is replaced by the current color's text, so the typed value is
            // discarded.
            RefreshHexColorText();
        }
        // Marked handled on both the success and the failure path.
        e.Handled = true;
    }

    private static bool TryParseHexColor(string? hex, out Avalonia.Controls.Pdf.Core.PdfAnnotationColor result)
    {
        result = default;
        if (string.IsNullOrWhiteSpace(hex)) return false;

        // TrimStart removes every leading '#', so " ##ff8800 " becomes "ff8800". Six digits give
        // an opaque RRGGBB color; eight are read as RRGGBBAA.
        var trimmed = hex.Trim().TrimStart('#');
        if (trimmed.Length != 6 && trimmed.Length != 8) return false;

        // Convert.ToByte throws on characters that are not hex digits, such as "GG"; the catch
        // turns that into a false result with result left at default.
        try
        {
            byte r = Convert.ToByte(trimmed.Substring(0, 2), 16);
            byte g = Convert.ToByte(trimmed.Substring(2, 2), 16);
            byte b = Convert.ToByte(trimmed.Substring(4, 2), 16);
            byte a = 255;
            if (trimmed.Length == 8)
                a = Convert.ToByte(trimmed.Substring(6, 2), 16);

            result = new Avalonia.Controls.Pdf.Core.PdfAnnotationColor(r, g, b, a);
            return true;
        }
        catch { return false; }
    }

    /// <summary>
    /// Without an open text editor or a current page there is nothing to style, so it returns
    /// early.
    /// </summary>
    private void ApplyTextAnnotationStyle()
    {
        if (textEditor is null || currentPage is null) return;

        var attrs = TextAnnotationFontAttributes;
        var weight = attrs.HasFlag(FontAttributes.Bold)
            ? Avalonia.Media.FontWeight.Bold
            : Avalonia.Media.FontWeight.Normal;
        var style = attrs.HasFlag(FontAttributes.Italic)
            ? Avalonia.Media.FontStyle.Italic
            : Avalonia.Media.FontStyle.Normal;

        // Any alignment value other than Center or Right falls back to Left.
        var hAlign = TextAnnotationTextAlign switch
        {
            TextAnnotationAlignment.Center => Avalonia.Layout.HorizontalAlignment.Center,
            TextAnnotationAlignment.Right => Avalonia.Layout.HorizontalAlignment.Right,
            _ => Avalonia.Layout.HorizontalAlignment.Left
        };

        var c = TextAnnotationTextColor;
        // FromArgb takes alpha first, so the annotation color's transparency carries over; the
        // caret uses the same brush as the text.
        var brush = new Avalonia.Media.SolidColorBrush(
            Avalonia.Media.Color.FromArgb(c.A, c.R, c.G, c.B));

        textEditor.FontFamily = new Avalonia.Media.FontFamily(TextAnnotationFont);
        // Font size follows page zoom with a floor of 8: size 12 at scale 0.5 gives 6, raised to
        // 8; at scale 2 it gives 24.
        textEditor.FontSize = Math.Max(8, TextAnnotationFontSize * currentPage.Scale);
        textEditor.FontWeight = weight;
        textEditor.FontStyle = style;
        textEditor.Foreground = brush;
        textEditor.CaretBrush = brush;
        textEditor.HorizontalContentAlignment = hAlign;
    }

    /// <summary>
    /// Unlike ClearAnnotationTools, this also unchecks the note button, clears stamp label
    /// selection first, and empties ActiveAnnotationKinds completely.
    /// </summary>
    private void ClearAnnotationToggles()
    {
        ClearStampLabelSelection();

        // The flag is held only while the checks change; finally lowers it even if a setter
        // throws.
        isSyncingToggles = true;
        try
        {
            if (drawButton is not null) drawButton.IsChecked = false;
            if (highlightButton is not null) highlightButton.IsChecked = false;
            if (strikeoutButton is not null) strikeoutButton.IsChecked = false;
            if (squigglyButton is not null) squigglyButton.IsChecked = false;
            if (noteButton is not null) noteButton.IsChecked = false;
        }
        finally
        {
            isSyncingToggles = false;
        }

        ActiveAnnotationKinds.Clear();
    }

    /// <summary>
    /// Same as ClearShapeSelectionAndNotify except that ResetAnnotationState is not called at the
    /// end.
    /// </summary>
    private void ClearShapeSelection()
    {
        // isShapeSelecting is held only while the shape toggles are unchecked and is lowered in
        // finally.
        isShapeSelecting = true;
        try
        {
            if (RectangleShapeToggle is not null) RectangleShapeToggle.IsChecked = false;
            if (CircleShapeToggle is not null) CircleShapeToggle.IsChecked = false;
            if (LineShapeToggle is not null) LineShapeToggle.IsChecked = false;
            if (ArrowShapeToggle is not null) ArrowShapeToggle.IsChecked = false;
            if (PolygonShapeToggle is not null) PolygonShapeToggle.IsChecked = false;
            if (StarShapeToggle is not null) StarShapeToggle.IsChecked = false;
        }
        finally
        {
            isShapeSelecting = false;
        }

        SelectedShapeType = ShapeType.None;
        shapeDropDown?.Classes.Remove("shape-active");
        UpdateShapeDropDownIcon();
    }

    private void ClearShapeSelectionAndNotify()
    {
        isShapeSelecting = true;
        try
        {
            if (RectangleShapeToggle is not null) RectangleShapeToggle.IsChecked = false;
            if (CircleShapeToggle is not null) CircleShapeToggle.IsChecked = false;
            if (LineShapeToggle is not null) LineShapeToggle.IsChecked = false;
            if (ArrowShapeToggle is not null) ArrowShapeToggle.IsChecked = false;
            if (PolygonShapeToggle is not null) PolygonShapeToggle.IsChecked = false;
            if (StarShapeToggle is not null) StarShapeToggle.IsChecked = false;
        }
        finally
        {
            isShapeSelecting = false;
        }

        SelectedShapeType = ShapeType.None;
        shapeDropDown?.Classes.Remove("shape-active");
        UpdateShapeDropDownIcon();

        ResetAnnotationState();
    }

    /// <summary>
    /// The icon changes only when the geometry is set and the drop-down's content is a PathIcon.
    /// </summary>
    private void UpdateShapeDropDownIcon()
    {
        if (shapeIconGeometry is not null && shapeDropDown?.Content is PathIcon icon)
            icon.Data = shapeIconGeometry;
    }

    /// <summary>
    /// Leaves the note button and its kind untouched; only the four kinds paired with the draw,
    /// highlight, strikeout and squiggly buttons are removed.
    /// </summary>
    private void ClearAnnotationTools()
    {
        isSyncingToggles = true;
        try
        {
            if (drawButton is not null) drawButton.IsChecked = false;
            if (highlightButton is not null) highlightButton.IsChecked = false;
            if (strikeoutButton is not null) strikeoutButton.IsChecked = false;
            if (squigglyButton is not null) squigglyButton.IsChecked = false;
        }
        finally
        {
            isSyncingToggles = false;
        }

        ActiveAnnotationKinds.Remove(OperationCode.Code9);
        ActiveAnnotationKinds.Remove(OperationCode.Code10);
        ActiveAnnotationKinds.Remove(OperationCode.Code12);
        ActiveAnnotationKinds.Remove(OperationCode.Code11);
    }

    /// <summary>
    /// Keeps the button and kind matching the given kind and clears the other three; it neither
    /// checks that button nor adds the kind. A kind outside these four clears all four, and the
    /// note button is never touched.
    /// </summary>
    private void SyncAnnotationToggles(OperationCode kind)
    {
        isSyncingToggles = true;
        try
        {
            if (kind != OperationCode.Code9 && drawButton is not null) drawButton.IsChecked = false;
            if (kind != OperationCode.Code10 && highlightButton is not null) highlightButton.IsChecked = false;
            if (kind != OperationCode.Code12 && strikeoutButton is not null) strikeoutButton.IsChecked = false;
            if (kind != OperationCode.Code11 && squigglyButton is not null) squigglyButton.IsChecked = false;
        }
        finally
        {
            isSyncingToggles = false;
        }

        if (kind != OperationCode.Code9) ActiveAnnotationKinds.Remove(OperationCode.Code9);
        if (kind != OperationCode.Code10) ActiveAnnotationKinds.Remove(OperationCode.Code10);
        if (kind != OperationCode.Code12) ActiveAnnotationKinds.Remove(OperationCode.Code12);
        if (kind != OperationCode.Code11) ActiveAnnotationKinds.Remove(OperationCode.Code11);
    }

    /// <summary>
    /// Unchecks only the note button and removes its paired kind, leaving the other tools as they
    /// are.
    /// </summary>
    private void ClearNoteToggle()
    {
        isSyncingToggles = true;
        try
        {
            if (noteButton is not null) noteButton.IsChecked = false;
        }
        finally
        {
            isSyncingToggles = false;
        }

        ActiveAnnotationKinds.Remove(OperationCode.Code28);
    }

    /// <summary>
    /// Disarms the note tool and unchecks NoteToggle without raising isSyncingToggles and without
    /// changing ActiveAnnotationKinds.
    /// </summary>
    private void ClearColorPickerToggle()
    {
        NoteToolArmed = false;
        if (NoteToggle is not null) NoteToggle.IsChecked = false;
    }
}
