/*
 * Runs the viewer's annotation color picker, where swatch buttons, a hex text box and preview
 * borders share one color state read and written through GetPanelMode,
 * GetCurrentColor/SetCurrentColor and the fill/stroke getters and setters. In Jpeg panel mode a
 * single current color is edited, and its alpha is kept from HighlightColor while
 * IsHighlightActive. In Tiff mode isSecondaryMode picks the target: true edits the fill color,
 * false edits the stroke color. The handlers update the stored color or the edit target, then
 * redraw the previews, hex text and swatch highlight so they match the stored state. The refresh
 * methods only read that state and skip template controls that are null.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Notifications;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Layout;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Shapes;
using pointer = Avalonia.Input.Pointer;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        /// <summary>
        /// Puts the dual preview back into its empty look (white inside, thin default border) and
        /// shows the diagonal line that marks no color.
        /// </summary>
        private void ResetPreview()
        {
            if (dualColorPreview != null)
            {
                dualColorPreview.Background = Brushes.White;
                dualColorPreview.BorderBrush = defaultBorderBrush;
                dualColorPreview.BorderThickness = new Avalonia.Thickness(1);
            }
            if (dualColorNoColorLine != null)
            {
                dualColorNoColorLine.IsVisible = true;
            }
        }
        /// <summary>
        /// Fills the dual preview with one color, used for the single Jpeg-mode color. The same
        /// brush is used for the background and the thick border, so the box reads as one solid
        /// color. The no-color line is hidden.
        /// </summary>
        private void ShowPreviewColor(Avalonia.Media.Color color)
        {
            if (dualColorPreview == null) return;
            var colorBrush = new SolidColorBrush(color);
            dualColorPreview.Background = colorBrush;
            dualColorPreview.BorderBrush = colorBrush;
            dualColorPreview.BorderThickness = new Avalonia.Thickness(3);
            if (dualColorNoColorLine != null) dualColorNoColorLine.IsVisible = false;
        }
        /// <summary>
        /// Updates the two-tone fill/stroke previews with independent brushes.
        /// Nil colors show a white background with a diagonal line.
        /// </summary>
        private void RefreshColorPreviews()
        {
            // Null stands for no color here, and each preview below shows white plus its own
            // no-color line in that case.
            var fc = ToMediaColorOrNull(GetFillColor());
            var sc = ToMediaColorOrNull(GetStrokeColor());
            if (dualColorPreview != null) ApplyDualPreview(dualColorPreview, dualColorNoColorLine, fc, sc);
            // primaryColorPreview shows the fill color and secondaryColorPreview shows the stroke
            // color, each with the thin preview border whatever the color.
            if (primaryColorPreview != null)
            {
                primaryColorPreview.Background = fc != null ? new SolidColorBrush(fc.Value) : Brushes.White;
                primaryColorPreview.BorderBrush = previewBorderBrush;
                primaryColorPreview.BorderThickness = new Avalonia.Thickness(1);
            }
            if (fillNoColorLine != null) fillNoColorLine.IsVisible = (fc == null);
            if (secondaryColorPreview != null)
            {
                secondaryColorPreview.Background = sc != null ? new SolidColorBrush(sc.Value) : Brushes.White;
                secondaryColorPreview.BorderBrush = previewBorderBrush;
                secondaryColorPreview.BorderThickness = new Avalonia.Thickness(1);
            }
            if (colorIndicatorLine != null) colorIndicatorLine.IsVisible = (sc == null);
        }
        /// <summary>
        /// Updates an indicator border with independent fill (inside) and stroke (border) colors.
        /// </summary>
        private static void ApplyDualPreview(Border indicator, Line? noColorLine,
            Avalonia.Media.Color? fillColor, Avalonia.Media.Color? strokeColor)
        {
            // The white look and the visible no-color line are used only when both colors are
            // missing. If only one is set, the other falls back to white or the default border
            // without showing the line.
            bool noColor = fillColor == null && strokeColor == null;
            if (noColor)
            {
                indicator.Background = Brushes.White;
                indicator.BorderBrush = defaultBorderBrush;
                indicator.BorderThickness = new Avalonia.Thickness(1);
            }
            else
            {
                indicator.Background = fillColor != null
                    ? new SolidColorBrush(fillColor.Value) : Brushes.White;
                indicator.BorderBrush = strokeColor != null
                    ? new SolidColorBrush(strokeColor.Value) : defaultBorderBrush;
                // A thick border shows a set stroke color. A thin default border shows that no
                // stroke is set.
                indicator.BorderThickness = new Avalonia.Thickness(strokeColor != null ? 3 : 1);
            }
            if (noColorLine != null) noColorLine.IsVisible = noColor;
        }
        private void UpdateHexText()
        {
            if (hexColorInput == null) return;
            PdfAnnotationColor? color;
            // Picks the color the text box describes: the single current color in Jpeg mode,
            // otherwise fill when isSecondaryMode and stroke when not.
            if (GetPanelMode() == ImageFormat.Jpeg)
            {
                color = GetCurrentColor();
            }
            else if (isSecondaryMode)
            {
                color = GetFillColor();
            }
            else
            {
                color = GetStrokeColor();
            }
            // Alpha is written only when the color is not fully opaque. For example, R=255, G=0,
            // B=0, A=128 gives "FF000080", while A=255 gives "FF0000". A missing color empties the
            // box.
            hexColorInput.Text = color.HasValue
                ? (color.Value.A < 255 ? $"{color.Value.R:X2}{color.Value.G:X2}{color.Value.B:X2}{color.Value.A:X2}" : $"{color.Value.R:X2}{color.Value.G:X2}{color.Value.B:X2}")
                : "";
        }
        private void AddColorSwatch(Avalonia.Media.Color color)
        {
            // Tag holds the swatch's Color, which OnSwatchClick and RefreshSwatchSelection read
            // back. Buttons in the panel without a Color tag are ignored by both.
            var btn = new Button
            {
                Background = new SolidColorBrush(color),
                Tag = color
            };
            btn.Classes.Add("color-swatch");
            // White swatches need a visible border so they show up against white surfaces.
            if (color == Colors.White)
            {
                btn.BorderBrush = new SolidColorBrush(Avalonia.Media.Color.FromRgb(0xE0, 0xE0, 0xE0));
            }
            btn.Click += OnSwatchClick;
            // Requires colorSwatchPanel to exist already; the null-forgiving operator does no
            // check.
            colorSwatchPanel!.Children.Add(btn);
        }
        private void RefreshSwatchSelection()
        {
            if (colorSwatchPanel == null) return;
            var selectedTool = GetPanelMode();
            Avalonia.Media.Color? selectedColor = null;
            // In Jpeg mode a current color is always read, so some swatch can match and the
            // no-color button is never marked there. In modes other than Jpeg and Tiff nothing is
            // selected.
            if (selectedTool == ImageFormat.Jpeg)
            {
                var hl = GetCurrentColor();
                selectedColor = Avalonia.Media.Color.FromRgb(hl.R, hl.G, hl.B);
            }
            else if (selectedTool == ImageFormat.Tiff)
            {
                var tc = isSecondaryMode ? GetFillColor() : GetStrokeColor();
                if (tc != null) { var c = tc.Value; selectedColor = Avalonia.Media.Color.FromRgb(c.R, c.G, c.B); }
            }
            foreach (var child in colorSwatchPanel.Children)
            {
                if (child is Button btn && btn.Tag is Avalonia.Media.Color swatchColor)
                {
                    // Only RGB is compared, so a highlight with reduced alpha still marks its
                    // opaque swatch. Every swatch with matching RGB is marked.
                    bool isSel = selectedColor != null
                        && swatchColor.R == selectedColor.Value.R
                        && swatchColor.G == selectedColor.Value.G
                        && swatchColor.B == selectedColor.Value.B;
                    if (isSel)
                    {
                        btn.Classes.Add("color-swatch-selected");
                        btn.BorderBrush = SwatchSelectedBorderBrush;
                    }
                    else
                    {
                        btn.Classes.Remove("color-swatch-selected");
                        // A deselected white swatch gets its gray border back, from the
                        // PdfSwatchBorderBrush resource when it exists. Other swatches get no
                        // border brush.
                        btn.BorderBrush = swatchColor == Colors.White
                            ? GetBrushResourceOrDefault("PdfSwatchBorderBrush", new SolidColorBrush(
                                Avalonia.Media.Color.FromRgb(0xE0, 0xE0, 0xE0)))
                            : null;
                    }
                }
            }
            if (noColorButton != null)
            {
                // The no-color button is marked when no color is selected, except in Png mode.
                if (!selectedColor.HasValue && selectedTool != ImageFormat.Png)
                {
                    noColorButton.Classes.Add("color-swatch-selected");
                    noColorButton.BorderBrush = SwatchSelectedBorderBrush;
                }
                else
                {
                    noColorButton.Classes.Remove("color-swatch-selected");
                    noColorButton.BorderBrush = new SolidColorBrush(Avalonia.Media.Color.FromRgb(0xD0, 0xD0, 0xD0));
                }
            }
        }
        private void OnSwatchClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            if (sender is not Button btn || btn.Tag is not Avalonia.Media.Color src) return;
            var tool = GetPanelMode();
            if (tool == ImageFormat.Jpeg)
            {
                // While highlighting, the swatch only sets RGB and the alpha of HighlightColor is
                // kept. Otherwise the swatch color is converted whole.
                if (IsHighlightActive)
                {
                    SetCurrentColor(new PdfAnnotationColor(src.R, src.G, src.B, HighlightColor.A));
                }
                else
                {
                    SetCurrentColor(ToPdfColor(src));
                }
                // Update color preview with the current (new) color
                var hc = GetCurrentColor();
                ShowPreviewColor(Avalonia.Media.Color.FromArgb(hc.A, hc.R, hc.G, hc.B));
                UpdateHexText();
            }
            else if (tool == ImageFormat.Tiff)
            {
                if (isSecondaryMode)
                {
                    SetFillColor(ToPdfColor(src));
                }
                else
                {
                    SetStrokeColor(ToPdfColor(src));
                }
                RefreshColorPreviews();
                UpdateHexText();
            }
            // Runs in every mode, so a click outside Jpeg and Tiff mode changes no color and only
            // redraws the selection.
            RefreshSwatchSelection();
        }
        private void OnSecondaryTargetSelected(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            // Switches the edit target to fill. The tabs, previews, hex text and swatch highlight
            // are then redrawn in that order so all of them follow the new target.
            isSecondaryMode = true;
            UpdateColorModeTabs();
            RefreshColorPreviews();
            UpdateHexText();
            RefreshSwatchSelection();
        }
        private void OnPrimaryTargetSelected(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            isSecondaryMode = false;
            UpdateColorModeTabs();
            RefreshColorPreviews();
            UpdateHexText();
            RefreshSwatchSelection();
        }
        /// <summary>
        /// Clears fill or stroke according to isSecondaryMode, without checking the panel mode.
        /// </summary>
        private void OnClearColorClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            if (isSecondaryMode)
            {
                SetFillColor(null);
            }
            else
            {
                SetStrokeColor(null);
            }
            RefreshColorPreviews();
            UpdateHexText();
            RefreshSwatchSelection();
        }
        private void OnHexInputKeyDown(object? sender, KeyEventArgs e)
        {
            // Input is applied only when Enter is pressed. Typing alone changes no color.
            if (e.Key != Key.Enter || hexColorInput == null) return;
            var text = hexColorInput.Text?.Trim() ?? "";
            // Allows a leading '#' and surrounding spaces, so " #ff8800 " becomes "ff8800".
            text = text.TrimStart('#').Trim();
            byte r, g, b, a = 255;
            bool valid;
            // Only exactly 6 hex digits (RGB, opaque) or 8 hex digits (RGBA) are accepted. Any
            // other length, or a pair that fails to parse, leaves the color and the typed text
            // unchanged.
            if (text.Length == 6
                && byte.TryParse(text.Substring(0, 2), NumberStyles.HexNumber, null, out r)
                && byte.TryParse(text.Substring(2, 2), NumberStyles.HexNumber, null, out g)
                && byte.TryParse(text.Substring(4, 2), NumberStyles.HexNumber, null, out b))
            {
                valid = true;
            }
            else if (text.Length == 8
                && byte.TryParse(text.Substring(0, 2), NumberStyles.HexNumber, null, out r)
                && byte.TryParse(text.Substring(2, 2), NumberStyles.HexNumber, null, out g)
                && byte.TryParse(text.Substring(4, 2), NumberStyles.HexNumber, null, out b)
                && byte.TryParse(text.Substring(6, 2), NumberStyles.HexNumber, null, out a))
            {
                valid = true;
            }
            else
            {
                // Zeroing r, g and b here keeps them definitely assigned on every path, as C#
                // requires before they are read below.
                valid = false; r = g = b = 0;
            }
            if (valid)
            {
                var tool = GetPanelMode();
                if (tool == ImageFormat.Jpeg)
                {
                    if (IsHighlightActive)
                    {
                        // While highlighting, any alpha typed in the text is replaced by the
                        // highlight's own alpha.
                        a = HighlightColor.A;
                        SetCurrentColor(new PdfAnnotationColor(r, g, b, a));
                    }
                    else
                    {
                        SetCurrentColor(new PdfAnnotationColor(r, g, b, a));
                    }
                    var hc = GetCurrentColor();
                    ShowPreviewColor(Avalonia.Media.Color.FromArgb(hc.A, hc.R, hc.G, hc.B));
                }
                else if (tool == ImageFormat.Tiff)
                {
                    var c = new PdfAnnotationColor(r, g, b, a);
                    if (isSecondaryMode)
                    {
                        SetFillColor(c);
                    }
                    else
                    {
                        SetStrokeColor(c);
                    }
                    RefreshColorPreviews();
                }
                // Rewrites the box in uppercase from the parsed bytes. For example, "#ff8800"
                // becomes "FF8800", and "ff880080" becomes "FF880080" unless highlighting replaced
                // the alpha. This happens even in modes where no color was stored.
                hexColorInput.Text = a < 255 ? $"{r:X2}{g:X2}{b:X2}{a:X2}" : $"{r:X2}{g:X2}{b:X2}";
                RefreshSwatchSelection();
            }
        }
    }
}
