/*
 * Holds the RichInline children of a rich-text element and checks each one before it is added.
 * Null is rejected, and when the owner is a RichTextElement the insertion is validated by
 * RichTextRules.
 */
using System;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents;

[WhitespaceSignificantCollection]
public sealed class RichInlineCollection : RichTextElementCollection<RichInline>
{
    public RichInlineCollection(RichTextElement owner)
        : base(owner)
    {
    }

    protected override void ValidateChild(RichInline item)
    {
        if (item is null)
        {
            throw new ArgumentNullException(nameof(item));
        }

        if (Owner is RichTextElement parent)
        {
            RichTextRules.ValidateInsertion(parent, item, true, true);
        }
    }
}
