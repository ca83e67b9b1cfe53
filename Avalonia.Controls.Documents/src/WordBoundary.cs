using Avalonia.Controls.Documents.TextModel;
using Avalonia.Media.TextFormatting.Unicode;

/// <summary>
/// Helper class for determining text word boundaries.
/// </summary>
internal static class WordBoundary
{
    /// <summary>
    /// Checks whether the character at the offset belongs to a word.
    /// </summary>
    /// <param name="document">The text document.</param>
    /// <param name="offset">The text offset to check.</param>
    /// <param name="paragraphStart">The start of the paragraph the position belongs to.</param>
    /// <param name="paragraphEnd">The end of the paragraph the position belongs to.</param>
    /// <returns><c>true</c> if the character belongs to a word, otherwise <c>false</c>.</returns>
    public static bool IsWordAt(
        TextDocument document,
        int offset,
        int paragraphStart,
        int paragraphEnd)
    {
        // The same test serves for both word membership and break positions: a true result means
        // the character at the offset joins the surrounding word.
        return IsAtWordBreakPosition(document, offset, paragraphStart, paragraphEnd);
    }

    /// <summary>
    /// Retrieves a tuple of starting and ending positions surrounding the text pointer
    /// that includes one full word.
    /// </summary>
    /// <param name="document">The text document.</param>
    /// <param name="position">The position to get the surrounding word for.</param>
    /// <returns>
    /// The tuple of starting and ending positions surrounding the text pointer that includes one full word.
    /// </returns>
    public static (TextPointer Start, TextPointer End) GetWordRange(
        TextDocument document,
        TextPointer position)
    {
        var start = position;
        var end = position;

        // Without a resolved node the whole document acts as the paragraph, so the scan is bounded
        // by 0 and the document length.
        var paragraphNode = document.ResolveNodeAt(position);
        var paragraphStart = paragraphNode?.AbsoluteOffset ?? 0;
        var paragraphEnd = paragraphNode is null ? document.Length : paragraphNode.AbsoluteEndOffset;

        // Scan backward one character at a time while the character before start still belongs to
        // the word.
        while (start.Offset > paragraphStart)
        {
            var charOffset = start.Offset - 1;

            if (!IsAtWordBreakPosition(document, charOffset, paragraphStart, paragraphEnd))
            {
                break;
            }

            var candidate = start.GetPositionAtOffset(-1, LogicalDirection.Backward);

            // If the pointer cannot move, stop here so the loop cannot spin forever.
            if (candidate.Offset == start.Offset)
            {
                break;
            }

            start = candidate;
        }

        // The forward scan tests the character at end itself, because end sits before the
        // character it would step over.
        while (end.Offset < paragraphEnd)
        {
            if (!IsAtWordBreakPosition(document, end.Offset, paragraphStart, paragraphEnd))
            {
                break;
            }

            var candidate = end.GetPositionAtOffset(1, LogicalDirection.Forward);

            if (candidate.Offset == end.Offset)
            {
                break;
            }

            end = candidate;
        }

        // The start is made to face forward and the end to face backward, so both edges stick to
        // the word content rather than its neighbours.
        if (start.LogicalDirection != LogicalDirection.Forward)
        {
            start = start.GetPositionAtOffset(0, LogicalDirection.Forward);
        }

        if (end.LogicalDirection != LogicalDirection.Backward)
        {
            end = end.GetPositionAtOffset(0, LogicalDirection.Backward);
        }

        return (start, end);
    }

