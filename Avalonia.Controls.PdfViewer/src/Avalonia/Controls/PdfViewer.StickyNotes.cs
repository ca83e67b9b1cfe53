/*
 * Draws the custom stamp and note cursors, shows a live stamp preview under the pointer, and
 * routes sticky-note actions to asynchronous document updates. Each cursor builder renders vector
 * geometry into a 24x24 bitmap once and caches it in a static field, coloured by theme brushes
 * with built-in fallbacks. The stamp preview is a translucent rectangle annotation placed in the
 * Grid that hosts the source overlay, rebuilt when that host changes and removed when no stamp
 * label is selected. Sticky-note save and move handlers start async updates and pass their tasks
 * to a fault observer, while one lazily built editor is shared by all notes.
 */
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.VisualTree;
using Avalonia.Platform.Storage;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        /// <summary>
        /// Returns the cached dragCursor once built, so the bitmap is rendered only on the first
        /// call.
        /// </summary>
        internal static Avalonia.Input.Cursor CreateStampCursor()
        {
            if (dragCursor != null) return dragCursor;
            var rtb = new RenderTargetBitmap(new PixelSize(24, 24), new Vector(96, 96));
            using (var ctx = rtb.CreateDrawingContext())
            {
                // The glyph is 13 units wide; scaling by 16/13 makes it 16 pixels, and translating
                // by 3 leaves a 3-pixel margin on each side of the 24-pixel bitmap (3 + 16 + 3 =
                // 24).
                double f = 16.0 / 13.0;
                using (ctx.PushTransform(Avalonia.Matrix.CreateScale(f, f) * Avalonia.Matrix.CreateTranslation(3, 3)))
                {
                    var chrome = Geometry.Parse("M5 1.5A1.5 1.5 0 0 1 8 1.5V5H9.5A1.5 1.5 0 0 1 11 6.5V8H2V6.5A1.5 1.5 0 0 1 3.5 5H5V1.5ZM6.4 2.9V6.4H3.5A0.1 0.1 0 0 0 3.4 6.5V6.6H9.6V6.5A0.1 0.1 0 0 0 9.5 6.4H6.6V2.9H6.4ZM1 9.5H12V11H1V9.5ZM2 11.7H11V13H2V11.7Z");
                    // The wide halo stroke is drawn before the ink fill, so only a light rim shows
                    // around the dark shape.
                    ctx.DrawGeometry(null, new Pen(HaloBrush, 2.5, null, PenLineCap.Round, PenLineJoin.Round, 10.0), chrome);
                    ctx.DrawGeometry(InkBrush, null, chrome);
                }
            }
            // Hotspot: 11 is the glyph's horizontal centre (3 + 6.5 × 16/13 = 11) and 19 its
            // bottom edge (3 + 16), so the click point sits under the stamp base.
            dragCursor = new Avalonia.Input.Cursor(rtb, new PixelPoint(11, 19));
            return dragCursor;
        }

        private void UpdateStampPreview(SelectionHighlightCanvas sourceOverlay, Avalonia.Point point)
        {
            var stampLabel = selectedStampLabel;
            if (stampLabel == null) { RemoveStampPreview(); return; }
            // The preview must be added to a Grid; any other parent clears the preview instead.
            if (sourceOverlay.Parent is not Grid parent) { RemoveStampPreview(); return; }

            // The overlay is reused while the host Grid stays the same; a new host first removes
            // the old overlay, so at most one preview exists.
            if (stampOverlay == null || stampPreviewHost != parent)
            {
                RemoveStampPreview();
                stampOverlay = new ShapeAnnotation(ShapeType.Rectangle) { Opacity = 0.55, IsHitTestVisible = false };
                stampPreviewHost = parent;
                parent.Children.Add(stampOverlay);
            }

            var stampDateText = IncludeStampDate ? StampDateText : null;
            stampOverlay.SetStamp(StampStyle, StampColor ?? DefaultStampColorFor(stampLabel), stampLabel, stampDateText);
            // Size is measured in PDF units, then scaled to screen; e.g. 100x40 at scale 1.5 gives
            // 150x60, so the corners land at point ± (75, 30) and the preview is centred on the
            // pointer.
            var pdfSize = StampRenderer.MeasureStamp(StampStyle, stampLabel, stampDateText);
            double dw = pdfSize.Width * sourceOverlay.Scale;
            double dh = pdfSize.Height * sourceOverlay.Scale;
            stampOverlay.SetStartPoint(new Avalonia.Point(point.X - dw / 2, point.Y - dh / 2));
            stampOverlay.SetEndPoint(new Avalonia.Point(point.X + dw / 2, point.Y + dh / 2));
        }

        private void RemoveStampPreview()
        {
            if (stampOverlay != null)
                ((Panel)stampPreviewHost!)?.Children.Remove(stampOverlay);
            // Clearing both fields makes the next update build a fresh overlay.
            stampOverlay = null;
            stampPreviewHost = null;
        }

        private static IBrush InkBrush =>
            FindThemeBrush("PdfCursorInk", new SolidColorBrush(Color.FromRgb(28, 28, 28)));

        private static IBrush HaloBrush =>
            FindThemeBrush("PdfCursorHalo", Brushes.White);

        /// <summary>
        /// Reads application resources on each access; the fallback is used when there is no
        /// application, the key is absent, or the value is not a brush.
        /// </summary>
        private static IBrush FindThemeBrush(string key, IBrush fallback)
        {
            var app = Avalonia.Application.Current;
            if (app != null && app.TryGetResource(key, null, out var value) && value is IBrush brush)
                return brush;
            return fallback;
        }

        /// <summary>
        /// Cached in noteCursor after the first build; the hotspot (3, 3) is the glyph's top-left
        /// corner after the 3-pixel translation.
        /// </summary>
        internal static Avalonia.Input.Cursor CreateNoteCursor()
        {
            if (noteCursor != null) return noteCursor;
            var rtb = new RenderTargetBitmap(new PixelSize(24, 24), new Vector(96, 96));
            using (var ctx = rtb.CreateDrawingContext())
            {
                double f = 16.0 / 13.0;
                using (ctx.PushTransform(Avalonia.Matrix.CreateScale(f, f) * Avalonia.Matrix.CreateTranslation(3, 3)))
                {
                    var eraser = Geometry.Parse("M13 0V6.51472C13 8.10602 12.3679 9.63214 11.2426 10.7574L10.7574 11.2426C9.63214 12.3679 8.10602 13 6.51472 13H0V0H13ZM11.6 1.4H1.4V11.6H6.5H6.5H11.6V1.4ZM11.4932 7.50037L7.5 7.5L7.50037 11.4932C8.2742 11.3234 8.99564 10.9555 9.59085 10.4202L9.76741 10.2527L10.2527 9.76741C10.8165 9.2036 11.2188 8.50851 11.4299 7.75398L11.4932 7.50037Z");
                    var body = Geometry.Parse("M13 0V6.51472C13 8.10602 12.3679 9.63214 11.2426 10.7574L10.7574 11.2426C9.63214 12.3679 8.10602 13 6.51472 13H0V0H13Z");
                    var halo = new Pen(HaloBrush, 2.5, null, PenLineCap.Round, PenLineJoin.Round, 10.0);
                    // The halo outline goes first, the body filled with the halo brush gives a
                    // light interior, and the ink drawn last stays on top.
                    ctx.DrawGeometry(null, halo, eraser);
                    ctx.DrawGeometry(HaloBrush, null, body);
                    ctx.DrawGeometry(InkBrush, null, eraser);
                }
            }
            noteCursor = new Avalonia.Input.Cursor(rtb, new PixelPoint(3, 3));
            return noteCursor;
        }

        /// <summary>
        /// Built on first use, so the save callback and right-click handler are attached only once;
        /// Strings is copied at creation time.
        /// </summary>
        private StickyNoteEditor GetStickyNoteEditor()
        {
            if (documentSession == null)
            {
                documentSession = new StickyNoteEditor(HandleStickyNoteSave) { Strings = Strings };
                documentSession.EditorRightClick += ShowTextEditContextMenu;
            }
            return documentSession;
        }

        private void OpenStickyNote(StickyNote note)
        {
            GetStickyNoteEditor().Show(note);
        }

        /// <summary>
        /// Walks up from v through its visual ancestors; true if v itself or any ancestor is a
        /// StickyNote.
        /// </summary>
        private static bool IsInsideStickyNote(Visual v)
        {
            for (Visual? cur = v; cur != null; cur = cur.GetVisualParent())
                if (cur is StickyNote) return true;
            return false;
        }

        private void HandleStickyNoteSave(int annotIndex, int pageIndex, string newText, PdfAnnotationColor? newColor)
        {
            // The editor reports (annotIndex, pageIndex), but the update takes page first, hence
            // the swapped order; the task is not awaited.
            global::TaskExtensions.ObserveTaskFaults(UpdateStickyNoteAsync(pageIndex, annotIndex, newText, newColor), "OnStickyNoteSaveRequested");
        }

        private void HandleStickyNoteMove(StickyNote n, double pdfX, double pdfY)
        {
            global::TaskExtensions.ObserveTaskFaults(MoveStickyNoteAsync(n.PageIndex, n.AnnotationIndex, pdfX, pdfY), "OnStickyNoteMoveRequested");
        }

        private void HandleStickyNoteOpen(StickyNote n)
        {
            ShowColorSwatchMenu(n);
        }

        private void HandleStickyNoteHide(StickyNote n)
        {
            // Does nothing if the editor has never been created.
            documentSession?.RefreshAnchor(n);
        }

        private StickyNote? FindStickyNote(int pageIndex, int annotIndex)
        {
            // Only canvases whose current transform index matches the page are searched; the first
            // note with the given annotation index wins, otherwise null.
            foreach (var canvas in annotationItems)
            {
                if (canvas.CurrentTransform?.Index != pageIndex) continue;
                foreach (var child in canvas.Children)
                {
                    if (child is StickyNote n && n.AnnotationIndex == annotIndex)
                        return n;
                }
            }
            return null;
        }
    }
}
