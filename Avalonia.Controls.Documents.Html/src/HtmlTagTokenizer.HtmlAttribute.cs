#nullable enable
using System;

internal readonly record struct HtmlAttribute(ReadOnlyMemory<char> Name, ReadOnlyMemory<char> Value)
{
    /// <summary>
    /// Parses the leading name of a tag and the attributes that follow it ("name" or "name=value" or "name=&quot;value with spaces&quot;"),
    /// writing the position of each attribute's name and value within the original buffer.
    /// Returns the number of attributes written.
    /// </summary>
    internal static int ParseAttributes(ReadOnlySpan<char> attrSpan,
                                        out ReadOnlySpan<char> nameSpan,
                                        Span<HtmlAttributeRange> attrSpanEntries)
    {
        nameSpan = default;

        int i = 0;
        int written = 0;

        // skip leading whitespace
        while (i < attrSpan.Length && char.IsWhiteSpace(attrSpan[i]))
            i++;

        // get leading name
        int nameStart = i;
        while (i < attrSpan.Length)
        {
            var c = attrSpan[i];
            // Only these four whitespace characters end the tag name, unlike the char.IsWhiteSpace
            // checks elsewhere.
            if (c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '>' || c == '/')
                break;
            i++;
        }
        nameSpan = attrSpan.Slice(nameStart, i - nameStart);

        // Parsing stops silently once the destination is full, so extra attributes are dropped and
        // the returned count tells the caller how many entries are valid.
        while (i < attrSpan.Length && written < attrSpanEntries.Length)
        {
            // skip whitespace
            while (i < attrSpan.Length && char.IsWhiteSpace(attrSpan[i])) i++;
            if (i >= attrSpan.Length || attrSpan[i] == '>' || attrSpan[i] == '/') break;

            // parse name
            int nameStartIndex = i;
            while (i < attrSpan.Length)
            {
                var c = attrSpan[i];
                if (c == '=' || c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '>' || c == '/') break;
                i++;
            }
            int nameLengthIndex = i;
            // Reached when '=' sits where a name should start.
            if (nameStartIndex == nameLengthIndex)
                break; // no name -> stop parsing this tag

            // skip whitespace
            while (i < attrSpan.Length && char.IsWhiteSpace(attrSpan[i])) i++;

            // parse = [ '\'' | '"' ] value [ '\'' | '"' ]
            int valueStartIndex = 0;
            // An attribute without '=', or with '=' at the end of input, keeps ValueStart 0 and
            // ValueLength 0.
            int valueLengthIndex = 0;
            if (i < attrSpan.Length && attrSpan[i] == '=')
            {
                i++; // skip '='
                // skip whitespace
                while (i < attrSpan.Length && char.IsWhiteSpace(attrSpan[i])) i++;

                if (i < attrSpan.Length)
                {
                    char quote = attrSpan[i];
                    if (quote == '"' || quote == '\'')
                    {
                        // quoted value
                        i++; // skip opening quote
                        valueStartIndex = i;
                        while (i < attrSpan.Length && attrSpan[i] != quote)
                            i++;

                        // An unterminated quote makes the value run to the end of the input; the
                        // closing quote is skipped only when one was found.
                        valueLengthIndex = i;
                        if (i < attrSpan.Length)
                            i++; // skip closing quote
                    }
                    else
                    {
                        // URL or unquoted value
                        valueStartIndex = i;
                        while (i < attrSpan.Length && !char.IsWhiteSpace(attrSpan[i]) && attrSpan[i] != '>')
                            i++;

                        valueLengthIndex = i;
                    }
                }
            }

            // store
            attrSpanEntries[written++] = new HtmlAttributeRange(
                nameStartIndex,
                nameLengthIndex - nameStartIndex,
                valueStartIndex,
                valueLengthIndex - valueStartIndex
            );
        }

        // For " a href="x y" b" the name is "a", href gives (3,4,9,3) and b gives (14,1,0,0).
        return written;
    }
}


/// <summary>
/// Offsets index into the span given to ParseAttributes, so callers slice that same span.
/// </summary>
internal readonly record struct HtmlAttributeRange(
    int NameStart, 
    int NameLength, 
    int ValueStart, 
    int ValueLength);