    /// <summary>
    /// Checks whether the text pointer is located at a beginning or an end of a word,
    /// or an intra-word break position.
    /// </summary>
    /// <param name="document">The text document.</param>
    /// <param name="offset">The text offset to check.</param>
    /// <param name="paragraphStart">The start of the paragraph the position belongs to.</param>
    /// <param name="paragraphEnd">The end of the paragraph the position belongs to.</param>
    /// <returns>
    /// <c>true</c> if the position is at an outer word boundary or an intra-word break position, otherwise <c>false</c>.
    /// </returns>
    private static bool IsAtWordBreakPosition(
        TextDocument document,
        int offset,
        int paragraphStart,
        int paragraphEnd)
    {
        // Offsets outside the document never count as word characters.
        if (!TryGetCharacter(document, offset, out var chr))
        {
            return false;
        }

        // space-like chars are not part of a word
        if (char.IsWhiteSpace(chr))
        {
            return false;
        }

        // letters and digits are always part of a word and not an intra-word break position
        if (char.IsLetterOrDigit(chr))
        {
            return true;
        }

        // particular intra-word characters are treated as intra-word break position
        // like a'bc and foo_bar
        if (IsCoupledIntraWordBreakCharacter(chr))
        {
            // An apostrophe or underscore joins a word only when a letter or digit sits on each
            // side: "a'b" is one word, while a trailing "a'" is not.
            return IsCheckedIntraWordBreakPosition(
                document,
                offset,
                paragraphStart,
                paragraphEnd);
        }

        // coupling characters only count as intra-word break position
        // between digits, like 1,000 and 1/2/3
        if (IsCoupleIntraWordBreakCharacter(chr))
        {
            // These separators join only digits: "1,000" and "1/2" stay one word, while "a.b"
            // splits.
            return IsIntraWordBreakPosition(
                document,
                offset,
                paragraphStart,
                paragraphEnd);
        }

        var codepoint = new Codepoint(chr);

        // Currency, math, opening and initial punctuation join only when followed by a letter or
        // digit, so "$1" is one word; dashes need alphanumerics on both sides.
        return codepoint.GeneralCategory switch
        {
            // e.g. $1.95
            GeneralCategory.CurrencySymbol =>
                IsForwardSymbol(document, offset, paragraphEnd),
            GeneralCategory.MathSymbol =>
                IsForwardSymbol(document, offset, paragraphEnd),
            // with a coupling symbol. e.g. left-handed
            GeneralCategory.DashPunctuation =>
                IsCheckedIntraWordBreakPosition(
                    document,
                    offset,
                    paragraphStart,
                    paragraphEnd),
            GeneralCategory.InitialPunctuation =>
                IsForwardSymbol(document, offset, paragraphEnd),
            GeneralCategory.OpenPunctuation =>
                IsForwardSymbol(document, offset, paragraphEnd),
            _ => false,
        };
    }

    /// <summary>
    /// Checks whether the chararacter is a coupled intra-word break character.
    /// </summary>
    /// <param name="chr">The character to check.</param>
    /// <returns>
    /// <c>true</c> if the character is a coupled intra-word break character, otherwise <c>false</c>.
    /// </returns>
    private static bool IsCoupledIntraWordBreakCharacter(char chr)
    {
        return chr switch
        {
            '\'' or // U+0027 apostrophe
            '’' or // U+2019 right single quotation mark
            '_' => true,
            _ => false,
        };
    }

    /// <summary>
    /// Checks whether the character is a coupling intra-word break character.
    /// </summary>
    /// <param name="chr">The character to check.</param>
    /// <returns>
    /// <c>true</c> if the character is a coupling intra-word break character, otherwise <c>false</c>.
    /// </returns>
    private static bool IsCoupleIntraWordBreakCharacter(char chr)
    {
        return chr switch
        {
            '.' or
            ',' or
            ':' or
            '/' => true,
            _ => false,
        };
    }

    /// <summary>
    /// Checks whether the position after the character is an intra-word break position.
    /// </summary>
    /// <param name="document">The text document.</param>
    /// <param name="offset">The text offset to check.</param>
    /// <param name="paragraphEnd">The end of the paragraph the position belongs to.</param>
    /// <returns>
    /// <c>true</c> if the position is an intra-word break position, otherwise <c>false</c>.
    /// </returns>
    private static bool IsForwardSymbol(
        TextDocument document,
        int offset,
        int paragraphEnd)
    {
        // A symbol in the paragraph's last position has nothing after it and never joins a word.
        if (offset + 1 >= paragraphEnd)
        {
            return false;
        }

        return IsAlphaNumericAt(document, offset + 1);
    }

