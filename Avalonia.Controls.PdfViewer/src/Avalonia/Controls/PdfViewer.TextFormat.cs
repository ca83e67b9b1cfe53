/*
 * Handles the toolbar's shape and text-annotation tools in the PDF viewer. The shape toggles act
 * as one mutually exclusive group, and switching between a line-style shape and a filled shape
 * swaps in that kind's saved stroke settings. The font, size, bold/italic/underline and alignment
 * handlers update the TextAnnotation* properties, call RefreshAsync, and save the values into one
 * of two stored default sets chosen by GetAnnotationStateSlot. RestoreTextFormatFromSlot loads a
 * stored set back, and SyncTextFormatControls pushes the properties into the combos, toggles and
 * color indicators. The flags isTextStyleOpen and isShapeSelecting are raised while this code sets
 * controls itself, so the change handlers that fire return early instead of writing back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Collections;
using Avalonia.Controls.Pdf;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Platform.Storage;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using AvComp = Avalonia.Controls.Pdf;
using Avalonia.Platform;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.Controls.Metadata;
using Avalonia.Markup.Xaml;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Styling;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// Checking a shape toggle makes its shape the active tool and unchecks the other shape
    /// toggles; unchecking it leaves no shape selected. Both paths then close the drop-down flyout
    /// and rebuild the annotation panel.
    /// </summary>
    private void OnShapeButtonClicked(object? sender, RoutedEventArgs e)
    {
        // isShapeSelecting is true while the loop below unchecks sibling toggles, so any click
        // events those changes raise are ignored here.
        if (isShapeSelecting || shapeDropDown is null)
            return;

        if (sender is not ToggleButton tb)
            return;

        var shapeType = GetShapeTypeForButton(tb);

        if (tb.IsChecked == true)
        {
            // Uncheck all other shape items
            isShapeSelecting = true;
            try
            {
                // These are the six known shape toggles; null entries are skipped, and so is the
                // clicked button.
                foreach (var item in new[]
                {
                    LineShapeToggle, RectangleShapeToggle, CircleShapeToggle,
                    ArrowShapeToggle, PolygonShapeToggle, StarShapeToggle
                })
                {
                    if (item is not null && item != tb)
                        item.IsChecked = false;
                }
            }
            finally
            {
                isShapeSelecting = false;
            }

            // Lines and arrows use a stroke-only setting set, while the other shapes use stroke
            // plus fill. hasShapeStroke records which set is currently loaded into the
            // ShapeStroke* properties.
            bool isLineOrArrow = shapeType == ShapeType.Line || shapeType == ShapeType.Arrow;

            // Values are swapped only when moving between the two kinds: the current values go
            // into the fields of the kind being left, then the other kind's fields are loaded. For
            // example, going from Rectangle to Arrow saves color, fill and width into
            // defaultFillColor, shapeFillColor and defaultBorderWidth, then loads
            // defaultStrokeColor and savedLineStrokeWidth with no fill.
            if (isLineOrArrow != hasShapeStroke)
            {
                if (hasShapeStroke)
                {
                    defaultStrokeColor = ShapeStrokeColor;
                    savedLineStrokeWidth = ShapeStrokeWidth;
                }
                else
                {
                    defaultFillColor = ShapeStrokeColor;
                    shapeFillColor = ShapeFillColor;
                    defaultBorderWidth = ShapeStrokeWidth;
                }

                if (isLineOrArrow)
                {
                    ShapeStrokeColor = defaultStrokeColor;
                    ShapeFillColor = null;
                    ShapeStrokeWidth = savedLineStrokeWidth;
                }
                else
                {
                    ShapeStrokeColor = defaultFillColor;
                    ShapeFillColor = shapeFillColor;
                    ShapeStrokeWidth = defaultBorderWidth;
                }

                hasShapeStroke = isLineOrArrow;
            }

            // This is set after the stroke swap, so the stroke properties already match the new
            // shape kind.
            SelectedShapeType = shapeType;

            // Sync the button icon Data with the selected submenu item
            if (tb.Content is PathIcon newBtnIcon && shapeDropDown.Content is PathIcon btnIcon)
                btnIcon.Data = newBtnIcon.Data;

            // The Contains check keeps the class from being added a second time on repeated
            // selections.
            if (!shapeDropDown.Classes.Contains("shape-active"))
                shapeDropDown.Classes.Add("shape-active");

            // Deselect any selected annotation so it doesn't conflict
            // with the new shape being drawn.
            ClearSelection();
            // All other tools are turned off so that only the shape tool stays active.
            ClearAnnotationToggles();
            ResetTextToggle();
            ClearColorPickerToggle();
            UncheckTextSelect();
            ClearNoteToggle();
            ResetDrawToggle();
        }
        else
        {
            // Unchecking the active shape leaves no shape tool, and UpdateShapeDropDownIcon resets
            // the drop-down's icon.
            SelectedShapeType = ShapeType.None;
            shapeDropDown.Classes.Remove("shape-active");
            UpdateShapeDropDownIcon();
        }

        // Close the dropdown flyout
        if (shapeDropDown.Flyout is Flyout flyout)
        {
            // This is captured before Hide, so HideDropDownFlyout runs only when this flyout was
            // the one tracked as open.
            var wasOpen = ReferenceEquals(OpenFlyout, flyout);
            flyout.Hide();
            if (wasOpen)
                HideDropDownFlyout();
        }

        RebuildAnnotationPanel();
    }

    /// <summary>
    /// Buttons are matched by reference to the named toggles; any other button yields
    /// ShapeType.None.
    /// </summary>
    private ShapeType GetShapeTypeForButton(ToggleButton tb)
    {
        if (ReferenceEquals(tb, LineShapeToggle)) return ShapeType.Line;
        if (ReferenceEquals(tb, RectangleShapeToggle)) return ShapeType.Rectangle;
        if (ReferenceEquals(tb, CircleShapeToggle)) return ShapeType.Circle;
        if (ReferenceEquals(tb, ArrowShapeToggle)) return ShapeType.Arrow;
        if (ReferenceEquals(tb, PolygonShapeToggle)) return ShapeType.Polygon;
        if (ReferenceEquals(tb, StarShapeToggle)) return ShapeType.Star;
        return ShapeType.None;
    }

    /// <summary>
    /// Deactivates the Draw toggle when another toolbar button takes over.
    /// </summary>
    private void ResetDrawToggle()
    {
        if (DrawToggle is not null)
            DrawToggle.IsChecked = false;

        // Clear the AnnotationMode if it was Draw
        if (AnnotationMode == AnnotationMode.Draw)
            AnnotationMode = AnnotationMode.None;
    }

    /// <summary>
    /// Checking the Text toggle clears every other tool, including any shape selection, and then
    /// selects ShapeType.Text. Unchecking it resets the selection only if it is still Text, so a
    /// tool chosen in the meantime is kept.
    /// </summary>
    private void OnTextToolClicked(object? sender, RoutedEventArgs e)
    {
        if (sender is not ToggleButton tb)
            return;

        if (tb.IsChecked == true)
        {
            ClearAnnotationToggles();
            ClearShapeSelectionAndNotify();
            ResetDrawToggle();
            ClearColorPickerToggle();
            UncheckTextSelect();
            ClearNoteToggle();
            // Deselect any annotation/shape so it doesn't conflict with a new text edit
            ClearSelection();
            SelectedShapeType = ShapeType.Text;
        }
        else if (SelectedShapeType == ShapeType.Text)
        {
            SelectedShapeType = ShapeType.None;
        }

        RebuildAnnotationPanel();
    }

    /// <summary>
    /// Deactivates the Text toggle button.
    /// </summary>
    private void ResetTextToggle()
    {
        if (TextToggle is not null)
            TextToggle.IsChecked = false;
        // Only the Text selection is cleared; a different selected shape is left as it is.
        if (SelectedShapeType == ShapeType.Text)
            SelectedShapeType = ShapeType.None;
    }

    /// <summary>
    /// Turns off every annotation tool, including the stamp label selection, and calls
    /// UpdateActiveTool only after all of them are cleared.
    /// </summary>
    private void ResetAllAnnotationTools()
    {
        ResetDrawToggle();
        ClearAnnotationToggles();
        ClearShapeSelection();
        ResetTextToggle();
        ClearColorPickerToggle();
        UncheckTextSelect();
        ClearStampLabelSelection();
        UpdateActiveTool();
    }

    /// <summary>
    /// Selects the text tool when the Text toggle is checked.
    /// </summary>
    private void SyncTextToggleState()
    {
        // The property is written only when it differs, which avoids a redundant change.
        if (TextToggle?.IsChecked == true && SelectedShapeType != ShapeType.Text)
            SelectedShapeType = ShapeType.Text;
    }

    /// <summary>
    /// Changes are ignored while isTextStyleOpen is set, because SyncTextFormatControls raises it
    /// when it sets SelectedIndex itself. Items whose Content isn't a string are ignored.
    /// </summary>
    private void OnFontFamilyChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (isTextStyleOpen || fontComboBox is null)
            return;

        if (fontComboBox.SelectedItem is ComboBoxItem item &&
            item.Content is string fontName)
        {
            TextAnnotationFont = fontName;
            RefreshAsync();
            SaveTextFormatToSlot();
        }
    }

    private void OnFontSizeChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (isTextStyleOpen || fontSizeComboBox is null)
            return;

        // Text that doesn't parse, or a size outside 1 to 144, is ignored. For example, "12"
        // applies 12, and "200" changes nothing.
        if (fontSizeComboBox.SelectedItem is ComboBoxItem item &&
            item.Content is string sizeStr &&
            float.TryParse(sizeStr, out var size) && size >= 1 && size <= 144)
        {
            TextAnnotationFontSize = size;
            RefreshAsync();
            SaveTextFormatToSlot();
        }
    }

    private void OnBoldClicked(object? sender, RoutedEventArgs e)
    {
        if (isTextStyleOpen)
            return;
        // The toggle's new checked state decides whether the flag is set or cleared; a null toggle
        // counts as unchecked and clears it.
        ApplyFontAttribute(FontAttributes.Bold, boldToggle?.IsChecked == true);
    }

    private void OnItalicClicked(object? sender, RoutedEventArgs e)
    {
        if (isTextStyleOpen)
            return;
        ApplyFontAttribute(FontAttributes.Italic, italicToggle?.IsChecked == true);
    }

    private void OnUnderlineClicked(object? sender, RoutedEventArgs e)
    {
        if (isTextStyleOpen)
            return;
        ApplyFontAttribute(FontAttributes.Underline, underlineToggle?.IsChecked == true);
    }

    private void ApplyFontAttribute(FontAttributes attribute, bool enabled)
    {
        // For example, Bold|Italic with Italic disabled becomes Bold after the &= ~Italic step.
        if (enabled)
            TextAnnotationFontAttributes |= attribute;
        else
            TextAnnotationFontAttributes &= ~attribute;

        RefreshAsync();
        SaveTextFormatToSlot();
    }

    /// <summary>
    /// The three alignment toggles act as a radio group. A click that leaves its toggle unchecked
    /// returns without changing the alignment.
    /// </summary>
    private void OnTextAlignClicked(object? sender, RoutedEventArgs e)
    {
        if (isTextStyleOpen)
            return;

        if (sender is not ToggleButton tb || tb.IsChecked != true)
            return;

        // Mutual exclusion — uncheck the other two
        isTextStyleOpen = true;
        // isTextStyleOpen is raised while the other two toggles are unchecked, so their click
        // handlers return at their first check.
        try
        {
            if (tb != alignLeftToggle && alignLeftToggle is not null) alignLeftToggle.IsChecked = false;
            if (tb != alignCenterToggle && alignCenterToggle is not null) alignCenterToggle.IsChecked = false;
            if (tb != alignRightToggle && alignRightToggle is not null) alignRightToggle.IsChecked = false;
        }
        finally { isTextStyleOpen = false; }

        // Left is the result for any toggle that is neither the center nor the right toggle.
        TextAnnotationTextAlign = tb == alignCenterToggle ? TextAnnotationAlignment.Center
                                : tb == alignRightToggle ? TextAnnotationAlignment.Right
                                : TextAnnotationAlignment.Left;

        RefreshAsync();
        SaveTextFormatToSlot();
    }

    /// <summary>
    /// Copies the current text properties into the controls. The flag stays raised throughout, so
    /// the selection and click handlers triggered by these assignments neither reapply nor save
    /// anything.
    /// </summary>
    private void SyncTextFormatControls()
    {
        isTextStyleOpen = true;
        try
        {
            // Font combo
            if (fontComboBox is not null)
            {
                var font = TextAnnotationFont;
                bool found = false;
                for (int i = 0; i < fontComboBox.ItemCount; i++)
                {
                    if (fontComboBox.Items[i] is ComboBoxItem ci &&
                        string.Equals(ci.Content as string, font, StringComparison.OrdinalIgnoreCase))
                    {
                        fontComboBox.SelectedIndex = i;
                        found = true;
                        break;
                    }
                }
                // A font not in the list falls back to the first item; the comparison ignores
                // case.
                if (!found)
                    fontComboBox.SelectedIndex = 0;
            }

            // Font size combo
            if (fontSizeComboBox is not null)
            {
                // The nearest listed size is picked. For example, a size of 13 with items 12 and
                // 14 gives a distance of 1 to each, and the strict < keeps the first one (12). If
                // no item parses, index 0 is used.
                var size = TextAnnotationFontSize;
                int bestIdx = 0;
                float bestDist = float.MaxValue;
                for (int i = 0; i < fontSizeComboBox.ItemCount; i++)
                {
                    if (fontSizeComboBox.Items[i] is ComboBoxItem ci &&
                        ci.Content is string sizeStr &&
                        float.TryParse(sizeStr, out var listedSize))
                    {
                        var dist = Math.Abs(listedSize - size);
                        if (dist < bestDist)
                        {
                            bestDist = dist;
                            bestIdx = i;
                        }
                    }
                }
                fontSizeComboBox.SelectedIndex = bestIdx;
            }

            // Font style toggles
            if (boldToggle is not null)
                boldToggle.IsChecked = TextAnnotationFontAttributes.HasFlag(FontAttributes.Bold);
            if (italicToggle is not null)
                italicToggle.IsChecked = TextAnnotationFontAttributes.HasFlag(FontAttributes.Italic);
            if (underlineToggle is not null)
                underlineToggle.IsChecked = TextAnnotationFontAttributes.HasFlag(FontAttributes.Underline);

            // Alignment toggles
            if (alignLeftToggle is not null)
                alignLeftToggle.IsChecked = (TextAnnotationTextAlign == TextAnnotationAlignment.Left);
            if (alignCenterToggle is not null)
                alignCenterToggle.IsChecked = (TextAnnotationTextAlign == TextAnnotationAlignment.Center);
            if (alignRightToggle is not null)
                alignRightToggle.IsChecked = (TextAnnotationTextAlign == TextAnnotationAlignment.Right);

            // Color
            var c = TextAnnotationTextColor;
            // One brush, built from the color's ARGB channels, is shared by both indicators.
            var textColorBrush = new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));
            if (colorIndicator is not null)
                colorIndicator.Background = textColorBrush;
            if (fillIndicator is not null)
                fillIndicator.Background = textColorBrush;

            RefreshHexColorText();
            UpdateSwatchSelection();
        }
        finally
        {
            isTextStyleOpen = false;
        }
    }

    /// <summary>
    /// Checks run in order and the first match wins. Triple is returned when an annotation is
    /// selected and annotationMode is not OperationCode.Code2, Single when the text shape is
    /// selected, Double when a selectable shape subtype is selected, and None otherwise.
    /// </summary>
    private AnnotationStateSlot GetAnnotationStateSlot()
    {
        if (HasSelectedAnnotation && annotationMode != global::OperationCode.Code2)
            return AnnotationStateSlot.Triple;
        if (IsTextShapeSelected)
            return AnnotationStateSlot.Single;
        if (IsShapeSelected && IsShapeSubtypeSelectable)
            return AnnotationStateSlot.Double;
        return AnnotationStateSlot.None;
    }

    /// <summary>
    /// Stores the current format in the set for the current slot; Triple and None store nothing. It
    /// returns early while controls are being synced or restored, and whenever an annotation is
    /// selected, so formatting a selected annotation leaves the stored defaults untouched.
    /// </summary>
    private void SaveTextFormatToSlot()
    {
        if (isTextStyleOpen)
            return;

        if (HasSelectedAnnotation)
            return;

        // The Single set fills the default text fields, and the Double set fills the default note
        // fields. RestoreTextFormatFromSlot reads these same fields back, so the two methods must
        // stay paired field for field.
        switch (GetAnnotationStateSlot())
        {
            case AnnotationStateSlot.Single:
                defaultTextFontName = TextAnnotationFont;
                defaultTextFontSize = TextAnnotationFontSize;
                selectedFontAttributes = TextAnnotationFontAttributes;
                selectedAlignment = TextAnnotationTextAlign;
                defaultTextColor = TextAnnotationTextColor;
                break;
            case AnnotationStateSlot.Double:
                defaultNoteFontName = TextAnnotationFont;
                defaultNoteFontSize = TextAnnotationFontSize;
                pendingFontAttributes = TextAnnotationFontAttributes;
                defaultTextAlignment = TextAnnotationTextAlign;
                defaultNoteColor = TextAnnotationTextColor;
                break;
        }
    }

    /// <summary>
    /// Loads one stored set back into the text properties; any slot other than Single or Double is
    /// ignored. The flag is raised during the assignments so that handlers guarded by it ignore
    /// these changes.
    /// </summary>
    private void RestoreTextFormatFromSlot(AnnotationStateSlot slot)
    {
        if (slot != AnnotationStateSlot.Single && slot != AnnotationStateSlot.Double)
            return;

        isTextStyleOpen = true;
        try
        {
            if (slot == AnnotationStateSlot.Single)
            {
                TextAnnotationFont = defaultTextFontName;
                TextAnnotationFontSize = defaultTextFontSize;
                TextAnnotationFontAttributes = selectedFontAttributes;
                TextAnnotationTextAlign = selectedAlignment;
                TextAnnotationTextColor = defaultTextColor;
            }
            else
            {
                TextAnnotationFont = defaultNoteFontName;
                TextAnnotationFontSize = defaultNoteFontSize;
                TextAnnotationFontAttributes = pendingFontAttributes;
                TextAnnotationTextAlign = defaultTextAlignment;
                TextAnnotationTextColor = defaultNoteColor;
            }
        }
        finally
        {
            // The flag must be lowered before SyncTextFormatControls, which raises and clears it
            // on its own.
            isTextStyleOpen = false;
        }

        // Update UI widgets (combos, toggles, color bar) to reflect restored state
        SyncTextFormatControls();
    }
}
