/*
 * Holds one shared instance whose methods adapt PdfViewer members to delegate shapes.
 * Property-change handlers take a viewer and change args and forward to one or more viewer
 * methods. Coercers clamp or replace incoming property values, getters each return one viewer
 * property, and two predicates split annotation parts into complementary sets. The public static
 * delegate fields have matching types but none is assigned in this class, so each starts null.
 * PageRenderContext only groups the mutable fields used while rendering one page.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Media.Imaging;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        /// <summary>
        /// Has no instance fields, so a single object can serve every viewer; its methods read or
        /// change only the viewer passed to them.
        /// </summary>
        private sealed class ViewerDelegateCache
        {
            /// <summary>
            /// The methods below are instance members, so delegates to them are built from this one
            /// eagerly created object.
            /// </summary>
            public static readonly ViewerDelegateCache Instance = new();

            /// <summary>
            /// Every static field here is nullable with no initializer, so it reads null until
            /// something assigns it and must be checked before being invoked.
            /// </summary>
            public static Comparison<(int, int, int, PdfAnnotationColor)>? AnnotationOrderComparison;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerRefreshHandler;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerSyncHandlerA;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerSyncHandlerB;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerLayoutHandlerA;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerLayoutHandlerB;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerLayoutHandlerC;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerLayoutHandlerD;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerLayoutHandlerE;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerLayoutHandlerF;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ZoomChangedHandler;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerScrollHandler;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerPageHandler;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerStateHandlerA;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerStateHandlerB;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? StaticInitHandler;
            public static Action<PdfViewer, AvaloniaPropertyChangedEventArgs>? ViewerModeHandler;
            public static Func<global::AnnotationInfo, PdfAnnotationInfo>? PageAnnotationInfoSelector;
            public static Func<object, bool>? NonNullObjectPredicate;
            public static Action? ClearCacheAction;
            public static Action? ClearSelectionAction;
            public static Func<AnnotationMemento, string>? ViewerStateTextSelector;
            public static Func<AnnotationMemento, string>? ViewerStateTextSelectorB;
            public static Func<global::AnnotationInfo, int>? PageAnnotationIndexSelector;
            public static Func<int, int>? IntIdentitySelector;
            public static Func<global::AnnotationPart, bool>? PageSegmentPredicate;
            public static Func<global::AnnotationPart, global::AnnotationPart>? PageSegmentIdentity;
            public static Func<(global::AnnotationPart, global::AnnotationPart), bool>? PageSegmentPairPredicate;
            public static Func<global::AnnotationPart, bool>? PageSegmentVisiblePredicate;
            public static Func<global::AnnotationPart, bool>? PageSegmentSelectedPredicate;

            /// <summary>
            /// Passing b before a reverses the usual order, so larger first items sort first:
            /// tuples with Item1 5 and 2 end up as 5 then 2. Equal Item1 values return 0, and the
            /// other three items are never compared.
            /// </summary>
            internal int CompareByFirstItemDescending((int, int, int, PdfAnnotationColor) a, (int, int, int, PdfAnnotationColor) b)
            {
                return b.Item1.CompareTo(a.Item1);
            }

            /// <summary>
            /// Ignores the change args, as most handlers here do, and only tells the viewer to run
            /// OnSourceChanged.
            /// </summary>
            internal void RefreshOverlayHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.OnSourceChanged();
            }

            /// <summary>
            /// SyncViewerHandlerA and SyncViewerHandlerB have identical bodies, so whichever is
            /// attached gives the same ResetViewState reaction.
            /// </summary>
            internal void SyncViewerHandlerA(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.ResetViewState();
            }

            internal void SyncViewerHandlerB(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.ResetViewState();
            }

            /// <summary>
            /// RelayoutHandlerA through RelayoutHandlerF all make the same single call to
            /// UpdateCommandVisibility.
            /// </summary>
            internal void RelayoutHandlerA(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateCommandVisibility();
            }

            internal void RelayoutHandlerB(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateCommandVisibility();
            }

            internal void RelayoutHandlerC(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateCommandVisibility();
            }

            internal void RelayoutHandlerD(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateCommandVisibility();
            }

            internal void RelayoutHandlerE(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateCommandVisibility();
            }

            internal void RelayoutHandlerF(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateCommandVisibility();
            }

            /// <summary>
            /// Passes both the old and new zoom to ApplyZoom. Both must be boxed doubles, because a
            /// null or a value of another type makes the unboxing cast throw.
            /// </summary>
            internal void ZoomValueChangedHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.ApplyZoom((double)e.OldValue!, (double)e.NewValue!);
            }

            internal void ScrollHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdatePageState();
            }

            internal void PageHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.RestartSearchDebounce();
            }

            /// <summary>
            /// StateHandlerA and StateHandlerB both just rerun the current search through
            /// ReapplySearch.
            /// </summary>
            internal void StateHandlerA(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.ReapplySearch();
            }

            internal void StateHandlerB(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.ReapplySearch();
            }

            /// <summary>
            /// The handler returns void, so the ReloadAsync task is not awaited; it is handed to
            /// ObserveTaskFaults with the label ".cctor" and the handler returns before the reload
            /// finishes.
            /// </summary>
            internal void StaticInitHandlerMethod(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                global::TaskExtensions.ObserveTaskFaults(x.ReloadAsync(), ".cctor");
            }

            /// <summary>
            /// DocumentHandlerA and DocumentHandlerB are interchangeable, and both start continuous
            /// rendering.
            /// </summary>
            internal void DocumentHandlerA(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.StartContinuousRender();
            }

            internal void DocumentHandlerB(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.StartContinuousRender();
            }

            internal void ModeHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.RefreshSidebar();
            }

            internal void DefaultHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.OnAnnotationModeChanged();
            }

            internal void ViewerResetHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateSidebarVisibility();
                x.UpdateContentMargin();
            }

            internal void ViewerUpdateHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.HandleSidebarWidthChanged();
            }

            internal void ViewerRedrawHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateSelectionResources();
            }

            internal void ViewerDirtyHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateBookmarkIndicators();
            }

            /// <summary>
            /// ViewerMeasureHandlerA and ViewerMeasureHandlerB both only call ValidateSidebarMode.
            /// </summary>
            internal void ViewerMeasureHandlerA(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.ValidateSidebarMode();
            }

            internal void ViewerMeasureHandlerB(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.ValidateSidebarMode();
            }

            internal void ViewerFitHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateContentMargin();
            }

            /// <summary>
            /// Uses the same fire-and-observe pattern as StaticInitHandlerMethod, passing 0 to
            /// ScrollAndRenderAsync and handing the unawaited task to ObserveTaskFaults.
            /// </summary>
            internal void ViewerStaticInitHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                global::TaskExtensions.ObserveTaskFaults(x.ScrollAndRenderAsync(0), ".cctor");
            }

            /// <summary>
            /// The general undo limit and the redaction undo limit are synced by separate handlers,
            /// so each property change touches only its own history.
            /// </summary>
            internal void ViewerTextHandlerA(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.SyncUndoLimit();
            }

            internal void ViewerTextHandlerB(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.SyncRedactionUndoLimit();
            }

            internal void ViewerSearchHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.SyncTextFormatControls();
            }

            internal void ViewerSelectionHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateLoadState();
                x.UpdateActiveTool();
            }

            internal void ViewerToolbarHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.ApplyActiveTool();
            }

            internal void ViewerSidebarHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.Refresh();
            }

            internal void ViewerReloadHandler(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdatePseudoClasses();
                x.UpdateOverflowHost();
                x.UpdateContentMargin();
            }

            /// <summary>
            /// ViewerPaintHandlerA and ViewerPaintHandlerC have identical bodies that call
            /// UpdateLayoutMode.
            /// </summary>
            internal void ViewerPaintHandlerA(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateLayoutMode();
            }

            internal void ViewerPaintHandlerB(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateSeparatorVisibility();
            }

            internal void ViewerPaintHandlerC(PdfViewer x, AvaloniaPropertyChangedEventArgs e)
            {
                x.UpdateLayoutMode();
            }

            /// <summary>
            /// A zero or negative minimum becomes 0.01. The result is then capped by MaxZoom only
            /// when MaxZoom is positive: v 5 with MaxZoom 4 gives 4. A MaxZoom of 0, a negative
            /// value or NaN fails the test below, so the minimum is returned unbounded.
            /// </summary>
            internal double CoerceMinZoom(AvaloniaObject o, double v)
            {
                double minZoom = v <= 0d ? 0.01 : v;
                double maxZoom = ((PdfViewer)o).MaxZoom;
                if (!(maxZoom > 0d))
                {
                    return minZoom;
                }
                return Math.Min(minZoom, maxZoom);
            }

            /// <summary>
            /// Caps v at MaxZoomLimit first and then raises it to MinZoom, so MinZoom wins whenever
            /// it exceeds MaxZoomLimit.
            /// </summary>
            internal double CoerceZoomWithinLimits(AvaloniaObject o, double v)
            {
                return Math.Max(Math.Min(v, MaxZoomLimit), ((PdfViewer)o).MinZoom);
            }

            /// <summary>
            /// Negative values become 0, and zero and positive values pass through unchanged.
            /// </summary>
            internal double CoerceNonNegativeZoom(AvaloniaObject o, double v)
            {
                return v < 0d ? 0d : v;
            }

            /// <summary>
            /// Each getter below reads one PdfViewer property and returns it unchanged, letting a
            /// delegate typed on the viewer expose that value.
            /// </summary>
            internal bool IsDirtyGetter(PdfViewer o)
            {
                return o.IsDirty;
            }

            internal bool CanEditAnnotationsGetter(PdfViewer o)
            {
                return o.CanEditAnnotations;
            }

            internal bool HasSelectionGetter(PdfViewer o)
            {
                return o.HasSelection;
            }

            internal int SearchResultCountGetter(PdfViewer o)
            {
                return o.SearchResultCount;
            }

            internal int CurrentSearchResultIndexGetter(PdfViewer o)
            {
                return o.CurrentSearchResultIndex;
            }

            internal int PageCountGetter(PdfViewer o)
            {
                return o.PageCount;
            }

            /// <summary>
            /// With no pages the result is always 0. Otherwise the value is clamped to
            /// 1..PageCount: with 10 pages, 0 becomes 1 and 12 becomes 10. The zero check has to
            /// come first, because Math.Clamp(v, 1, 0) would throw, since its minimum exceeds its
            /// maximum.
            /// </summary>
            internal int CoercePageNumber(AvaloniaObject o, int v)
            {
                int pageCount = ((PdfViewer)o).PageCount;
                if (pageCount == 0)
                {
                    return 0;
                }
                return Math.Clamp(v, 1, pageCount);
            }

            /// <summary>
            /// Raising the upper bound to at least MinZoom keeps Math.Clamp from throwing when
            /// MaxZoom is below MinZoom. For example, MinZoom 2 and MaxZoom 1 give the range 2..2,
            /// so every value becomes 2.
            /// </summary>
            internal double CoerceZoomToRange(AvaloniaObject o, double v)
            {
                PdfViewer viewer = (PdfViewer)o;
                double minZoom = viewer.MinZoom;
                double maxZoom = Math.Max(minZoom, viewer.MaxZoom);
                return Math.Clamp(v, minZoom, maxZoom);
            }

            internal bool IsLoadingGetter(PdfViewer o)
            {
                return o.IsLoading;
            }

            internal bool IsSidebarOpenGetter(PdfViewer o)
            {
                return o.IsSidebarOpen;
            }

            /// <summary>
            /// Ignores the viewer and clamps to a fixed 140..260, so 100 becomes 140 and 300
            /// becomes 260.
            /// </summary>
            internal double CoerceSidebarWidth(AvaloniaObject o, double v)
            {
                return Math.Clamp(v, 140d, 260d);
            }

            internal bool HasOutlineGetter(PdfViewer o)
            {
                return o.HasOutline;
            }

            internal bool HasBookmarksGetter(PdfViewer o)
            {
                return o.HasBookmarks;
            }

            internal bool HasDocumentGetter(PdfViewer o)
            {
                return o.HasDocument;
            }

            internal string ErrorMessageGetter(PdfViewer o)
            {
                return o.ErrorMessage;
            }

            internal IReadOnlyList<PdfSearchResult> SearchResultsGetter(PdfViewer o)
            {
                return o.SearchResults;
            }

            /// <summary>
            /// Negative buffers become 0 and large ones are cut to MaxPageRenderBuffer; the
            /// retention buffer below follows the same rule with its own limit.
            /// </summary>
            internal int CoercePageRenderBuffer(AvaloniaObject o, int value)
            {
                return Math.Clamp(value, 0, MaxPageRenderBuffer);
            }

            internal int CoercePageRetentionBuffer(AvaloniaObject o, int value)
            {
                return Math.Clamp(value, 0, MaxPageRetentionBuffer);
            }

            internal string SelectedTextGetter(PdfViewer o)
            {
                return o.SelectedText;
            }

            /// <summary>
            /// The three zoom-step coercers share the range 0.5..20, so 0.1 becomes 0.5 and 25
            /// becomes 20.
            /// </summary>
            internal float CoerceZoomStepA(AvaloniaObject o, float v)
            {
                return Math.Clamp(v, 0.5f, 20f);
            }

            internal float CoerceZoomStepB(AvaloniaObject o, float v)
            {
                return Math.Clamp(v, 0.5f, 20f);
            }

            internal float CoerceZoomStepC(AvaloniaObject o, float v)
            {
                return Math.Clamp(v, 0.5f, 20f);
            }

            /// <summary>
            /// Limits the value to 1..144, so 0 becomes 1 and 300 becomes 144.
            /// </summary>
            internal float CoerceDpi(AvaloniaObject o, float v)
            {
                return Math.Clamp(v, 1f, 144f);
            }

            /// <summary>
            /// A null value is replaced with PdfViewerStrings.Default, so the property never reads
            /// null after coercion.
            /// </summary>
            internal PdfViewerStrings CoerceViewerStrings(AvaloniaObject o, PdfViewerStrings? v)
            {
                return v ?? PdfViewerStrings.Default;
            }

            /// <summary>
            /// Clamps to a fixed 1..4, so 0.5 becomes 1 and 6 becomes 4.
            /// </summary>
            internal double CoerceScaleRange(AvaloniaObject o, double v)
            {
                return Math.Clamp(v, 1d, 4d);
            }

            /// <summary>
            /// An undo depth of 0 is allowed, and values above the limit are cut down to it; the
            /// general undo steps below follow the same rule with MaxUndoStepsLimit.
            /// </summary>
            internal int CoerceRedactionUndoSteps(AvaloniaObject o, int v)
            {
                return Math.Clamp(v, 0, MaxRedactionUndoStepsLimit);
            }

            internal int CoerceUndoSteps(AvaloniaObject o, int v)
            {
                return Math.Clamp(v, 0, MaxUndoStepsLimit);
            }

            internal bool CanUndoGetter(PdfViewer o)
            {
                return o.CanUndo;
            }

            internal bool CanRedoGetter(PdfViewer o)
            {
                return o.CanRedo;
            }

            /// <summary>
            /// Both no-op actions have empty bodies, so invoking either one has no effect.
            /// </summary>
            internal void NoOpActionA()
            {
            }

            internal void NoOpActionB()
            {
            }

            /// <summary>
            /// Exactly complements IsSelectedSegmentPredicate: a part is rejected only when its
            /// FieldType is 3 and it is selected. A part with FieldType 2 passes, selected or not.
            /// </summary>
            internal bool IsPendingSegmentPredicate(global::AnnotationPart s)
            {
                return s.FieldType != 3 || !s.IsSelected;
            }

            /// <summary>
            /// True only when both conditions hold, so together with the predicate above every part
            /// falls into exactly one of the two sets.
            /// </summary>
            internal bool IsSelectedSegmentPredicate(global::AnnotationPart s)
            {
                return s.FieldType == 3 && s.IsSelected;
            }
        }

        private sealed partial class PageRenderContext
        {
            /// <summary>
            /// All fields are public, mutable and lack initializers, so the references start null
            /// and pageIndex and scale start at 0 until they are assigned.
            /// </summary>
            public Image? targetImage;
            public PdfViewer? Viewer;
            public int pageIndex;
            public Bitmap? newBitmap;
            public global::PdfiumPage? pdfiumPage;
            public double scale;
            public IReadOnlyList<global::AnnotationInfo>? overlayAnnotations;
        }
    }
}