    /// <summary>
    /// Checks whether the position is an intra-word break position between
    /// two letters or digits.
    /// </summary>
    /// <param name="document">The text document.</param>
    /// <param name="offset">The text offset to check.</param>
    /// <param name="paragraphStart">The start of the paragraph the position belongs to.</param>
    /// <param name="paragraphEnd">The end of the paragraph the position belongs to.</param>
    /// <returns>
    /// <c>true</c> if the character is surrounded by letters or digits, otherwise <c>false</c>.
    /// </returns>
    private static bool IsCheckedIntraWordBreakPosition(
        TextDocument document,
        int offset,
        int paragraphStart,
        int paragraphEnd)
    {
        // A character at either paragraph edge lacks a neighbour on one side and is rejected.
        if (offset <= paragraphStart || offset + 1 >= paragraphEnd)
        {
            return false;
        }

        return IsAlphaNumericAt(document, offset - 1) &&
               IsAlphaNumericAt(document, offset + 1);
    }

    /// <summary>
    /// Checks whether the position is an intra-word break position between two digits.
    /// </summary>
    /// <param name="document">The text document.</param>
    /// <param name="offset">The text offset to check.</param>
    /// <param name="paragraphStart">The start of the paragraph the position belongs to.</param>
    /// <param name="paragraphEnd">The end of the paragraph the position belongs to.</param>
    /// <returns>
    /// <c>true</c> if the character is surrounded by digits, otherwise <c>false</c>.
    /// </returns>
    private static bool IsIntraWordBreakPosition(
        TextDocument document,
        int offset,
        int paragraphStart,
        int paragraphEnd)
    {
        if (offset <= paragraphStart || offset + 1 >= paragraphEnd)
        {
            return false;
        }

        return IsDigitAt(document, offset - 1) && IsDigitAt(document, offset + 1);
    }

    /// <summary>
    /// Checks whether the character is a letter or digit at a given position.
    /// </summary>
    /// <param name="document">The text document.</param>
    /// <param name="offset">The position to check.</param>
    /// <returns><c>true</c> if the character is a letter or digit, otherwise <c>false</c>.</returns>
    private static bool IsAlphaNumericAt(TextDocument document, int offset)
    {
        return TryGetCharacter(document, offset, out var chr) && char.IsLetterOrDigit(chr);
    }

    /// <summary>
    /// Checks whether the character is a digit at a given position.
    /// </summary>
    /// <param name="document">The text document.</param>
    /// <param name="offset">The position to check.</param>
    /// <returns><c>true</c> if the character is a digit, otherwise <c>false</c>.</returns>
    private static bool IsDigitAt(TextDocument document, int offset)
    {
        return TryGetCharacter(document, offset, out var chr) && char.IsDigit(chr);
    }

    /// <summary>
    /// Retrieves the character at a given offset in the document.
    /// </summary>
    /// <param name="document">The text document.</param>
    /// <param name="offset">The position to retrieve the character from.</param>
    /// <param name="chr">The retrieved character.</param>
    /// <returns><c>true</c> if the character could be retrieved, otherwise <c>false</c>.</returns>
    private static bool TryGetCharacter(TextDocument document, int offset, out char chr)
    {
        if (offset < 0 || offset >= document.Length)
        {
            chr = default;
            return false;
        }

        // A single character is read; an empty result is treated like an out-of-range offset.
        var span = document.GetTextMemory(offset, 1);

        if (span.IsEmpty)
        {
            chr = default;
            return false;
        }

        chr = span.Span[0];
        return true;
    }
}
