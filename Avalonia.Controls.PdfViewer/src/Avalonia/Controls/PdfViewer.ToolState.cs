/*
 * Works out which annotation tool is in effect from toggle buttons, the `ActiveAnnotationKinds`
 * set, `SelectedShapeType` and the selection state, then shows a matching colour and stroke panel.
 * Colour and width getters and setters route each value to a per-tool property; when an annotation
 * is selected, the setters also copy it into the edit fields and call `RefreshLayoutAsync`.
 * `RebuildAnnotationPanel`, also run on each rebuild request, calls `UpdateActiveTool` and picks a
 * panel mode with `GetPanelMode`. It then enables the dropdowns and refills `colorSwatchPanel` for
 * that mode.
 */
using System;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// Ignores both event arguments and rebuilds the whole panel.
    /// </summary>
    private void OnRebuildRequested(object? sender, EventArgs _2) => RebuildAnnotationPanel();
    /// <summary>
    /// Reorders the stored channels into ARGB order for the media colour; null gives null.
    /// </summary>
    private static Color? ToMediaColorOrNull(PdfAnnotationColor? c)
        => c.HasValue ? Color.FromArgb(c.Value.A, c.Value.R, c.Value.G, c.Value.B) : null;
    private static PdfAnnotationColor? ToPdfColorOrNull(Color? c)
        => c.HasValue ? new PdfAnnotationColor(c.Value.R, c.Value.G, c.Value.B, c.Value.A) : null;
    /// <summary>
    /// Alpha is dropped and forced to 255, so a colour with alpha 128 and RGB 10, 20, 30 becomes an
    /// opaque 10, 20, 30.
    /// </summary>
    private static PdfAnnotationColor ToPdfColor(Color c)
        => new(c.R, c.G, c.B, 255);
    /// <summary>
    /// Each of these checks is true if its toggle is checked or the set holds its kind; a null
    /// button counts as unchecked.
    /// </summary>
    private bool IsHighlightActive
        => (drawButton?.IsChecked == true) || ActiveAnnotationKinds.Contains(OperationCode.Code9);
    private bool IsUnderlineActive
        => (highlightButton?.IsChecked == true) || ActiveAnnotationKinds.Contains(OperationCode.Code10);
    private bool IsSquigglyActive
        => (squigglyButton?.IsChecked == true) || ActiveAnnotationKinds.Contains(OperationCode.Code11);
    private bool IsStrikeoutActive
        => (strikeoutButton?.IsChecked == true) || ActiveAnnotationKinds.Contains(OperationCode.Code12);
    private bool IsNoteToolActive
        => (noteButton?.IsChecked == true) || ActiveAnnotationKinds.Contains(OperationCode.Code28);
    /// <summary>
    /// Uses `NoteToggle` and `NoteToolArmed`, not the buttons read in the checks above.
    /// </summary>
    private bool IsDrawToolActive
        => (NoteToggle?.IsChecked == true) || NoteToolArmed;
    private bool IsTextShapeSelected =>
        SelectedShapeType == ShapeType.Text;
    /// <summary>
    /// Text is excluded here, so text shapes are reported only by `IsTextShapeSelected`.
    /// </summary>
    private bool IsShapeSelected =>
        SelectedShapeType != ShapeType.None
        && SelectedShapeType != ShapeType.Text;
    /// <summary>
    /// Any page index of zero or more counts as a selection; a negative index means none.
    /// </summary>
    private bool HasSelectedAnnotation =>
        CurrentPageIndex >= 0;
    private bool IsLineShapeSelected =>
        SelectedShapeType == ShapeType.Line || SelectedShapeType == ShapeType.Arrow;
    private bool IsLineOrArrowMode =>
        IsLineShapeSelected || isEditorBusy;
    /// <summary>
    /// True in draw mode, for a line or arrow shape, while `isEditorBusy` is set, or for a
    /// selection whose `annotationMode` is `Code15`.
    /// </summary>
    private bool UsesShapeStroke =>
        AnnotationMode == AnnotationMode.Draw || IsLineOrArrowMode
        || (HasSelectedAnnotation && annotationMode == OperationCode.Code15);
    /// <summary>
    /// A selection counts as a stamp only while `blockingMessage` is non-null.
    /// </summary>
    private bool HasStampSelection =>
        HasSelectedAnnotation && blockingMessage != null;
    private bool HasActiveAnnotationTool()
    {
        return AnnotationMode == AnnotationMode.Draw || SelectedShapeType != ShapeType.None || IsDrawToolActive
            || HasStampLabelOverride || ActiveAnnotationKinds.Count > 0;
    }

    /// <summary>
    /// The first matching test wins, so text-markup kinds override everything below them. `Png`
    /// hides the panel, `Jpeg` shows only the colour section, and `Tiff` shows the full panel. For
    /// example, a selected line shape with no toggles reaches the `UsesShapeStroke` test and yields
    /// `Jpeg`.
    /// </summary>
    private ImageFormat GetPanelMode()
    {
        if (IsHighlightActive || IsUnderlineActive || IsSquigglyActive || IsStrikeoutActive) return ImageFormat.Jpeg;
        if (IsDrawToolActive) return ImageFormat.Png;
        if (UsesShapeStroke || HasStampSelection) return ImageFormat.Jpeg;
        if (IsShapeSelected || IsTextShapeSelected || HasSelectedAnnotation) return ImageFormat.Tiff;
        return ImageFormat.Png;
    }

    /// <summary>
    /// Uses the same precedence as `GetPanelMode`. A missing shape colour falls back to opaque
    /// black, and a stamp uses `editStrokeColor` or else the default for `blockingMessage`.
    /// </summary>
    private PdfAnnotationColor GetCurrentColor()
    {
        if (IsHighlightActive) return HighlightColor;
        if (IsUnderlineActive) return UnderlineColor;
        if (IsSquigglyActive) return SquigglyColor;
        if (IsStrikeoutActive) return StrikeoutColor;
        if (AnnotationMode == AnnotationMode.Draw) return DrawStrokeColor;
        if (UsesShapeStroke) return ShapeStrokeColor ?? new PdfAnnotationColor(0, 0, 0, 255);
        if (HasStampSelection) return editStrokeColor ?? DefaultStampColorFor(blockingMessage);
        return new PdfAnnotationColor(0, 0, 0, 255);
    }

    /// <summary>
    /// Here a stamp selection is tested before `UsesShapeStroke`. If no branch matches, the colour
    /// is not stored anywhere.
    /// </summary>
    private void SetCurrentColor(PdfAnnotationColor color)
    {
        if (IsHighlightActive) { HighlightColor = color; return; }
        if (IsUnderlineActive) { UnderlineColor = color; return; }
        if (IsSquigglyActive) { SquigglyColor = color; return; }
        if (IsStrikeoutActive) { StrikeoutColor = color; return; }
        if (AnnotationMode == AnnotationMode.Draw) { DrawStrokeColor = color; return; }
        if (HasStampSelection) { editStrokeColor = color; RefreshLayoutAsync(); return; }
        if (UsesShapeStroke)
        {
            ShapeStrokeColor = color;
            if (HasSelectedAnnotation) { editStrokeColor = color; RefreshLayoutAsync(); }
        }
    }

    /// <summary>
    /// Text styling applies to a text shape, or to a selection whose `annotationMode` is `Code3`.
    /// </summary>
    private bool UsesTextAnnotationStyle => IsTextShapeSelected || (HasSelectedAnnotation && annotationMode == OperationCode.Code3);

    private PdfAnnotationColor? GetFillColor()
        => UsesTextAnnotationStyle ? TextAnnotationFillColor : ShapeFillColor;

    /// <summary>
    /// A null colour is stored as it is, both in the style property and in `editFillColor`.
    /// </summary>
    private void SetFillColor(PdfAnnotationColor? color)
    {
        if (UsesTextAnnotationStyle)
            TextAnnotationFillColor = color;
        else
            ShapeFillColor = color;
        if (HasSelectedAnnotation) { editFillColor = color; RefreshLayoutAsync(); }
    }

    private PdfAnnotationColor? GetStrokeColor()
        => UsesTextAnnotationStyle ? TextAnnotationStrokeColor : ShapeStrokeColor;

    private void SetStrokeColor(PdfAnnotationColor? color)
    {
        if (UsesTextAnnotationStyle)
            TextAnnotationStrokeColor = color;
        else
            ShapeStrokeColor = color;
        if (HasSelectedAnnotation) { editStrokeColor = color; RefreshLayoutAsync(); }
    }

    /// <summary>
    /// Precedence is text style, then draw mode, then the shape width.
    /// </summary>
    private float GetStrokeWidth()
    {
        if (UsesTextAnnotationStyle) return TextAnnotationStrokeWidth;
        if (AnnotationMode == AnnotationMode.Draw) return DrawStrokeWidth;
        return ShapeStrokeWidth;
    }

    private void SetStrokeWidth(float width)
    {
        if (UsesTextAnnotationStyle) TextAnnotationStrokeWidth = width;
        else if (AnnotationMode == AnnotationMode.Draw) DrawStrokeWidth = width;
        else ShapeStrokeWidth = width;
        // With a selection, the width is also copied to `strokeWidth` so the layout refresh can
        // apply it.
        if (HasSelectedAnnotation) { strokeWidth = width; RefreshLayoutAsync(); }
    }

    /// <summary>
    /// A stamp selection alone does not make the stroke editable.
    /// </summary>
    private bool IsStrokeEditable =>
        IsShapeSelected || IsTextShapeSelected || AnnotationMode == AnnotationMode.Draw
        || (HasSelectedAnnotation && !HasStampSelection);

    /// <summary>
    /// The annotation dropdown is disabled only in the hidden (`Png`) mode. The extra dropdown
    /// needs a shape, or a selection that is neither `Code2` nor a stamp.
    /// </summary>
    private void UpdateControlEnablement(ImageFormat mode)
    {
        bool annotationEnabled = mode != ImageFormat.Png;
        bool colorEnabled = IsStrokeEditable;
        if (AnnotationDropDown is not null) AnnotationDropDown.IsEnabled = annotationEnabled;
        if (ColorDropDown is not null) ColorDropDown.IsEnabled = colorEnabled;

        bool selectionEditable = HasSelectedAnnotation && annotationMode != OperationCode.Code2 && !HasStampSelection;
        bool extraEnabled = IsTextShapeSelected || IsShapeSelected || selectionEditable;
        if (ExtraDropDown is not null) ExtraDropDown.IsEnabled = extraEnabled;
    }

    private void RebuildAnnotationPanel()
    {
        // Runs before the null check, so the tool state is updated even when no swatch panel
        // exists.
        UpdateActiveTool();
        if (colorSwatchPanel is null) return;

        // Cleared first so swatches from the previous mode do not accumulate.
        colorSwatchPanel.Children.Clear();

        var mode = GetPanelMode();
        UpdateControlEnablement(mode);
        // Hidden mode: hides the panel, resets the preview and adds no swatches.
        if (mode == ImageFormat.Png)
        {
            SetAnnotationPanelVisible(false);
            ResetPreview();
            return;
        }

        // Colour-only mode: hides the panel host and shows the colour section without the
        // no-colour button.
        if (mode == ImageFormat.Jpeg)
        {
            var current = GetCurrentColor();
            ShowPreviewColor(Color.FromArgb(current.A, current.R, current.G, current.B));
            SetPanelHostVisible(false);
            SetColorSectionVisible(true, false);
            if (IsHighlightActive)
            {
                // Adds all first colours of `textColorPairs`, then all second colours, so the two
                // halves form separate runs.
                foreach (var pair in textColorPairs)
                    AddColorSwatch(pair.Item1);
                foreach (var pair in textColorPairs)
                    AddColorSwatch(pair.Item2);
            }
            else
            {
                foreach (var color in colorSwatches)
                    AddColorSwatch(color);
                foreach (var pair in colorPairSwatches)
                    AddColorSwatch(pair.Item1);
                foreach (var pair in colorPairSwatches)
                    AddColorSwatch(pair.Item2);
            }
            UpdateHexText();
            RefreshSwatchSelection();
            SyncZoomDisplay();
            return;
        }

        // Full-panel mode: shows everything, including the no-colour button, and refreshes the
        // mode tabs and previews before adding swatches.
        SetAnnotationPanelVisible(true);
        UpdateColorModeTabs();
        RefreshColorPreviews();
        foreach (var color in colorSwatches)
            AddColorSwatch(color);
        foreach (var pair in colorPairSwatches)
            AddColorSwatch(pair.Item1);
        foreach (var pair in colorPairSwatches)
            AddColorSwatch(pair.Item2);
        UpdateHexText();
        RefreshSwatchSelection();
        SyncZoomDisplay();
    }

    /// <summary>
    /// Shows or hides the host and colour section together, including the no-colour button.
    /// </summary>
    private void SetAnnotationPanelVisible(bool visible)
    {
        SetPanelHostVisible(visible);
        SetColorSectionVisible(visible, visible);
    }

    private void SetPanelHostVisible(bool visible)
    {
        // The host is whatever control is the parent of `saveButton`.
        if (saveButton?.Parent is Control host) host.IsVisible = visible;
        if (hexSeparator is not null) hexSeparator.IsVisible = visible;
    }

    private void SetColorSectionVisible(bool visible, bool showNoColor = true)
    {
        if (passwordBackdrop is not null) passwordBackdrop.IsVisible = visible;
        if (footerGrid is not null) footerGrid.IsVisible = visible;
        // The no-colour button and its parent both follow `visible && showNoColor`.
        if (noColorButton is not null) noColorButton.IsVisible = visible && showNoColor;
        if (noColorButton?.Parent is Control noColorHost) noColorHost.IsVisible = visible && showNoColor;
    }

    /// <summary>
    /// Both classes are removed before one is added, so each button ends with exactly one tab
    /// class. When `isSecondaryMode` is true, `saveButton` is active and `saveAsButton` inactive.
    /// </summary>
    private void UpdateColorModeTabs()
    {
        if (saveButton is not null)
        {
            saveButton.Classes.Remove("color-mode-tab");
            saveButton.Classes.Remove("color-mode-tab-active");
            saveButton.Classes.Add(isSecondaryMode ? "color-mode-tab-active" : "color-mode-tab");
        }
        if (saveAsButton is not null)
        {
            saveAsButton.Classes.Remove("color-mode-tab");
            saveAsButton.Classes.Remove("color-mode-tab-active");
            saveAsButton.Classes.Add(isSecondaryMode ? "color-mode-tab" : "color-mode-tab-active");
        }
    }

    /// <summary>
    /// Falls back to an opaque light-grey brush when the resource is not found.
    /// </summary>
    private IBrush SwatchSelectedBorderBrush =>
        GetBrushResourceOrDefault("PdfSwatchSelectedBorder", new SolidColorBrush(Color.FromRgb(192, 192, 192), 1));
}
