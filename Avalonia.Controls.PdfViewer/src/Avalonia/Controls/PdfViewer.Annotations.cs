/*
 * Rebuilds the shape annotation being edited whenever its shape parameters change. The new
 * parameters are first stored in fields. Next, the on-screen frame bounds are converted to page
 * coordinates. While holding the native gate, the old annotation is removed and a replacement is
 * added. Finally, the edit is recorded, the page is re-rendered and the document is optionally
 * saved. Any exception is reported through RaiseAnnotationError, so it does not escape the async
 * void handler.
 */
using System;
using Avalonia;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
namespace Avalonia.Controls
{
	public partial class PdfViewer
	{
		private async void HandleSurfaceEventAsync(object? sender, ShapeParametersChangedEventArgs e)
		{
			// While text selecting, the point count goes to defaultPenWidth; otherwise it goes to
			// highlightThickness. The path rebuild below reads the same field back.
			if (isTextSelecting)
			{
				defaultPenWidth = e.PointCount;
			}
			else
			{
				highlightThickness = e.PointCount;
			}
			dashFraction = e.InnerRatio;
			cornerRadius = e.CornerRadiusRatio;
			// The parameters are stored even when no rebuild happens, for example with no document
			// loaded or in a mode without fill color.
			if (loadedDocument == null || CurrentPageIndex < 0 || currentPage?.Page == null || !UsesFillColor(annotationMode))
			{
				return;
			}
			// These fields are copied before any await, so later changes to them do not affect
			// this rebuild.
			int pageIndex = activeAnnotationIndex;
			int annotationIndex = CurrentPageIndex;
			OperationCode rebuildMode = annotationMode;
			PdfAnnotationColor? strokeColor = editStrokeColor;
			PdfAnnotationColor? fillColor = editFillColor;
			float width = strokeWidth;
			// overlayX replaces ZoomLevel only when it is positive.
			double zoom = (overlayX > 0.0) ? overlayX : ZoomLevel;
			try
			{
				Rect rect = activeFrame?.ShapeBounds ?? default(Rect);
				double left;
				double top;
				double right;
				double bottom;
				using (IPdfPage pdfPage = loadedDocument!.GetPage(pageIndex))
				{
					if (!(pdfPage is PdfiumPage probePage))
					{
						return;
					}
					(left, top) = probePage.DeviceToPagePoint(rect.Left, rect.Top, zoom);
					(right, bottom) = probePage.DeviceToPagePoint(rect.Right, rect.Bottom, zoom);
				}
				// Min and Max keep the rectangle well-formed in whatever order the converted
				// corners come out.
				FloatRect pageRect = new FloatRect
				{
					Left = (float)Math.Min(left, right),
					Top = (float)Math.Min(top, bottom),
					Right = (float)Math.Max(left, right),
					Bottom = (float)Math.Max(top, bottom)
				};
				FloatRect targetBounds = InsetRect(pageRect, width);
				using IPdfPage page = await LoadPageAsync(pageIndex, default);
				if (!(page is PdfiumPage renderer))
				{
					return;
				}
				AnnotationMemento previous = null;
				AnnotationMemento updated = null;
				// All native calls, from removal through naming, run inside NativeGate. The
				// finally block releases the gate even if the switch throws.
				await PdfiumAdapter.NativeGate.LockAsync();
				try
				{
					previous = BuildAnnotationEntry(renderer, pageIndex, annotationIndex);
					AnnotationInfo info = previous?.Model ?? FindPageById(renderer, annotationIndex);
					renderer.RemoveAnnotation(annotationIndex);
					int newIndex = rebuildMode switch
					{
						OperationCode.Code5 => renderer.AddRectangleAnnotation(targetBounds, strokeColor, fillColor, width, e.CornerRadiusRatio, lastZoomValue), 
						OperationCode.Code7 => renderer.AddPathAnnotation(targetBounds, strokeColor, fillColor, width, isTextSelecting ? defaultPenWidth : highlightThickness, cornerRadius, isTextSelecting, defaultPenWidth, dashFraction, lastZoomValue),
						_ => throw new InvalidOperationException($"Cannot rebuild {rebuildMode} from parameters."), 
					};
					CurrentPageIndex = newIndex;
					PdfAnnotationHelper.WriteAnnotationProperties(renderer.PageHandle, newIndex, info);
					// Rotation is set only when lastZoomValue is larger than 0.001 in magnitude
					// and the new index is valid.
					if (Math.Abs(lastZoomValue) > 0.001 && newIndex >= 0)
					{
						PdfAnnotationHelper.SetRotation(renderer, newIndex, lastZoomValue);
					}
					ApplyTextToPage(renderer, newIndex);
					if (previous != null && newIndex >= 0)
					{
						// The old name is copied onto the new annotation. updated stays null when
						// there is no previous entry or no refreshed info.
						PdfAnnotationHelper.SetAnnotationName(renderer.PageHandle, newIndex, previous.Name);
						AnnotationInfo refreshed = FindPageById(renderer, newIndex);
						if (refreshed != null)
						{
							updated = new AnnotationMemento(pageIndex, previous.Name, refreshed, null);
						}
					}
				}
				finally
				{
					PdfiumAdapter.NativeGate.Release();
				}
				// Recording the edit, rendering and saving all happen after the gate is released.
				EditAnnotation(previous, updated);
				await RenderPageAsync(pageIndex);
				await AddAnnotationAsync(pageIndex, rebuildMode, strokeColor, fillColor, width);
				if (AutoSave)
				{
					await SaveIfAutoSaveAsync();
				}
			}
			catch (Exception ex)
			{
				RaiseAnnotationError(PdfAnnotationOperation.Modify, string.Format(Strings.FailedToUpdateTheAnnotationFormat, ex.Message), ex);
			}
		}
	}
}
