using Markdig.Helpers;
using Markdig.Parsers;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;

/// <summary>
/// Turns the plain-text forms (c), (r) and (tm) into the symbols ©, ® and ™. It runs before the
/// other inline parsers; any other parenthesis is left to them.
/// </summary>
internal sealed class SymbolInlineParser : InlineParser
{
    public SymbolInlineParser()
    {
        OpeningCharacters = ['('];
    }

    public override bool Match(InlineProcessor processor, ref StringSlice slice)
    {
        var symbol = GetSymbol(slice, out var length);
        if (symbol is null)
        {
            return false;
        }

        var start = processor.GetSourcePosition(slice.Start, out var line, out var column);
        processor.Inline = new LiteralInline(symbol)
        {
            Span = new SourceSpan(start, start + length - 1),
            Line = line,
            Column = column,
        };
        slice.Start += length;
        return true;
    }

    private static string? GetSymbol(StringSlice slice, out int length)
    {
        length = 0;
        var c1 = char.ToLowerInvariant(slice.PeekChar(1));
        var c2 = char.ToLowerInvariant(slice.PeekChar(2));
        if (c2 == ')')
        {
            length = 3;
            return c1 switch
            {
                'c' => "\u00A9",
                'r' => "\u00AE",
                _ => null,
            };
        }

        if (c1 == 't' && c2 == 'm' && slice.PeekChar(3) == ')')
        {
            length = 4;
            return "\u2122";
        }

        return null;
    }
}
