/*
 * Turns key presses on the host's UI scope into caret moves, selection extension, select-all,
 * copy, and closing an active document. OnAttached hooks KeyDown on the scope it finds at attach
 * time, and OnDetached unhooks it from that same scope. OnKeyDown tests platform hotkeys in a
 * fixed order, with the first match winning, and then falls back to the four arrow keys. Vertical
 * moves keep the caret's horizontal hit position in cachedCaretXPosition so that repeated Up/Down
 * presses aim at the same column. Horizontal moves, boundary moves and outside selection changes
 * clear that position, except while suppressCacheInvalidation is set during a vertical move.
 */
using System.ComponentModel;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Interactivity;
using Avalonia.Logging;

namespace Avalonia.Controls.Documents.Primitives.Components;

/// <summary>
/// Handles keyboard input for text editing operations.
/// </summary>
public class TextViewKeyboard : TextViewComponentBase
{
    /// <summary>
    /// The remembered column for Up/Down; null means the next vertical move measures it again from
    /// the caret.
    /// </summary>
    private HitPosition? cachedCaretXPosition = null;
    /// <summary>
    /// True only inside MoveCaretVerticalCore, so the selection changes made there do not erase the
    /// column that move is trying to keep.
    /// </summary>
    private bool suppressCacheInvalidation = false;
    /// <summary>
    /// The scope the key handler was added to, so it is removed from there even if UIScope changed.
    /// </summary>
    private Interactive? attachedScope;

    /// <summary>
    /// Gets the text selection component for the host TextBox.
    /// </summary>
    protected TextSelection Selection => Host.Selection ??
                                           throw new InvalidOperationException(
                                               "TextViewKeyboard requires a valid TextSelection.");

    /// <summary>
    /// Gets the text source for the host TextBox.
    /// </summary>
    protected TextDocument TextSource => Host.TextDocument ??
                                           throw new InvalidOperationException(
                                               "TextViewKeyboard requires a valid TextDocument.");

    /// <summary>
    /// Gets the text view for the host TextBox.
    /// </summary>
    protected ITextView TextView => Host.TextView ??
                                      throw new InvalidOperationException(
                                          "TextViewKeyboard requires a valid ITextView.");

