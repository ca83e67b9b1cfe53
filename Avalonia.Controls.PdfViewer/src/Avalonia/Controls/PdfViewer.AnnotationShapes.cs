/*
 * Rebuilds PDF annotations and drives the on-screen preview shown while one is being drawn or
 * edited. CreateTextAnnotation and CreateShapeAnnotation replace an existing annotation: they read
 * its name and properties, remove it, add the new kind and write the saved values back onto it.
 * The wrap helpers split text into lines for a width and measure each line, for
 * AddWrappedTextAnnotation to write. RenderAnnotation builds an ink or shape preview and sets
 * halfStrokeWidth, which ArrangeActiveAnnotation later uses to place it. RenderAnnotation must
 * therefore run before ArrangeActiveAnnotation and SyncShapeWithFrame.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace Avalonia.Controls;

    public partial class PdfViewer : TemplatedControl
    {
        /// <summary>Replaces an annotation with a free-text annotation, keeping its name and properties.</summary>
        private static int CreateTextAnnotation(PdfiumPage page, int pageIndex, int annotationIndex,
            FloatRect rect, string contents, string? font,
            float fontSize, FontAttributes fontAttrs,
            TextAnnotationAlignment textAlign,
            PdfAnnotationColor? strokeColor,
            PdfAnnotationColor? fillColor,
            PdfAnnotationColor? textColor,
            float opacity)
        {
            // Capture the old annotation's name and properties before it is removed.
            string? prevName = PdfAnnotationHelper.GetAnnotationName(page.PageHandle, annotationIndex);
            // The name and properties must be read while annotationIndex still points at the old
            // annotation, because removing it below changes what that index refers to.
            AnnotationInfo? prevInfo = FindPageById(page, annotationIndex);
            // The old rotation is carried into the new free-text annotation, defaulting to 0 when
            // no previous info is found.
            double previousRotation = prevInfo?.Rotation ?? 0;

            page.RemoveAnnotation(annotationIndex);

            int ann = PdfAnnotationHelper.CreateFreeTextAnnotation(page.PageHandle, pageIndex, rect,
                contents, font, fontSize,
                fontAttrs, strokeColor, fillColor, textColor, opacity,
                textAlign, previousRotation);
            // A negative handle means creation failed, and -1 is returned without copying any
            // properties.
            if (ann < 0) { return -1; }

            // The saved properties are written first and the name afterwards, so the old name is
            // what the new annotation ends up with.
            PdfAnnotationHelper.WriteAnnotationProperties(page.PageHandle, ann, prevInfo);

            if (prevName != null)
            {
                PdfAnnotationHelper.SetAnnotationName(page.PageHandle, ann, prevName);
            }
            return ann;
        }

        /// <summary>Replaces an annotation with a shape annotation of the given kind.</summary>
        private int CreateShapeAnnotation(PdfiumPage page, int annotationIndex, OperationCode kind,
            PdfAnnotationColor? strokeColor, PdfAnnotationColor? fillColor,
            float width)
        {
            string? prevName = PdfAnnotationHelper.GetAnnotationName(page.PageHandle, annotationIndex);
            AnnotationInfo? prevInfo = FindPageById(page, annotationIndex);
            // The new shape's bounds come from annotationRect and the stroke width through
            // InsetRect, not from the removed annotation.
            FloatRect bounds = InsetRect(annotationRect, width);

            int ann;
            // Each supported kind removes the old annotation only inside its own case. An
            // unsupported kind reaches default and returns -1 with the original annotation left in
            // place.
            switch (kind)
            {
                case OperationCode.Code5:
                    page.RemoveAnnotation(annotationIndex);
                    ann = page.AddRectangleAnnotation(bounds, strokeColor, fillColor, width, cornerRadius, lastZoomValue);
                    break;
                case OperationCode.Code6:
                    page.RemoveAnnotation(annotationIndex);
                    ann = page.AddEllipseAnnotation(bounds, strokeColor, fillColor, width, lastZoomValue);
                    break;
                case OperationCode.Code7:
                    page.RemoveAnnotation(annotationIndex);
                    // For Code7 the fifth argument is defaultPenWidth when isTextSelecting is set
                    // and highlightThickness otherwise. These are the same fields RenderAnnotation
                    // uses as star point count and polygon side count, so the saved shape matches
                    // the preview.
                    ann = page.AddPathAnnotation(
                        bounds, strokeColor, fillColor, width,
                        isTextSelecting ? defaultPenWidth : highlightThickness,
                        cornerRadius, isTextSelecting, defaultPenWidth, dashFraction, lastZoomValue);
                    break;
                default:
                    return -1;
            }
            if (ann < 0) { return -1; }

            PdfAnnotationHelper.WriteAnnotationProperties(page.PageHandle, ann, prevInfo);
            if (prevName != null)
            {
                PdfAnnotationHelper.SetAnnotationName(page.PageHandle, ann, prevName);
            }
            // A rotation is only written when lastZoomValue differs from zero by more than 0.001,
            // so values that are effectively zero leave the annotation unrotated.
            if (Math.Abs(lastZoomValue) > 0.001) { PdfAnnotationHelper.SetRotation(page, ann, lastZoomValue); }

            return ann;
        }

        /// <summary>Wraps the text to the page-oriented bounds and writes it into the annotation.</summary>
        private static void AddWrappedTextAnnotation(PdfiumPage page, int ann,
            FloatRect bounds, string? contents, string? font, float fontSize, FontAttributes fontAttrs,
            TextAnnotationAlignment textAlign,
            PdfAnnotationColor? strokeColor,
            PdfAnnotationColor? fillColor,
            PdfAnnotationColor? textColor,
            float opacity)
        {
            // The value passed to the wrapper as border width is opacity when a fill colour is
            // set, and 0 when there is none.
            float bw = fillColor != null ? opacity : 0f;
            // Lines are wrapped against bounds whose sides are swapped for quarter-turned pages,
            // while the unrotated bounds are what WriteMultilineText receives.
            IReadOnlyList<(string Text, float Width)> wrapped = WrapTextWithPadding(GetRotatedBounds(page, bounds), contents, font, fontSize, fontAttrs, bw);
            PdfAnnotationHelper.WriteMultilineText(page, ann, bounds, contents, wrapped, font, fontSize, fontAttrs, textAlign,
                strokeColor, fillColor, textColor, opacity);
        }

        /// <summary>Swaps the width and height of the bounds when the page is turned by a quarter or three quarters.</summary>
        private static FloatRect GetRotatedBounds(PdfiumPage page, FloatRect bounds)
        {
            int steps = page.RotationSteps;
            // Only RotationSteps of 1 or 3 swap the sides. Any other value, including 0 and 2,
            // returns the bounds unchanged.
            if (steps != 1 && steps != 3) { return bounds; }

            // swap width/height about the rect's center
            float cx = (bounds.Left + bounds.Right) / 2f;
            float cy = (bounds.Top + bounds.Bottom) / 2f;
            float halfW = Math.Abs(bounds.Right - bounds.Left) / 2f;
            float halfH = Math.Abs(bounds.Bottom - bounds.Top) / 2f;
            // The centre stays fixed while the half-extents trade places. For example, Left 0,
            // Right 100, Top 0, Bottom 40 gives cx 50, cy 20, halfW 50 and halfH 20, so the result
            // is Left 30, Right 70, Top -30, Bottom 70: 40 wide and 100 tall.
            return new FloatRect { Left = cx - halfH, Right = cx + halfH, Top = cy - halfW, Bottom = cy + halfW };
        }

        /// <summary>Wrap text content to the bounds and measure each line with Avalonia font metrics.</summary>
        private static IReadOnlyList<(string Text, float Width)> WrapTextWithoutPadding(FloatRect bounds,
            string? contents, string? font, float fontSize, FontAttributes fontAttrs, float borderWidth)
        {
            // Null or empty text and a non-positive font size both produce an empty list rather
            // than an error.
            if (string.IsNullOrEmpty(contents) || fontSize <= 0) { return Array.Empty<(string, float)>(); }

            // The horizontal padding is twice the value ClampMinFontSize returns for borderWidth,
            // applied once for each side.
            float pad = 2f * PdfAnnotationHelper.ClampMinFontSize(borderWidth);
            float innerW = bounds.Right - bounds.Left - pad;
            // When the padding leaves no positive width, an empty list is returned instead of
            // wrapping into zero width.
            if (innerW <= 0) { return Array.Empty<(string, float)>(); }

            Avalonia.Media.Typeface typeface = CreateTypeface(font, fontAttrs);
            List<string> lines = WrapText(contents, font, fontSize, fontAttrs, innerW);
            var result = new List<(string, float)>(lines.Count);
            foreach (string line in lines)
            {
                // Each line is measured with the same typeface used for wrapping, so the stored
                // widths match the wrapped text.
                double w = MeasureTextWidth(line, typeface, fontSize);
                result.Add((line, (float)w));
            }
            return result;
        }

        /// <summary>Wrap text content to the bounds, leaving a fixed inset plus the border width on each side, and measure each line.</summary>
        private static IReadOnlyList<(string Text, float Width)> WrapTextWithPadding(FloatRect bounds,
            string? contents, string? font, float fontSize, FontAttributes fontAttrs, float borderWidth = 0f)
        {
            if (string.IsNullOrEmpty(contents) || fontSize <= 0) { return Array.Empty<(string, float)>(); }

            // Each side loses a fixed 5 units plus the border width. For example, a width of 100
            // with a border of 2 leaves 100 − 2 × 7 = 86 for text.
            float innerW = bounds.Right - bounds.Left - 2f * (5f + borderWidth);
            if (innerW <= 0) { return Array.Empty<(string, float)>(); }

            Avalonia.Media.Typeface typeface = CreateTypeface(font, fontAttrs);
            List<string> lines = WrapText(contents, font, fontSize, fontAttrs, innerW);
            var result = new List<(string, float)>(lines.Count);
            foreach (string line in lines)
            {
                double w = MeasureTextWidth(line, typeface, fontSize);
                result.Add((line, (float)w));
            }
            return result;
        }

        // --- Drag overlay management ---

        /// <summary>Removes the preview shape from its host.</summary>
        private void RemovePreviewShape()
        {
            if (activeShape != null && annotationHost != null)
            {
                // The preview is only detached when both the shape and its host are known.
                annotationHost.Children.Remove(activeShape);
            }
            // Both references are cleared even when nothing was detached, so a later render starts
            // from an empty state.
            activeShape = null;
            annotationHost = null;
        }

        /// <summary>Check whether an annotation kind uses a fill color.</summary>
        private static bool UsesFillColor(OperationCode kind) =>
            kind == OperationCode.Code5 ||
            kind == OperationCode.Code7;

        /// <summary>Whether the given annotation kind can currently be created.</summary>
        private bool IsKindEnabled(OperationCode kind)
        {
            bool allowed;
            switch (kind)
            {
                case OperationCode.Code5:
                case OperationCode.Code6:
                case OperationCode.Code7:
                    // The three shape kinds follow allowsEdit, while Code3 is always allowed.
                    allowed = allowsEdit;
                    break;
                case OperationCode.Code3:
                    allowed = true;
                    break;
                case OperationCode.Code15:
                    // Code15 needs collected path points and Code13 needs blockingMessage set. Any
                    // kind not listed is never enabled.
                    allowed = pathPoints != null;
                    break;
                case OperationCode.Code13:
                    allowed = blockingMessage != null;
                    break;
                default:
                    allowed = false;
                    break;
            }
            return allowed;
        }

        /// <summary>Maps an annotation kind to the preview shape type.</summary>
        private ShapeType GetShapeTypeForKind(OperationCode kind)
        {
            ShapeType result;
            switch (kind)
            {
                case OperationCode.Code5:
                    result = ShapeType.Rectangle;
                    break;
                case OperationCode.Code6:
                    result = ShapeType.Circle;
                    break;
                case OperationCode.Code7:
                    // Code7 previews as a star while isTextSelecting is set and as a polygon
                    // otherwise. SyncShapeWithFrame makes the same choice when it applies
                    // PointCount.
                    result = isTextSelecting ? ShapeType.Star : ShapeType.Polygon;
                    break;
                case OperationCode.Code3:
                    result = ShapeType.Text;
                    break;
                case OperationCode.Code13:
                    result = ShapeType.Rectangle;
                    break;
                case OperationCode.Code15:
                    // A kind that maps to None makes RenderAnnotation return without adding any
                    // preview.
                    result = ShapeType.None;
                    break;
                default:
                    result = ShapeType.None;
                    break;
            }
            return result;
        }

        /// <summary>Creates the live preview for the current annotation kind and inserts it below the editing frame.</summary>
        private void RenderAnnotation()
        {
            // Any existing editor controls are removed first, so repeated calls do not stack
            // previews. Rendering needs the current page and either a frame or an outline.
            RemoveEditorControls();
            if (currentPage == null || (activeFrame == null && activeOutline == null)) { return; }

            Grid? grid = currentPage.Parent as Grid;
            if (grid == null) { return; }

            double strokePx;
            if (editStrokeColor.HasValue)
            {
                // The stroke width is converted to screen pixels with the page scale; without a
                // stroke colour it is 0, so no stroke inset is applied.
                strokePx = strokeWidth * currentPage.Scale;
            }
            else { strokePx = 0.0; }

            overlayX = currentPage.Scale;
            // halfStrokeWidth is stored for ArrangeActiveAnnotation, which deflates the preview by
            // this amount.
            halfStrokeWidth = strokePx / 2.0;
            previewHost = grid;

            // While the editor is busy and an outline exists, only the outline's pen is restyled
            // and no new preview is built.
            if (isEditorBusy && activeOutline != null)
            {
                if (editStrokeColor.HasValue)
                {
                    PdfAnnotationColor color = editStrokeColor.GetValueOrDefault();
                    var pen = new Pen(
                        new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B), 1d),
                        strokePx, null, PenLineCap.Flat, PenLineJoin.Miter, 10d);
                    activeOutline.SetLinePen(pen);
                }
                return;
            }

            Control preview;
            if (annotationMode == OperationCode.Code15 && pathPoints != null && currentPage.Page != null && activeFrame != null)
            {
                IReadOnlyList<IReadOnlyList<FloatExtent>> display = pathPoints;
                // Ink points are turned by the negated lastZoomValue about the centre of
                // annotationRect, once it differs from zero by more than 0.001.
                if (Math.Abs(lastZoomValue) > 0.001)
                {
                    float cx = (annotationRect.Left + annotationRect.Right) / 2f;
                    float cy = (annotationRect.Top + annotationRect.Bottom) / 2f;
                    display = RotatePoints(pathPoints, cx, cy, -lastZoomValue);
                }

                var ink = new InkAnnotationControl(display, currentPage.Page, currentPage.Scale, activeFrame.ShapeBounds);
                ink.SetPen(editStrokeColor, strokePx);
                // The ink path sets currentMarkup, which ArrangeActiveAnnotation checks before
                // annotationMenu.
                currentMarkup = ink;
                preview = ink;
            }
            else
            {
                ShapeType shapeType = GetShapeTypeForKind(annotationMode);
                if (shapeType == ShapeType.None) { return; }

                annotationMenu = new ShapeAnnotation(shapeType);
                annotationMenu.SetStrokeAndFill(editStrokeColor, editFillColor, strokePx);

                // If a stamp is selected, apply its appearance to the preview
                string? stampName = blockingMessage;
                if (stampName != null)
                {
                    // A stamp preview falls back to the stamp's default colour when no stroke
                    // colour is set, and to the stamp name when there is no annotation text.
                    annotationMenu.SetStamp(stampStyle, editStrokeColor ?? DefaultStampColorFor(stampName), annotationText ?? stampName, stampDate);
                }

                if (shapeType == ShapeType.Polygon)
                {
                    // These values come from the same fields CreateShapeAnnotation passes for
                    // Code7, so the preview matches the shape that will be saved.
                    annotationMenu.SetPolygonSides(highlightThickness);
                }
                else if (shapeType == ShapeType.Star)
                {
                    annotationMenu.SetStarPoints(defaultPenWidth);
                    annotationMenu.SetStarInnerRatio(dashFraction);
                }
                else if (shapeType == ShapeType.Text)
                {
                    RenderPendingText(annotationMenu);
                }

                annotationMenu.SetCornerRadius(cornerRadius);
                preview = annotationMenu;
            }

            Control? insertTarget = (Control?)activeFrame ?? activeOutline;
            // Inserting at the frame's or outline's index puts the preview before it in the Grid's
            // children, so it renders beneath the editing frame. When neither is found in the
            // grid, the preview is appended instead.
            int insertIndex = insertTarget != null ? grid.Children.IndexOf(insertTarget) : -1;
            if (insertIndex >= 0)
            {
                grid.Children.Insert(insertIndex, preview);
            }
            else
            {
                grid.Children.Add(preview);
            }
        }

        /// <summary>Handles overlay bounds.</summary>
        private void UpdateFrameBounds()
        {
            var page = currentPage;
            var display = page?.Page;
            // Nothing is constrained when there is no page or it has been disposed.
            if (display == null || display.IsDisposed) { return; }

            // Constrain the frame and outline to the full page area.
            var rect = new Avalonia.Rect(0, 0, page!.Page.Width * page.Scale, page.Page.Height * page.Scale);

            if (activeFrame != null)
            {
                activeFrame.ConstraintBounds = rect;
            }
            if (activeOutline != null)
            {
                activeOutline.ClipBounds = rect;
            }
        }

        /// <summary>Positions the live preview within the given bounds.</summary>
        private void ArrangeActiveAnnotation(Avalonia.Rect adjustedBounds, double rotationDegrees = 0)
        {
            if (currentMarkup != null)
            {
                // Ink previews take the bounds and rotation directly, and the text-sizing and
                // stroke deflation below are skipped for them.
                currentMarkup.SetTargetBounds(adjustedBounds);
                currentMarkup.SetRotation(rotationDegrees);
                return;
            }
            if (annotationMenu == null) { return; }

            if (annotationMode == OperationCode.Code3 && currentPage != null && activeFrame != null)
            {
                // Grow the text box so that its wrapped content fits.
                double scale = currentPage.Scale;
                double strokePx = GetEffectiveStrokeWidth() * scale;
                // The padding matches the fixed 5-unit inset plus stroke used by
                // WrapTextWithPadding, scaled to pixels. For example, scale 2 with an effective
                // stroke of 1 gives strokePx 2 and padding 12.
                double padding = 5d * scale + strokePx;
                // Font size and attributes come from the overrides when fontSizeOverride is
                // positive, and from the text-annotation defaults otherwise.
                float fontSize = fontSizeOverride > 0f ? fontSizeOverride : TextAnnotationFontSize;
                string? font = editorFontFamily ?? TextAnnotationFont;
                FontAttributes attrs = fontSizeOverride > 0f ? fontAttributesOverride : TextAnnotationFontAttributes;
                double availableWidth = adjustedBounds.Width - 2d * padding;
                double textHeight = MeasureTextHeight(annotationText, font, (float)(fontSize * scale), attrs, Math.Max(0d, availableWidth));
                // The height is never less than one scaled line. With padding 12 and a text height
                // of 40 it becomes 64, unless the line height is larger, and it can shrink as well
                // as grow.
                double height = Math.Max(GetScaledLineHeight(scale, GetEffectiveStrokeWidth()), textHeight + 2d * padding);
                // Changes of 0.5 px or less are ignored, so rounding does not keep resizing the
                // frame. When the height does change, it is also written back to the frame.
                if (Math.Abs(height - adjustedBounds.Height) > 0.5)
                {
                    adjustedBounds = new Avalonia.Rect(adjustedBounds.X, adjustedBounds.Y, adjustedBounds.Width, height);
                    activeFrame.ShapeBounds = adjustedBounds;
                }
            }

            // Deflate by half the stroke so the stroke is centered on the bounds.
            Avalonia.Rect innerBounds = adjustedBounds.Inflate(-halfStrokeWidth);
            annotationMenu.SetStartPoint(innerBounds.TopLeft);
            annotationMenu.SetEndPoint(innerBounds.BottomRight);
            annotationMenu.SetRotation(rotationDegrees);
        }

        /// <summary>Push the frame's shape parameters onto the live shape overlay.</summary>
        private void SyncShapeWithFrame()
        {
            if (annotationMenu == null || activeFrame == null) { return; }

            // The frame's current shape settings override those set by RenderAnnotation.
            // PointCount becomes the star's point count when isTextSelecting is set, and the
            // polygon's side count otherwise.
            annotationMenu.SetCornerRadius(activeFrame.CornerRadiusRatio);
            annotationMenu.SetStarInnerRatio(activeFrame.InnerRatio);

            if (isTextSelecting)
            {
                annotationMenu.SetStarPoints(activeFrame.PointCount);
            }
            else
            {
                annotationMenu.SetPolygonSides(activeFrame.PointCount);
            }
        }
    }
