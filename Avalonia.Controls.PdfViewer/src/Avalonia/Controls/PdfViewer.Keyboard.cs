/*
 * Handles keyboard input, focus loss and gesture wiring for the PDF viewer. OnKeyDown passes a key
 * press through stages in a fixed order: keys for the focused form field, then Escape to dismiss
 * transient UI, then shortcuts built on an accent modifier (Meta on macOS and iOS, Control
 * elsewhere), then annotation delete and nudge, and last page navigation. OnLostFocus posts its
 * form-focus check to the dispatcher so it runs after focus has settled. RegisterGestureHandlers
 * creates a gesture controller, makes sure the scroll viewer has a pinch recognizer, and
 * subscribes scroll, pinch, wheel, pointer, holding and text-input events with handledEventsToo
 * set.
 */
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Pdf;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Diagnostics;
using Avalonia.Controls.Pdf.Models;
using Avalonia.Controls.Pdf.Security;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Controls.Primitives;
using Avalonia.Rendering.Composition;
using Avalonia.Collections;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Skia;
using Avalonia.Threading;
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Linq;
using Avalonia.Controls.Documents;
using Avalonia.Interactivity;
using SkiaSharp;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    // --- Lifecycle ---

    protected override void OnLostFocus(FocusChangedEventArgs e)
    {
        base.OnLostFocus(e);

        // Reacts only when a form field is focused and the viewer itself raised the event, not a
        // descendant whose event bubbled up.
        if (!IsFormFocused || e.Source != this)
        {
            return;
        }

        // Posted at Input priority so the check runs after focus has moved. If focus came back to
        // the viewer in the meantime, IsFocused is true and the form field keeps focus.
        Dispatcher.UIThread.Post(() =>
        {
            if (!IsFormFocused || IsFocused)
            {
                return;
            }

            // Form handling exists only when the loaded document is a PdfDocumentAdapter; for any
            // other document store is null and nothing is left.
            var store = (loadedDocument as PdfDocumentAdapter)?.FormHandler;
            if (store != null)
            {
                LeaveFormFocus(store);
            }
        }, DispatcherPriority.Input);
    }

    // --- Keyboard ---

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);

        if (e.Handled)
        {
            return;
        }

        // While IsAnnotating, the viewer ignores every key here, including Escape and all
        // shortcuts.
        if (IsAnnotating)
        {
            return;
        }

        // ========================================================================
        // 1. FORM FIELD HANDLERS
        // ========================================================================
        if (IsFormFocused)
        {
            var page = focusedFormPage;
            // A focused page that has been disposed, or a missing form handler, skips form
            // handling and lets the key fall through to the stages below.
            if (page != null && !page.IsDisposed)
            {
                var store = (loadedDocument as PdfDocumentAdapter)?.FormHandler;
                if (store != null)
                {
                    if (e.Key == Key.Escape)
                    {
                        LeaveFormFocus(store);
                        e.Handled = true;
                        return;
                    }
                    else if (e.Key == Key.Tab)
                    {
                        // Shift+Tab walks fields backwards. When FocusNextField returns false,
                        // form focus is left and e.Handled stays false.
                        if (store.FocusNextField(focusedFormPage.PageHandle, e.KeyModifiers.HasFlag(KeyModifiers.Shift)))
                        {
                            UpdateHoverAnnotation(focusedFormPage);
                            // The reload is not awaited; any fault is observed under the
                            // "OnKeyDown" tag.
                            TaskExtensions.ObserveTaskFaults(ReloadFormStateAsync(), "OnKeyDown");
                            e.Handled = true;
                            return;
                        }
                        LeaveFormFocus(store);
                        return;
                    }
                    else if (ProcessFormKeyShortcut(e, store, focusedFormPage))
                    {
                        return;
                    }
                    // Keys that map to code 0 are not forwarded to the form and fall through to
                    // Escape, shortcut and navigation handling.
                    var charCode = MapKeyToCode(e.Key);
                    if (charCode != 0)
                    {
                        var mods = MapModifiersToFlags(e.KeyModifiers);
                        store.SendKeyDown(focusedFormPage.PageHandle, charCode, mods);
                        // Codes 8 and 13 (ASCII backspace and carriage return) are sent as both a
                        // key-down and a character; every other mapped key gets only a key-down
                        // here.
                        if (charCode == 8 || charCode == 13)
                        {
                            store.SendChar(focusedFormPage.PageHandle, charCode, mods);
                        }
                        UpdateHoverAnnotation(focusedFormPage);
                        TaskExtensions.ObserveTaskFaults(ReloadFormStateAsync(), "OnKeyDown");
                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        // ========================================================================
        // 2. ESCAPE: DISMISS TRANSIENT STATE
        // ========================================================================
        if (e.Key == Key.Escape && e.KeyModifiers == KeyModifiers.None)
        {
            // One Escape press dismisses every transient state that is present, not only the first
            // one found. Escape always returns at the end of this block, so it never reaches
            // shortcuts or navigation, and it stays unhandled when nothing was closed.
            var closedThisPress = false;
            if (contextPopup != null)
            {
                CloseContextPopup();
                closedThisPress = true;
            }

            if (activeFrame != null || activeOutline != null || HasSelectedAnnotation)
            {
                ResetAnnotationState();
                closedThisPress = true;
            }

            if (selection.HasSelection)
            {
                ClearSelection();
                closedThisPress = true;
            }

            if (HasActiveAnnotationTool())
            {
                ResetAllAnnotationTools();
                closedThisPress = true;
            }

            if (closedThisPress)
            {
                RebuildAnnotationPanel();
                PostFocus();
                e.Handled = true;
            }
            return;
        }

        // With shortcuts disabled, everything below is skipped, including Delete, arrow nudging
        // and page navigation.
        if (!EnableKeyboardShortcuts)
        {
            return;
        }

        KeyModifiers accent = OperatingSystem.IsMacOS() || OperatingSystem.IsIOS()
            ? KeyModifiers.Meta
            : KeyModifiers.Control;

        bool onlyAccent = e.KeyModifiers == accent;
        // Shift is masked off before comparing. For example, Control|Shift becomes Control, which
        // matches accent; Control|Alt does not match; Shift alone becomes 0 and does not match.
        // Zoom therefore works with or without Shift.
        bool accentWithShift = ((int)e.KeyModifiers & ~(int)KeyModifiers.Shift) == (int)accent;

        // Copy prefers the active annotation over the text selection. If neither applies, this
        // branch still wins the else-if chain, so no other shortcut runs and the event stays
        // unhandled.
        if (onlyAccent && e.Key == Key.C)
        {
            if (IsActiveOwner)
            {
                TryCopyAnnotation();
                e.Handled = true;
                return;
            }

            if (selection.HasSelection)
            {
                TaskExtensions.ObserveTaskFaults(CopySelectionToClipboard(), "OnKeyDown");
                e.Handled = true;
                return;
            }
        }
        else if (onlyAccent && e.Key == Key.V && HasCopiedAnnotation && CanEditAnnotations)
        {
            TaskExtensions.ObserveTaskFaults(PasteAnnotationAsync(), "OnKeyDown");
            e.Handled = true;
        }
        else if (onlyAccent && e.Key == Key.A && HasDocument)
        {
            SelectAll();
            e.Handled = true;
        }
        else if (accentWithShift && (e.Key == Key.Add || e.Key == Key.OemPlus) && HasDocument)
        {
            ZoomIn();
            e.Handled = true;
        }
        else if (accentWithShift && (e.Key == Key.Subtract || e.Key == Key.OemMinus) && HasDocument)
        {
            ZoomOut();
            e.Handled = true;
        }
        else if (onlyAccent && (e.Key == Key.D0 || e.Key == Key.NumPad0) && HasDocument)
        {
            ResetZoom();
            e.Handled = true;
        }
        else if (onlyAccent && (e.Key == Key.D1 || e.Key == Key.NumPad1) && HasDocument)
        {
            FitPage();
            e.Handled = true;
        }
        else if (onlyAccent && (e.Key == Key.D2 || e.Key == Key.NumPad2) && HasDocument)
        {
            FitWidth();
            e.Handled = true;
        }
        else if (onlyAccent && e.Key == Key.D && HasDocument)
        {
            AddBookmark(CurrentPage);
            e.Handled = true;
        }
        else if (onlyAccent && e.Key == Key.Z && HasDocument)
        {
            // Marked handled even when there is nothing to undo.
            if (CanUndo) Undo();
            e.Handled = true;
        }
        else if ((e.KeyModifiers == (accent | KeyModifiers.Shift) && e.Key == Key.Z)
                 || (onlyAccent && e.Key == Key.Y))
        {
            if (HasDocument)
            {
                if (CanRedo) Redo();
                e.Handled = true;
            }
        }
        else if (onlyAccent && e.Key == Key.S && CanSaveDocument)
        {
            Save();
            e.Handled = true;
        }
        else if ((e.Key == Key.Back || e.Key == Key.Delete) && e.KeyModifiers == KeyModifiers.None
                 && HasSelectedAnnotation && CanEditAnnotations && !isDraggingAdorner)
        {
            TaskExtensions.ObserveTaskFaults(DeleteSelectedAnnotationAsync(), "OnKeyDown");
            e.Handled = true;
        }
        else if (IsArrowKeyNudgeEnabled && HasSelectedAnnotation && CanEditAnnotations && IsArrowKey(e.Key)
                 && (e.KeyModifiers == KeyModifiers.None || e.KeyModifiers == KeyModifiers.Shift))
        {
            // Shift steps by MaxPageRenderBuffer; a plain arrow steps by 1.
            MoveSelectionByKey(e.Key, e.KeyModifiers == KeyModifiers.Shift ? MaxPageRenderBuffer : 1);
            e.Handled = true;
        }
        else if (e.KeyModifiers == KeyModifiers.None && loadedDocument != null)
        {
            // Only unmodified keys reach navigation, and only when a document is loaded.
            HandlePageNavigationKey(e);
        }
    }

    private static bool IsArrowKey(Key key)
    {
        // Depends on Avalonia's Key enum placing Left, Up, Right and Down next to each other in
        // that order.
        return key >= Key.Left && key <= Key.Down;
    }

    // --- Navigation ---

    private void HandlePageNavigationKey(KeyEventArgs e)
    {
        // Continuous modes scroll by 100 for Up and Down and leave Left and Right unhandled.
        if (ViewMode == PdfViewMode.Continuous || ViewMode == PdfViewMode.TwoPagesContinuous)
        {
            if (e.Key == Key.Up)
            {
                ScrollVerticallyBy(-100);
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                ScrollVerticallyBy(100);
                e.Handled = true;
            }
            return;
        }

        // Discrete modes flip whole pages
        if (e.Key == Key.Left || e.Key == Key.Up)
        {
            // dragState is set to On for vertical keys and Off for horizontal keys before the page
            // flips.
            dragState = (e.Key == Key.Up) ? DragState.On : DragState.Off;
            PreviousPage();
            e.Handled = true;
        }
        else if (e.Key == Key.Right || e.Key == Key.Down)
        {
            dragState = (e.Key == Key.Down) ? DragState.On : DragState.Off;
            NextPage();
            e.Handled = true;
        }
    }

    private void ScrollVerticallyBy(double deltaY)
    {
        if (scrollViewer == null) return;
        double target = scrollViewer.Offset.Y + deltaY;
        // Math.Max(0, …) keeps the limit at 0 when the content is shorter than the viewport. For
        // example, an extent of 1200 and a viewport of 300 give maxY 900; from offset 850, a step
        // of +100 gives 950, which is clamped to 900.
        double maxY = Math.Max(0, scrollViewer.Extent.Height - scrollViewer.Viewport.Height);
        target = Math.Max(0, Math.Min(target, maxY));
        scrollViewer.Offset = new Avalonia.Vector(scrollViewer.Offset.X, target);
    }

    // --- Gestures ---

    private void RegisterGestureHandlers()
    {
        DetachHandlers2();

        // A new controller is created on each call. Its page-step and pinch-zoom requests go to
        // OnPageStep and ZoomAt.
        gestureController = new PdfGestureController();
        gestureController.PageNavigationRequested += OnPageStep;
        gestureController.PinchZoomRequested += ZoomAt;
        // handledEventsToo lets the viewer receive these gestures even after a child control has
        // marked them handled.
        AddHandler(ScrollGestureEvent, OnScrollGesture, RoutingStrategies.Direct | RoutingStrategies.Bubble, handledEventsToo: true);
        AddHandler(ScrollGestureEndedEvent, OnScrollGestureEnded, RoutingStrategies.Direct | RoutingStrategies.Bubble, handledEventsToo: true);
        AddHandler(PinchEvent, OnPinch, RoutingStrategies.Direct | RoutingStrategies.Bubble, handledEventsToo: true);
        AddHandler(PinchEndedEvent, OnPinchEnded, RoutingStrategies.Direct | RoutingStrategies.Bubble, handledEventsToo: true);

        if (scrollViewer != null)
        {
            // Reuses a PinchGestureRecognizer already on the scroll viewer so a second one is not
            // added. If scrollViewer is null, pointerTracker keeps its previous value.
            pointerTracker = scrollViewer.GestureRecognizers.OfType<PinchGestureRecognizer>().FirstOrDefault();
            if (pointerTracker == null)
            {
                pointerTracker = new PinchGestureRecognizer();
                scrollViewer.GestureRecognizers.Add(pointerTracker);
            }
        }

        AddHandler(PointerWheelChangedEvent, OnPointerWheel, RoutingStrategies.Direct | RoutingStrategies.Bubble, handledEventsToo: true);

        // Pointer events are taken on the tunnel pass, so the viewer sees them before its children
        // do.
        AddHandler(PointerPressedEvent, HandlePointerPressed, RoutingStrategies.Tunnel, handledEventsToo: true);
        AddHandler(PointerMovedEvent, HandlePointerMoved, RoutingStrategies.Tunnel, handledEventsToo: true);
        AddHandler(PointerReleasedEvent, HandlePointerReleased, RoutingStrategies.Tunnel, handledEventsToo: true);
        AddHandler(HoldingEvent, OnHolding, RoutingStrategies.Tunnel | RoutingStrategies.Bubble, handledEventsToo: true);

        // Text input is also tunnelled and taken when handled, so the viewer sees typed characters
        // before its children.
        AddHandler(TextInputEvent, HandleTextInput, RoutingStrategies.Tunnel, handledEventsToo: true);
    }
}