    /// <inheritdoc />
    protected override void OnAttached()
    {
        attachedScope = Host.UIScope;
        attachedScope?.AddHandler(InputElement.KeyDownEvent, HandleKeyDown, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        // Any selection change from elsewhere, such as a mouse click or code, must reset the
        // remembered column, so the host's event is watched.
        Host.SelectionChanged += OnHostSelectionChanged;
    }

    /// <inheritdoc />
    protected override void OnDetached()
    {
        attachedScope?.RemoveHandler(InputElement.KeyDownEvent, HandleKeyDown);
        attachedScope = null;
        Host.SelectionChanged -= OnHostSelectionChanged;
    }

    /// <summary>
    /// Clears the remembered column on every selection change, unless a vertical move is in
    /// progress.
    /// </summary>
    private void OnHostSelectionChanged(object? sender, EventArgs e)
    {
        if (!suppressCacheInvalidation)
        {
            cachedCaretXPosition = null;
        }
    }

    /// <summary>
    /// Forwards routed KeyDown events to the overridable OnKeyDown.
    /// </summary>
    private void HandleKeyDown(object? sender, KeyEventArgs e)
    {
        OnKeyDown(sender, e);
    }

    /// <summary>
    /// Handles keyboard input to perform editing operations.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">An instance of the <see cref="KeyEventArgs"/> class containing event data.</param>
    protected virtual void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // The keymap is looked up again on each key press from the host's current scope.
        PlatformHotkeyConfiguration keymap = PlatformHotkeys.GetConfiguration(Host?.UIScope);
        // Escape with no modifiers consumes the event only when a document is active; otherwise it
        // falls through to the hotkey checks below.
        if (e.Key == Key.Escape && e.KeyModifiers == KeyModifiers.None)
        {
            if(Host?.ActiveDocument != null)
            {
                Host.ActivateDocument(null, null);
                e.Handled = true;
                return;
            }
        }

        // Document boundary navigation with selection
        if (PlatformHotkeys.Matches(keymap.MoveCursorToTheStartOfDocumentWithSelection, e))
        {
            // Each document or line hotkey maps to MoveToStart or MoveToEnd, with the first flag
            // meaning extend the selection and the second meaning whole document rather than
            // physical line.
            MoveToStart(true, true);
            e.Handled = true;
            return;
        }
        else if (PlatformHotkeys.Matches(keymap.MoveCursorToTheEndOfDocumentWithSelection, e))
        {
            MoveToEnd(true, true);
            e.Handled = true;
            return;
        }
        // Document boundary navigation without selection
        else if (PlatformHotkeys.Matches(keymap.MoveCursorToTheStartOfDocument, e))
        {
            MoveToStart(false, true);
            e.Handled = true;
            return;
        }
        else if (PlatformHotkeys.Matches(keymap.MoveCursorToTheEndOfDocument, e))
        {
            MoveToEnd(false, true);
            e.Handled = true;
            return;
        }
        // Physical line navigation with selection
        else if (PlatformHotkeys.Matches(keymap.MoveCursorToTheStartOfLineWithSelection, e))
        {
            MoveToStart(true, false);
            e.Handled = true;
            return;
        }
        else if (PlatformHotkeys.Matches(keymap.MoveCursorToTheEndOfLineWithSelection, e))
        {
            MoveToEnd(true, false);
            e.Handled = true;
            return;
        }
        // Physical line navigation without selection
        else if (PlatformHotkeys.Matches(keymap.MoveCursorToTheStartOfLine, e))
        {
            MoveToStart(false, false);
            e.Handled = true;
            return;
        }
        else if (PlatformHotkeys.Matches(keymap.MoveCursorToTheEndOfLine, e))
        {
            MoveToEnd(false, false);
            e.Handled = true;
            return;
        }
        // Common commands
        else if (PlatformHotkeys.Matches(keymap.SelectAll, e))
        {
            // Selection handles select-all directly, and the remembered column is later cleared
            // through OnHostSelectionChanged.
            Selection.SelectAll();
            e.Handled = true;
            return;
        }
        else if (PlatformHotkeys.Matches(keymap.Copy, e))
        {
            // Copy returns before the clipboard write finishes, so the event is marked handled no
            // matter whether the copy succeeds.
            Copy();
            e.Handled = true;
            return;
        }

        // Some platforms use modifier + Arrow for selection, others use Extend action because they might not have the modifier to use for selection.
        var isForSelection = e.KeyModifiers.HasFlag(keymap.SelectionModifiers);
        // Both flags are read separately from the same modifiers, so a key press that holds both
        // the selection and the whole-word modifiers extends the selection by a word.
        var isForWholeWord = e.KeyModifiers.HasFlag(keymap.WholeWordTextActionModifiers);

        // Directional navigation and editing
        switch (e.Key)
        {
            // Only the four arrows are handled here; any other key that matched nothing above is
            // left unhandled and keeps routing.
            case Key.Left:
                MoveBackward(isForSelection, isForWholeWord);
                e.Handled = true;
                break;

            case Key.Right:
                MoveForward(isForSelection, isForWholeWord);
                e.Handled = true;
                break;

            case Key.Up:
                MoveUp(isForSelection);
                e.Handled = true;
                break;

            case Key.Down:
                MoveDown(isForSelection);
                e.Handled = true;
                break;
        }
    }

    /// <summary>
    /// Collapses a non-empty selection first when not extending, and that collapse is the whole
    /// move. A plain move otherwise starts from Selection.Start and an extending move from the
    /// caret. A null neighbour leaves the selection and the cached column unchanged.
    /// </summary>
    internal void MoveBackward(bool isForSelection, bool wholeWord)
    {
        if (CollapseSelectionForUnselectedMove(isForSelection, moveToEnd: false))
        {
            return;
        }

        TextPointer targetPosition = isForSelection ? Selection.CaretPosition : Selection.Start;
        TextPointer? newPosition;   
        if (wholeWord)
        {
            newPosition = GetWordTextPointer(targetPosition, LogicalDirection.Backward);
        }
        else
        {
            newPosition = TextNavigation.GetAdjacentPointer(targetPosition,
                                        LogicalDirection.Backward,
                                        isForSelection);
        }
        if (newPosition is not null)
        {
            Selection.MoveTo(newPosition, isForSelection);
            // A horizontal move changes the column, so the next Up/Down measures it again.
            cachedCaretXPosition = null;
        }
    }

