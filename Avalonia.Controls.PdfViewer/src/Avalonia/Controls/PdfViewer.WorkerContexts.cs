/*
 * Each nested class bundles the values one piece of viewer work needs into public fields, which
 * callers fill in before calling its single method or subscribing it as an event handler. For
 * thumbnails, one KeepRangeContext is shared by many PageRenderRequest objects: each request
 * checks whether its page is stale, renders a bitmap off the page, and a PageRenderJob2 then
 * installs that bitmap into the viewer's image, border and bookkeeping collections. The other
 * classes hit-test characters, extract selected text, look up annotations, run a background task
 * while reporting its errors, and reset viewer state when a popup closes or a toolbar action
 * fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// Shared by every render request in one pass. rasterKey is the target rendered width, and it
    /// is also recorded per page so later passes can tell whether a thumbnail is current.
    /// </summary>
    private sealed class KeepRangeContext
    {
        public PdfViewer Viewer = null!;
        public double rasterKey;
        public IPdfAdapterWithBitmapRendering bitmapAdapter = null!;
        public CancellationToken ct;
        public int keepLo;
        public int keepHi;

        /// <summary>
        /// Releases pages that fall outside the range bounded by keepLo and keepHi.
        /// </summary>
        internal void ApplyKeepRange()
        {
            Viewer.ReleaseOffscreenPages(keepLo, keepHi);
        }
    }

    private sealed class PageRenderRequest
    {
        public int pageIndex;
        public KeepRangeContext Context = null!;

        /// <summary>
        /// Returns false for an index beyond the thumbnail list. Otherwise it returns true when the
        /// image has no source, no key was recorded, or the recorded key differs by more than 0.5.
        /// For example, recorded 300 against a current 300.4 keeps the thumbnail, but 301
        /// re-renders it.
        /// </summary>
        internal bool NeedsRerender()
        {
            PdfViewer viewer = Context.Viewer;
            return pageIndex < viewer.thumbnailImages.Count
                && (viewer.thumbnailImages[pageIndex].Source == null
                    || !viewer.pageOffsets.TryGetValue(pageIndex, out double renderedKey)
                    || Math.Abs(renderedKey - Context.rasterKey) > 0.5);
        }

        /// <summary>
        /// The page is loaded with a default token, so only the render step observes ct. The
        /// finally block disposes the page even if rendering throws or is cancelled, while the
        /// returned bitmap stays alive for the caller.
        /// </summary>
        internal async Task<Bitmap> RenderBitmapAsync()
        {
            IPdfPage page = await Context.Viewer.LoadPageAsync(pageIndex, default);
            try
            {
                // Scale maps page width to the raster width: a 600-wide page with rasterKey 300
                // renders at 0.5.
                double scale = Context.rasterKey / page.Width;
                return await Context.bitmapAdapter.RenderPageAsync(page, scale, 1d, Context.ct);
            }
            finally
            {
                page?.Dispose();
            }
        }
    }

    private sealed class PageRenderJob2
    {
        public Bitmap bitmap = null!;
        public PageRenderRequest Request = null!;

        /// <summary>
        /// If the viewer's lists have shrunk below this index, nothing can own the bitmap, so it is
        /// disposed. Otherwise the new bitmap is installed before the old one is removed from
        /// thumbnailBitmaps and disposed, so the image never points at a disposed bitmap.
        /// </summary>
        internal void ApplyThumbnail()
        {
            PdfViewer viewer = Request.Context.Viewer;
            int pageIndex = Request.pageIndex;
            if (pageIndex >= viewer.thumbnailImages.Count || pageIndex >= viewer.pageBorders.Count)
            {
                bitmap.Dispose();
                return;
            }

            Image image = viewer.thumbnailImages[pageIndex];
            Bitmap? previous = image.Source as Bitmap;
            image.Source = bitmap;
            viewer.pageBorders[pageIndex].Child = image;
            viewer.pageBorders[pageIndex].Background = viewer.GetBrushResourceOrDefault("PdfThumbnailBackground", Brushes.White);
            viewer.thumbnailBitmaps.Add(bitmap);
            // Recording the key here makes NeedsRerender treat this page as current on the next
            // pass.
            viewer.pageOffsets[pageIndex] = Request.Context.rasterKey;
            if (previous != null)
            {
                viewer.thumbnailBitmaps.Remove(previous);
                previous.Dispose();
            }
        }
    }

    private sealed class AnnotationLookup
    {
        public PdfiumPage live = null!;
        public int annotIndex;

        internal AnnotationInfo GetAnnotation()
        {
            return PdfViewer.FindPageById(live, annotIndex);
        }
    }

    private sealed class TextExtractor
    {
        public PdfViewer Viewer = null!;
        public PdfiumPage pdfiumPage = null!;

        /// <summary>
        /// For a region selection, this collects the characters inside the rectangle spanned by the
        /// anchor and current points. If the rectangle holds none, or the selection is not a
        /// region, it falls back to the StartIndex to EndIndex range.
        /// </summary>
        internal string ExtractText()
        {
            if (Viewer.selection.IsRegion)
            {
                List<(int, int)> ranges = pdfiumPage.GetCharRangesInRect(
                    Viewer.selection.AnchorX,
                    Viewer.selection.AnchorY,
                    Viewer.selection.CurrentX,
                    Viewer.selection.CurrentY);
                if (ranges.Count > 0)
                {
                    return pdfiumPage.GetRangesText(ranges);
                }
            }
            return pdfiumPage.GetTextRange(Viewer.selection.StartIndex, Viewer.selection.EndIndex);
        }
    }

    private sealed class PageCharCounter
    {
        public PdfiumPage pdfiumPage = null!;

        internal int GetCharCount()
        {
            return pdfiumPage.CountChars();
        }
    }

    private sealed class HitTestContext
    {
        public double pdfX;
        public double pdfY;
        public PdfiumPage hitPage = null!;

        /// <summary>
        /// Character hit-test at the given page point with a tolerance argument of 10. The
        /// selection and hover contexts below use the same call.
        /// </summary>
        internal int GetCharIndexAt()
        {
            return hitPage.GetCharIndexAt(pdfX, pdfY, 10d);
        }
    }

    private sealed class SelectionHitContext
    {
        public PdfiumPage selPage = null!;
        public double pdfX;
        public double pdfY;

        internal int GetSelectionIndexAt()
        {
            return selPage.GetCharIndexAt(pdfX, pdfY, 10d);
        }
    }

    private sealed class HoverHitContext
    {
        public double pdfX;
        public double pdfY;
        public PdfiumPage hoverPage = null!;

        internal int GetHoverIndexAt()
        {
            return hoverPage.GetCharIndexAt(pdfX, pdfY, 10d);
        }
    }

    private sealed class AnnotationFinder
    {
        public PdfiumPage page = null!;
        public int annotationIndex;
        public Func<AnnotationInfo, bool>? AnnotationPredicate;

        /// <summary>
        /// On the first call, the match-by-index predicate is stored in AnnotationPredicate and
        /// reused afterwards; a predicate set beforehand takes its place. It returns null when no
        /// loaded annotation matches.
        /// </summary>
        internal AnnotationInfo? FindAnnotationByIndex()
        {
            return ((IEnumerable<AnnotationInfo>)page.LoadAnnotations())
                .FirstOrDefault(AnnotationPredicate ??= new Func<AnnotationInfo, bool>(MatchesAnnotationIndex));
        }

        internal bool MatchesAnnotationIndex(AnnotationInfo annotation)
        {
            return annotation.AnnotationIndex == annotationIndex;
        }
    }

    private sealed class OperationRunner
    {
        public Task operation = null!;
        public PdfViewer Viewer = null!;

        /// <summary>
        /// Cancellation is swallowed silently, and any other exception is shown through
        /// SetErrorMessage. Nothing is rethrown, so awaiting this method completes normally.
        /// </summary>
        internal async Task RunOperationAsync()
        {
            try
            {
                await operation;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Viewer.SetErrorMessage(ex.Message);
            }
        }
    }

    private sealed class AnnotationCopyState
    {
        public PdfiumPage pdfiumPage = null!;
        public AnnotationInfo found = null!;
        public int index;

        /// <summary>
        /// The lookup result is kept in found as well as returned, so it can be read after the
        /// call.
        /// </summary>
        internal AnnotationInfo ResolveAnnotation()
        {
            return found = PdfViewer.FindPageById(pdfiumPage, index);
        }
    }

    private sealed class PopupRemovalHandler
    {
        public PdfViewer Viewer = null!;
        public Popup popup = null!;

        /// <summary>
        /// The popup is always detached from the logical tree. Viewer state is cleared only if this
        /// popup is still the current context popup, so closing an older popup leaves a newer one's
        /// references intact.
        /// </summary>
        internal void OnPopupClosed(object? sender, EventArgs e)
        {
            if (Viewer.LogicalChildren.Contains(popup))
            {
                Viewer.LogicalChildren.Remove(popup);
            }
            if (Viewer.contextPopup == popup)
            {
                Viewer.contextPopup = null;
                Viewer.flyoutCard = null;
                Viewer.dismissButton = null;
                Viewer.isPointerDown = false;
            }
        }
    }

    private sealed class AnnotationToggleHandler
    {
        public bool hasHighlight;
        public bool hasUnderline;
        public bool hasSquiggly;
        public bool hasStrikeout;
        public PdfViewer Viewer = null!;

        /// <summary>
        /// Each toggle passes one operation code together with the flag captured for that
        /// annotation kind when the handler was built.
        /// </summary>
        internal void ToggleHighlight()
        {
            Viewer.SetPageSubtypeAsync(OperationCode.Code9, hasHighlight);
        }

        internal void ToggleUnderline()
        {
            Viewer.SetPageSubtypeAsync(OperationCode.Code10, hasUnderline);
        }

        internal void ToggleSquiggly()
        {
            Viewer.SetPageSubtypeAsync(OperationCode.Code11, hasSquiggly);
        }

        internal void ToggleStrikeout()
        {
            Viewer.SetPageSubtypeAsync(OperationCode.Code12, hasStrikeout);
        }
    }

    private sealed partial class PopupRemovalHelper
    {
        public PdfViewer Viewer = null!;
        public Popup popup = null!;

        /// <summary>
        /// These actions either open one of the three drop-down flyouts or delete the selected
        /// annotation.
        /// </summary>
        internal void SetPrimaryTool()
        {
            Viewer.OpenDropDownFlyout(Viewer.AnnotationDropDown);
        }

        internal void SetSecondaryTool()
        {
            Viewer.OpenDropDownFlyout(Viewer.ColorDropDown);
        }

        internal void SetTertiaryTool()
        {
            Viewer.OpenDropDownFlyout(Viewer.ExtraDropDown);
        }

        internal void ClearActiveTool()
        {
            Viewer.DeleteSelectedAnnotationAsync();
        }
    }
}
