using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Syntax coloring as the view applies it: each item's pattern, compiled, and the highlight
    /// attributes it lays on the buffer's Attributes where its matches are.
    /// </summary>
    internal class SyntaxColoringInternal
    {
        public List<Item> Items { get; } = new();

        public class Item
        {
            public Attribute attributes;

            public readonly Regex regex;

            /// <summary>
            /// Throws for a regular expression that doesn't parse.
            /// </summary>
            public Item(SyntaxColoring.Item item)
            {
                string pattern = item.IsRegex ? item.Keyword : Regex.Escape(item.Keyword ?? string.Empty);
                regex = new Regex(pattern, item.IsCaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
                if (item.TextColor is { } text)
                {
                    attributes.Flags |= CharacterAttribute.CA_TEXT_HIGHLIGHT | CharacterAttribute.CA_TEXT_HIGHLIGHT_RGB;
                    (attributes.TextHighlightR, attributes.TextHighlightG, attributes.TextHighlightB) = (text.Red, text.Green, text.Blue);
                }
                else if (item.ForegroundColor >= 0)
                {
                    attributes.Flags |= CharacterAttribute.CA_TEXT_HIGHLIGHT;
                    attributes.TextHighlightColor = (byte)item.ForegroundColor;
                }

                if (item.BackColor is { } back)
                {
                    attributes.Flags |= CharacterAttribute.CA_BACK_HIGHLIGHT | CharacterAttribute.CA_BACK_HIGHLIGHT_RGB;
                    (attributes.BackHighlightR, attributes.BackHighlightG, attributes.BackHighlightB) = (back.Red, back.Green, back.Blue);
                }
                else if (item.BackgroundColor >= 0)
                {
                    attributes.Flags |= CharacterAttribute.CA_BACK_HIGHLIGHT;
                    attributes.BackHighlightColor = (byte)item.BackgroundColor;
                }

                if (item.IsUnderlined)
                {
                    attributes.Flags |= CharacterAttribute.CA_HIGHLIGHT_UNDERLINE;
                }

                if (item.IsBold)
                {
                    attributes.Flags |= CharacterAttribute.CA_HIGHLIGHT_BOLD;
                }
            }
        }

        /// <summary>
        /// Removes the highlights from index to the end of the text.
        /// </summary>
        public void ClearSyntaxColoring(TerminalBuffer buffer, TerminalBuffer.Index index)
        {
            var all = buffer.Attributes;
            for (int i = System.Math.Max(0, index.ai); i < all.Count; i++)
            {
                all.At(i)[0].Flags &= ~CharacterAttribute.CA_HIGHLIGHT;
            }
        }

        /// <summary>
        /// Lays each item's highlight over its matches in the text from start to end; later items
        /// win where matches overlap.
        /// </summary>
        public void SearchLine(TerminalBuffer buffer, TerminalBuffer.Index start, TerminalBuffer.Index end)
        {
            if (end.ti <= start.ti || Items.Count == 0)
            {
                return;
            }

            string text = buffer.Text.GetData(start.ti, end.ti - start.ti).ToString();
            var all = buffer.Attributes;
            foreach (var item in Items)
            {
                foreach (Match match in item.regex.Matches(text))
                {
                    for (int i = match.Index; i < match.Index + match.Length; i++)
                    {
                        ref Attribute attribute = ref all.At(start.ai + i)[0];
                        var highlight = item.attributes;
                        highlight.Flags |= attribute.Flags & ~CharacterAttribute.CA_HIGHLIGHT;
                        highlight.TextColor = attribute.TextColor;
                        highlight.BackColor = attribute.BackColor;
                        (highlight.TextR, highlight.TextG, highlight.TextB) = (attribute.TextR, attribute.TextG, attribute.TextB);
                        (highlight.BackR, highlight.BackG, highlight.BackB) = (attribute.BackR, attribute.BackG, attribute.BackB);
                        attribute = highlight;
                    }
                }
            }
        }
    }
}