    /// <summary>
    /// Mirror of MoveBackward: a plain move starts from Selection.End, an extending move from the
    /// caret.
    /// </summary>
    internal void MoveForward(bool isForSelection, bool wholeWord)
    {
        if (CollapseSelectionForUnselectedMove(isForSelection, moveToEnd: true))
        {
            return;
        }

        TextPointer targetPosition = isForSelection ? Selection.CaretPosition : Selection.End;
        TextPointer? newPosition;
        if (wholeWord)
        {
            newPosition = GetWordTextPointer(targetPosition, LogicalDirection.Forward);
        }
        else
        {
            newPosition = TextNavigation.GetAdjacentPointer(targetPosition,
                                        LogicalDirection.Forward,
                                        isForSelection);
        }
        if (newPosition is not null)
        {
            Selection.MoveTo(newPosition, isForSelection);
            cachedCaretXPosition = null;
        }
    }

    internal void MoveUp(bool shouldSelect)
    {
        MoveCaretVerticalCore(shouldSelect, LogicalDirection.Backward);
    }

    internal void MoveDown(bool shouldSelect)
    {
        MoveCaretVerticalCore(shouldSelect, LogicalDirection.Forward);
    }

    /// <summary>
    /// Shared Up/Down logic. A plain move over a selection only collapses it. Otherwise it finds
    /// the caret's line and asks CaretLineNavigator for the position at the remembered X on the
    /// next line. If there is no next line and the move extends the selection, it tries the X
    /// within the current line and then falls back to that line's start or end.
    /// </summary>
    private void MoveCaretVerticalCore(bool shouldSelect, LogicalDirection direction)
    {
        var moveForward = direction == LogicalDirection.Forward;
        if (CollapseSelectionForUnselectedMove(shouldSelect, moveForward))
        {
            return;
        }

        // Set before any selection call below, so OnHostSelectionChanged keeps the column that
        // GetCachedCaretXPosition stores; the finally block always clears it again.
        suppressCacheInvalidation = true;
        try
        {
            TextPointer caretPosition = shouldSelect ? Selection.CaretPosition :
                                      moveForward ? Selection.End : Selection.Start;
            // No layout line for the caret means the key press has no effect.
            var currentLine = TextView.GetLineFromPosition(caretPosition);
            if (currentLine is null)
            {
                return;
            }

            // The first press measures and caches X; later presses reuse it. For example, moving
            // down from X=120 through a short line still aims at 120 on the line after.
            HitPosition caretX = GetCachedCaretXPosition(caretPosition);

            NavigationResult result = CaretLineNavigator.FindLinePosition(TextView, caretPosition, direction, in caretX);
            TextPointer? nextCaretPosition = result.Pointer;
            if (nextCaretPosition is not null)
            {
                if (shouldSelect)
                {
                    // When extending, the new end may be moved onto the anchor's text node; a null
                    // return keeps the navigator's position.
                    nextCaretPosition = RelinkSelectionPathIfNeeded(caretPosition, nextCaretPosition, direction) ?? nextCaretPosition;
                    Selection.ExtendTo(nextCaretPosition);
                    return;
                }

                Selection.Select(nextCaretPosition, nextCaretPosition);
                return;
            }

            // Plain moves on the first or last line do nothing, and an extending move goes on only
            // when the navigator reports a boundary rather than a plain failure.
            if (!shouldSelect || !result.IsBoundary)
            {
                return;
            }

            if (TryExtendWithinBoundaryLine(currentLine, caretPosition, caretX, direction))
            {
                return;
            }

            ExtendSelectionToLineBoundary(caretPosition, direction);
        }
        finally
        {
            suppressCacheInvalidation = false;
        }
    }

    /// <summary>
    /// Returns a replacement for the new caret only when it resolves to a different node than the
    /// anchor, and null otherwise. For an empty anchor node it snaps to the start (backward) or end
    /// (forward) of the new node. Otherwise, going forward, a caret at exactly the anchor node's
    /// absolute end becomes that node's end pointer. For example, with a node spanning 10..20, an
    /// anchor at 15 and a caret at 20 that resolves to the next node, the caret is re-created at 20
    /// on the anchor's node.
    /// </summary>
    private TextPointer? RelinkSelectionPathIfNeeded(
        TextPointer anchor,
        TextPointer currentCaret,
        LogicalDirection direction)
    {
        TextNode? anchorNode = TextSource.ResolveNodeAt(anchor);
        if (anchorNode is null)
        {
            return null;
        }

        TextNode? currentNode = TextSource.ResolveNodeAt(currentCaret);
        if (currentNode is null || ReferenceEquals(currentNode, anchorNode))
        {
            return null;
        }

        if (anchorNode.Span.Length == 0)
        {
            if (direction != LogicalDirection.Forward)
            {
                return TextSource.CreateStartPointer(currentNode);
            }

            return TextSource.CreateEndPointer(currentNode);
        }

        if (direction == LogicalDirection.Forward)
        {
            int endOffset = anchorNode.AbsoluteEndOffset;
            if (currentCaret.Offset != endOffset)
            {
                return null;
            }

            // An anchor already at that end with backward gravity is left as it is, and no relink
            // is made.
            if (anchor.Offset == endOffset && anchor.LogicalDirection == LogicalDirection.Backward)
            {
                return null;
            }

            return TextSource.CreateEndPointer(anchorNode);
        }
        else {
            int startOffset = anchorNode.AbsoluteOffset;
            if (currentCaret.Offset != startOffset)
            {
                return null;
            }

            // Backward counterpart: an anchor already at the node start with forward gravity is
            // left alone.
            if (anchor.Offset == startOffset && 
                anchor.LogicalDirection == LogicalDirection.Forward)
            {
                return null;
            }

            return TextSource.CreateStartPointer(anchorNode);
        }
    }

    /// <summary>
    /// Returns the cached X if present; otherwise it measures X at the given position and caches it
    /// for the following vertical moves.
    /// </summary>
    private HitPosition GetCachedCaretXPosition(TextPointer position)
    {
        if (cachedCaretXPosition is { } cached)
        {
            return cached;
        }

        var hitPosition = CaretLineNavigator.GetCaretHit(TextView, position);
        cachedCaretXPosition = hitPosition;
        return hitPosition;
    }

    /// <summary>
    /// Used when an extending vertical move has no line to go to. Forward extends to the line end,
    /// re-made with backward gravity so it stays on this line. Backward extends to the line start.
    /// Nothing happens when the target equals the anchor in both offset and gravity.
    /// </summary>
    private void ExtendSelectionToLineBoundary(TextPointer anchor, LogicalDirection direction)
    {
        if (direction == LogicalDirection.Forward)
        {
            TextPointer? lineEnd = TextView.GetPositionAtLineEnd(anchor);
            if (lineEnd is null)
            {
                return;
            }

            TextPointer? normalized = lineEnd.CreatePointer(lineEnd.Offset, LogicalDirection.Backward);
            if (normalized is not null)
            {
                lineEnd = normalized;
            }

            if (lineEnd.Offset == anchor.Offset && lineEnd.LogicalDirection == anchor.LogicalDirection)
            {
                return;
            }

            Selection.ExtendTo(lineEnd);
            return;
        }

        TextPointer? lineStart = TextView.GetPositionAtLineStart(anchor);
        if (lineStart is null)
        {
            return;
        }

        if (lineStart.Offset == anchor.Offset && lineStart.LogicalDirection == anchor.LogicalDirection)
        {
            return;
        }

        Selection.ExtendTo(lineStart);
    }

    /// <summary>
    /// Returns false to let the caller fall back to the line boundary. Backward applies only when
    /// the caret is at the line end, and the target at X must lie before that end. Forward applies
    /// only when the caret is at the line start, and the target must lie after it. For example,
    /// with the caret at the end offset 30 and a remembered X that hits offset 12, the selection
    /// extends to 12 rather than to the line start.
    /// </summary>
    private bool TryExtendWithinBoundaryLine(
        ITextLine currentLine,
        TextPointer caretPosition,
        HitPosition caretX,
        LogicalDirection direction)
    {
        if (direction == LogicalDirection.Backward)
        {
            if (!IsCaretAtLogicalLineEnd(caretPosition))
            {
                return false;
            }

            var targetInLineContent = TextView.GetPositionAtLineX(currentLine, caretX.X);
            if (targetInLineContent is null)
            {
                return false;
            }

            TextPointer? logicalLineEnd = TextView.GetPositionAtLineEnd(caretPosition);
            if (logicalLineEnd is null || targetInLineContent.Offset >= logicalLineEnd.Offset)
            {
                return false;
            }

            Selection.ExtendTo(targetInLineContent);
            return true;
        }

        if (caretPosition.Offset != currentLine.StartPosition.Offset)
        {
            return false;
        }

        var firstLineTarget = TextView.GetPositionAtLineX(currentLine, caretX.X);
        if (firstLineTarget is null || firstLineTarget.Offset <= currentLine.StartPosition.Offset)
        {
            return false;
        }

        Selection.ExtendTo(firstLineTarget);
        return true;
    }

    /// <summary>
    /// Compares offsets only, so gravity is ignored.
    /// </summary>
    private bool IsCaretAtLogicalLineEnd(TextPointer caretPosition)
    {
        TextPointer? logicalLineEnd = TextView.GetPositionAtLineEnd(caretPosition);
        return logicalLineEnd is not null && caretPosition.Offset == logicalLineEnd.Offset;
    }

    /// <summary>
    /// Moves caret to the start of the document or of the current physical line.
    /// </summary>
    internal void MoveToStart(bool shouldSelect, bool wholeDocument)
    {
        // Collapsing a selection to its start takes the place of the move; otherwise the document
        // start or the line start is used.
        if (CollapseSelectionForUnselectedMove(shouldSelect, moveToEnd: false))
        {
            return;
        }

        if (wholeDocument)
        {
            TextPointer? documentStart = TextSource.ContentStart;
            if (documentStart is not null)
            {
                Selection.MoveTo(documentStart, shouldSelect);
                cachedCaretXPosition = null;
            }
        }
        else
        {
            // Get position at physical line start
            var currentPosition = shouldSelect ? Selection.CaretPosition : Selection.Start;
            // A null line start leaves the selection and the cached column unchanged.
            TextPointer? lineStart = TextView.GetPositionAtLineStart(currentPosition);
            if (lineStart is not null)
            {
                if (shouldSelect)
                {
                    Selection.ExtendTo(lineStart);
                }
                else
                {
                    Selection.Select(lineStart, lineStart);
                }
                cachedCaretXPosition = null;
            }
        }
    }

    /// <summary>
    /// Moves caret to the end of the document or of the current physical line.
    /// </summary>
    internal void MoveToEnd(bool shouldSelect, bool wholeDocument)
    {
        // Mirror of MoveToStart, collapsing to Selection.End when a selection is present.
        if (CollapseSelectionForUnselectedMove(shouldSelect, moveToEnd: true))
        {
            return;
        }

        if (wholeDocument)
        {
            TextPointer? documentEnd = TextSource.ContentEnd;
            if (documentEnd is not null)
            {
                Selection.MoveTo(documentEnd, shouldSelect);
                cachedCaretXPosition = null;
            }
        }
        else
        {
            // Get position at physical line end
            var currentPosition = shouldSelect ? Selection.CaretPosition : Selection.End;
            TextPointer? lineEnd = TextView.GetPositionAtLineEnd(currentPosition);
            if (lineEnd is not null)
            {
                // Normalize to Backward direction to ensure we're at the end of the line, not the start of the next line
                TextPointer? normalized = lineEnd.CreatePointer(lineEnd.Offset, LogicalDirection.Backward);
                if (normalized is not null)
                {
                    lineEnd = normalized;
                }
                
                if (shouldSelect)
                {
                    Selection.ExtendTo(lineEnd);
                }
                else
                {
                    Selection.Select(lineEnd, lineEnd);
                }
                // Cleared after the move, as with every boundary move.
                cachedCaretXPosition = null;
            }
        }
    }

    /// <summary>
    /// Asynchronously copies the selected text to the clipboard.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public virtual Task CopyAsync(CancellationToken cancellationToken = default)
    {
        // With no UI scope, nothing is copied and an already completed task is returned.
        var scope = Host?.UIScope;
        if (scope is null)
        {
            return Task.CompletedTask;
        }

        return ClipboardOperations.CopyAsync(
            Selection,
            scope,
            (IReadOnlyList<IDocumentSerializer>?)null,
            cancellationToken);
    }

    /// <summary>
    /// Copies the selected text to the clipboard.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual void Copy()
    {
        // Returns at once; a failure is logged rather than thrown to the caller.
        CopyAsyncOrLogException();
    }

    /// <summary>
    /// async void, so the catch here is the only place a copy exception is seen. It is logged at
    /// Error level in the Control area when such a logger is enabled. ConfigureAwait(true) resumes
    /// on the captured context.
    /// </summary>
    private async void CopyAsyncOrLogException()
    {
        try
        {
            await CopyAsync().ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            if (Logger.TryGet(LogEventLevel.Error, LogArea.Control) is { } logger)
            {
                logger.Log(Host, "Copy failed: {Exception}", ex);
            }
        }
    }

    /// <summary>
    /// Indicates whether the given key is a navigation key.
    /// </summary>
    /// <returns>True if the key is a navigation key; otherwise, false.</returns>
    protected static bool IsNavigationKey(Key key)
    {
        // Lists the arrow keys, Home, End, PageUp, PageDown and Escape as navigation keys.
        switch (key)
        {
            case Key.Left:
            case Key.Right:
            case Key.Up:
            case Key.Down:
            case Key.Home:
            case Key.End:
            case Key.PageUp:
            case Key.PageDown:
            case Key.Escape:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true when the move is used up by collapsing. For example, with a selection of 5..12,
    /// Right without Shift puts the caret at 12 and goes no further. It returns false when
    /// extending or when the selection is already empty.
    /// </summary>
    private bool CollapseSelectionForUnselectedMove(bool shouldSelect, bool moveToEnd)
    {
        if (shouldSelect || Selection.IsEmpty)
        {
            return false;
        }

        TextPointer target = moveToEnd ? Selection.End : Selection.Start;
        Selection.Select(target, target);
        cachedCaretXPosition = null;
        return true;
    }

    /// <summary>
    /// Works inside the caret's block: a negative block start or end falls back to 0 or to the
    /// document length. At a block edge it jumps to the next or previous block pointer, or to the
    /// block's end or start pointer if there is none.
    /// </summary>
    private TextPointer? GetWordTextPointer(TextPointer caretPosition, LogicalDirection direction)
    {
        // This logic attempts to predict and execute the user's expected behavior when navigating by word, covering most cases.
        int lastIndex = caretPosition.Offset;
        int count = TextSource.Length;
        int position = TextSource.GetBlockStartOffset(caretPosition);
        int blockEnd = TextSource.GetBlockEndOffset(caretPosition);
        int localStart = position >= 0 ? position : 0;
        int localEnd = blockEnd >= 0 ? blockEnd : count;
        if (direction == LogicalDirection.Forward)
        {
            int i = lastIndex;
            if (i >= localEnd)
            {
                return TextSource.GetNextBlockPointer(caretPosition) ?? TextSource.GetBlockEndPointer2(caretPosition);
            }
            
            // Going forward, it stops at the first index where word state differs from the caret's
            // own. In "foo bar", if letters count as word and the space does not, a caret at 0
            // stops at 3, and from 3 it stops at 4.
            bool prevIsWord = WordBoundary.IsWordAt(TextSource, i, localStart, localEnd);
            for (; i < localEnd; ++i)
            {
                bool curIsWord = WordBoundary.IsWordAt(TextSource, i, localStart, localEnd);
                if ((prevIsWord && !curIsWord) || (!prevIsWord && curIsWord))
                {
                    break;
                }
            }
            // Keeps the result inside the block.
            if (i > localEnd)
            {
                i = localEnd;
            }
            // Backward gravity keeps the pointer attached to the text before it.
            return caretPosition.GetPositionAtOffset(i - caretPosition.Offset, LogicalDirection.Backward);
        }
        else
        {
            if (lastIndex <= localStart)
            {
                return TextSource.GetPreviousBlockPointer(caretPosition) ?? TextSource.GetBlockStartPointer2(caretPosition);
            }
            
            // Skips non-word positions, then word positions, and lands on the start of that word.
            // In "foo bar", under the same assumption, a caret at 7 finds 'r' at 6 and stops at
            // the space at 3, so finalI is 4. From 4 the second loop reaches -1, so finalI is 0.
            int i = lastIndex - 1;
            for (; i >= localStart; --i)
            {
                if (WordBoundary.IsWordAt(TextSource, i, localStart, localEnd))
                {
                    break;
                }
            }
            for (; i >= localStart; --i)
            {
                if (!WordBoundary.IsWordAt(TextSource, i, localStart, localEnd))
                {
                    break;
                }
            }
            int finalI = i + 1;
            
            // A result at the block start takes forward gravity and any other result takes
            // backward gravity.
            LogicalDirection boundaryDirection = (finalI == localStart) ?
                LogicalDirection.Forward :
                LogicalDirection.Backward;
            
            return caretPosition.GetPositionAtOffset(finalI - caretPosition.Offset, boundaryDirection);
        }
    }
}
