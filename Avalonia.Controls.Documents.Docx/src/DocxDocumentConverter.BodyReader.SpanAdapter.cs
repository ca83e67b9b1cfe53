/*
 * Turns the inline children of paragraphs and hyperlinks into calls on an IInlineSink. EmitInlines
 * walks the children and holds back complex-field instruction text and result elements until the
 * field ends. It passes complex and simple fields alike to EmitField, which either adds a
 * page-number inline or replays the stored result through EmitInlineElement. Runs go through
 * EmitRun, which resolves formatting for each text child by combining direct and style properties.
 * CollectInlineWrappers then turns that formatting into at most five wrapper entries in the
 * converter's shared buffer before the sink receives the run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.TextModel.Formatting;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using PageNumberFieldKind = Avalonia.Controls.Documents.PageNumberFieldKind;
using TextDocumentNodeKind = Avalonia.Controls.Documents.TextModel.TextDocumentNodeKind;

/// <summary>
/// Inline emission of <see cref="DocxDocumentConverter"/>: runs, complex and
/// simple fields, hyperlinks, breaks, images and footnote references, and
/// the wrapper inlines that carry run formatting.
/// </summary>
internal sealed partial class DocxDocumentConverter
{
    /// <summary>
    /// Emits the inline children of a paragraph or hyperlink. Complex fields
    /// (<c>w:fldChar</c> begin/separate/end) are collected: the instruction
    /// text decides whether a page-number field is emitted, otherwise the
    /// field result is emitted as ordinary content. Nested fields are
    /// counted and left inside the outer field.
    /// </summary>
    private void EmitInlines(OpenXmlCompositeElement container, string? styleId, IInlineSink sink)
    {
        // These four locals form a small state machine with three states: outside a field, in the
        // instruction part (inField only), or in the result part (both flags set).
        // nestedFieldDepth counts begin marks seen while already inside a field, so only the
        // outermost separate and end marks change state.
        var inField = false;
        var inFieldResult = false;
        var nestedFieldDepth = 0;
        StringBuilder? instruction = null;
        List<OpenXmlElement>? fieldResult = null;
        foreach (var element in EnumerateBodyElementsSkippingSdt(container))
        {
            // Only the first fldChar of a run is examined. When a begin mark, or a separate or end
            // mark inside a field, is found, the branches below consume the run and its other
            // children are not emitted.
            if (element is Run fieldRun && fieldRun.GetFirstChild<FieldChar>()?.FieldCharType is { } fieldCharType)
            {
                if (fieldCharType.Value == FieldCharValues.Begin)
                {
                    if (inField)
                    {
                        // A nested begin only raises the depth. In the instruction part, the
                        // nested field's instruction runs still add to the outer instruction text;
                        // in the result part, its elements are collected into the outer field's
                        // result.
                        nestedFieldDepth++;
                        continue;
                    }

                    inField = true;
                    inFieldResult = false;
                    instruction = new StringBuilder();
                    fieldResult = null;
                    continue;
                }

                if (fieldCharType.Value == FieldCharValues.Separate && inField)
                {
                    // A separate mark that belongs to a nested field is swallowed, so the outer
                    // field stays in its current part.
                    if (nestedFieldDepth != 0)
                    {
                        continue;
                    }

                    // Elements collected from here on are the field's stored result. A field that
                    // never reaches a separate mark keeps fieldResult null, so at most a
                    // page-number inline comes out of it.
                    inFieldResult = true;
                    fieldResult = new List<OpenXmlElement>();
                    continue;
                }

                if (fieldCharType.Value == FieldCharValues.End && inField)
                {
                    // An end mark at a depth above zero closes a nested field, and the outer field
                    // carries on.
                    if (nestedFieldDepth > 0)
                    {
                        nestedFieldDepth--;
                        continue;
                    }

                    // The instruction is complete only at this point, so the page-number test runs
                    // when the field ends. Example: an instruction of " PAGE \* MERGEFORMAT " is
                    // read by ParsePageNumberField as Page.
                    EmitField(instruction?.ToString(), fieldResult, styleId, sink);
                    inField = false;
                    inFieldResult = false;
                    instruction = null;
                    fieldResult = null;
                    continue;
                }
            }

            if (inField && !inFieldResult)
            {
                // In the instruction part only the field-code children of runs add to the
                // instruction; any other run content there, including text, is ignored.
                if (element is Run instructionRun)
                {
                    foreach (var fieldCode in instructionRun.Elements<FieldCode>())
                    {
                        instruction!.Append(fieldCode.Text);
                    }
                }
            }
            else if (inField)
            {
                // Every element in the result part is buffered, runs and non-runs alike. It is
                // later replayed through EmitInlineElement, which ignores anything that is not a
                // run, simple field or hyperlink.
                fieldResult!.Add(element);
            }
            else
            {
                EmitInlineElement(element, styleId, sink);
            }
        }

        // A field still open at the end of the container is never tested as a page-number field.
        // Its buffered result is emitted as ordinary content when a separate mark was reached; a
        // field with only an instruction produces nothing.
        if (inField && fieldResult is not null)
        {
            EmitInlineElements(fieldResult, styleId, sink);
        }
    }

    /// <summary>
    /// Dispatches one inline child. Any element that is not a run, simple field or hyperlink, such
    /// as a property element, produces no output.
    /// </summary>
    private void EmitInlineElement(OpenXmlElement element, string? styleId, IInlineSink sink)
    {
        if (element is Run run)
        {
            EmitRun(run, styleId, sink);
            return;
        }

        if (element is SimpleField simpleField)
        {
            // A simple field carries its instruction as an attribute and its result as children.
            // It therefore goes through the same EmitField path as a complex field, with content
            // controls inside the result unwrapped.
            EmitField(simpleField.Instruction?.Value, EnumerateBodyElementsSkippingSdt(simpleField), styleId, sink);
            return;
        }

        if (element is Hyperlink hyperlink)
        {
            ReadHyperlink(hyperlink, styleId, sink);
        }
    }

    private void EmitField(string? instruction, IEnumerable<OpenXmlElement>? fieldResult, string? styleId, IInlineSink sink)
    {
        // For a recognised page-number field the stored result is discarded and only the
        // page-number draft is added.
        if (ParsePageNumberField(instruction) is { } kind)
        {
            sink.AddInline(new PageNumberFieldInlineDraft(kind));
            return;
        }

        // Any other field, including one with no instruction, falls back to its stored result
        // elements, which are emitted as normal inline content.
        if (fieldResult is not null)
        {
            EmitInlineElements(fieldResult, styleId, sink);
        }
    }

    private void EmitInlineElements(IEnumerable<OpenXmlElement> elements, string? styleId, IInlineSink sink)
    {
        foreach (var element in elements)
        {
            EmitInlineElement(element, styleId, sink);
        }
    }

    private static PageNumberFieldKind? ParsePageNumberField(string? instruction)
    {
        if (string.IsNullOrWhiteSpace(instruction))
        {
            return null;
        }

        // Only the first whitespace-delimited token after trimming names the field, and it is
        // compared case-insensitively. Example: "  numpages \* Arabic" trims to "numpages \*
        // Arabic", the loop stops at length 8, and the token matches NUMPAGES. "PAGEREF _Ref1"
        // yields the token "PAGEREF", which matches neither name, so the result is null.
        var trimmed = instruction.AsSpan().Trim();
        var length = 0;
        while (length < trimmed.Length && !char.IsWhiteSpace(trimmed[length]))
        {
            length++;
        }

        var fieldName = trimmed.Slice(0, length);
        if (fieldName.Equals("PAGE".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            return PageNumberFieldKind.Page;
        }

        if (fieldName.Equals("NUMPAGES".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            return PageNumberFieldKind.PageCount;
        }

        return null;
    }

    private void EmitRun(Run run, string? styleId, IInlineSink sink)
    {
        // Children are handled in document order, so text, breaks, tabs, images and footnote
        // markers keep their relative positions. Child kinds not listed below, such as run
        // properties, produce nothing.
        foreach (var child in run.Elements())
        {
            switch (child)
            {
                case Text textElement:
                    // Empty text elements are skipped, so they add neither a run nor any wrapper
                    // inlines.
                    var text = textElement.Text ?? string.Empty;
                    if (text.Length > 0)
                    {
                        // Formatting is resolved again for every non-empty text child, so a run
                        // split into several text elements yields one formatted run per element.
                        var resolved = ResolveRunFormatting(run.RunProperties, styleId);
                        AddFormattedRun(sink, text, resolved.Formatting, resolved.ElementFormatting, resolved.Metadata);
                    }
                    break;

                case Break lineBreak:
                    // Only a page-type break becomes a page break. Any other break type, including
                    // column and text-wrapping breaks, becomes a line break.
                    if (lineBreak.Type is not null && lineBreak.Type.Value == BreakValues.Page)
                    {
                        sink.AddPageBreak();
                    }
                    else
                    {
                        sink.AddInline(new LineBreakInlineDraft(true));
                    }
                    break;

                case CarriageReturn:
                    sink.AddInline(new LineBreakInlineDraft(true));
                    break;

                case TabChar:
                    // Tabs go through AddText with no resolved formatting or wrappers, unlike text
                    // children.
                    sink.AddText("\t");
                    break;

                case Drawing drawing:
                    // An image that can't be read, is over the size limit or has no bytes comes
                    // back null and is dropped without a placeholder.
                    var image = ReadImage(drawing);
                    if (image is not null)
                    {
                        sink.AddInline(image);
                    }
                    break;

                case FootnoteReference footnoteReference:
                    // A reference to an unknown footnote id returns null and is dropped. A known
                    // id gets its encounter ordinal here, and that ordinal also decides the
                    // footnote's position in EmitFootnotes.
                    var reference = TryReadFootnoteReference(footnoteReference);
                    if (reference is not null)
                    {
                        sink.AddInline(reference);
                    }
                    break;
            }
        }
    }

    private ResolvedRunFormatting ResolveRunFormatting(RunProperties? properties, string? styleId)
    {
        // Direct run properties and the style-resolved properties are parsed separately and then
        // merged. The metadata comes only from the direct parse.
        var (directFormatting, directElementFormatting, metadata) = DocxFormatConverter.ParseRunProperties(properties, _fonts);
        var (styleFormatting, styleElementFormatting) = DocxFormatConverter.CreateInlineFormatting(
            _styles.ResolveRunProperties(properties, styleId));
        return new ResolvedRunFormatting(
            DocxFormatConverter.MergeInlineFormatting(directFormatting, styleFormatting),
            DocxFormatConverter.MergeTextElementFormatting(directElementFormatting, styleElementFormatting),
            metadata);
    }

    private void AddFormattedRun(
        IInlineSink sink,
        string text,
        InlineFormatting formatting,
        TextElementFormatting elementFormatting,
        GetEmptyBandId? metadata)
    {
        // The shared five-entry buffer is refilled for every run, so the span handed to AddRun is
        // valid only during that call. A sink must copy whatever it needs before returning.
        var count = CollectInlineWrappers(formatting, elementFormatting, _wrapperBuffer);
        sink.AddRun(text, _wrapperBuffer.AsSpan(0, count), metadata);
    }

    private static InlineDraft CreateWrapperInline(in InlineWrapper wrapper)
    {
        // Maps a collected wrapper to its draft inline. The five dedicated kinds get empty wrapper
        // drafts; any other kind becomes a span draft that carries the wrapper's leftover
        // formatting.
        if (wrapper.Kind == TextDocumentNodeKind.Subscript)
        {
            return new SubscriptInlineDraft();
        }

        if (wrapper.Kind == TextDocumentNodeKind.Superscript)
        {
            return new SuperscriptInlineDraft();
        }

        if (wrapper.Kind == TextDocumentNodeKind.Underline)
        {
            return new UnderlineInlineDraft();
        }

        if (wrapper.Kind == TextDocumentNodeKind.Italic)
        {
            return new ItalicInlineDraft();
        }

        if (wrapper.Kind == TextDocumentNodeKind.Bold)
        {
            return new BoldInlineDraft();
        }

        return new SpanInlineDraft(wrapper.Formatting, wrapper.ElementFormatting);
    }

    /// <summary>
    /// Translates run formatting into wrapper inlines: subscript or
    /// superscript, underline, italic and bold get dedicated wrappers; any
    /// remaining formatting rides a span wrapper. Returns the number of
    /// wrappers written.
    /// </summary>
    private static int CollectInlineWrappers(
        InlineFormatting formatting,
        TextElementFormatting elementFormatting,
        Span<InlineWrapper> wrappers)
    {
        // This pre-check lets a run with no formatting return zero wrappers before any wrapper
        // work is done.
        var hasFormatting =
            elementFormatting.FontWeight.HasValue ||
            elementFormatting.FontStyle.HasValue ||
            formatting.TextDecorations.HasValue ||
            elementFormatting.ForegroundArgb.HasValue ||
            elementFormatting.BackgroundArgb.HasValue ||
            elementFormatting.FontSize.HasValue ||
            !string.IsNullOrEmpty(elementFormatting.FontFamily) ||
            elementFormatting.FontStretch.HasValue ||
            formatting.IsSuperscript ||
            formatting.IsSubscript ||
            formatting.BaselineAlignment.HasValue ||
            formatting.UnderlineStyle.HasValue ||
            elementFormatting.LetterSpacing.HasValue;
        if (!hasFormatting)
        {
            return 0;
        }

        var count = 0;
        var remaining = formatting;
        var remainingElement = elementFormatting;
        // Subscript is tested first. A run flagged as both subscript and superscript therefore
        // gets a subscript wrapper, while its superscript flag stays in the remaining formatting
        // and forces a trailing span wrapper.
        if (remaining.IsSubscript || remaining.BaselineAlignment == Avalonia.Media.BaselineAlignment.Subscript)
        {
            wrappers[count++] = InlineWrapper.Subscript;
            remaining.BaselineAlignment = null;
            remaining.IsSubscript = false;
        }
        else if (remaining.IsSuperscript || remaining.BaselineAlignment == Avalonia.Media.BaselineAlignment.Superscript)
        {
            wrappers[count++] = InlineWrapper.Superscript;
            remaining.BaselineAlignment = null;
            remaining.IsSuperscript = false;
        }

        // Only the underline flag is lifted out; any other decoration flags stay and keep a span
        // wrapper alive. UnderlineStyle is not cleared either, so a styled underline also produces
        // a span wrapper.
        if (remaining.TextDecorations is { } decorations && (decorations & TextDecorationFlags.Underline) != 0)
        {
            wrappers[count++] = InlineWrapper.Underline;
            var otherDecorations = decorations & ~TextDecorationFlags.Underline;
            remaining.TextDecorations = otherDecorations != 0 ? otherDecorations : null;
        }

        // Only the exact Italic style and the exact Bold weight become dedicated wrappers. Other
        // values, such as Oblique or SemiBold, stay behind for the span wrapper.
        if (remainingElement.FontStyle == Avalonia.Media.FontStyle.Italic)
        {
            wrappers[count++] = InlineWrapper.Italic;
            remainingElement.FontStyle = null;
        }

        if (remainingElement.FontWeight == Avalonia.Media.FontWeight.Bold)
        {
            wrappers[count++] = InlineWrapper.Bold;
            remainingElement.FontWeight = null;
        }

        // Whatever was not consumed above goes into one trailing span wrapper. Example: bold,
        // italic, underlined text whose only other property is a foreground colour yields
        // Underline, Italic, Bold and a Span holding the colour, four entries. At most five
        // entries can be written, which matches the buffer size.
        var hasRemainingFormatting =
            remaining.TextDecorations.HasValue ||
            remaining.BaselineAlignment.HasValue ||
            remaining.UnderlineStyle.HasValue ||
            remaining.IsSuperscript ||
            remaining.IsSubscript;
        var hasRemainingElementFormatting =
            remainingElement.FontWeight.HasValue ||
            remainingElement.FontStyle.HasValue ||
            remainingElement.FontStretch.HasValue ||
            remainingElement.FontSize.HasValue ||
            !string.IsNullOrEmpty(remainingElement.FontFamily) ||
            remainingElement.ForegroundArgb.HasValue ||
            remainingElement.BackgroundArgb.HasValue ||
            remainingElement.LetterSpacing.HasValue;
        if (hasRemainingFormatting || hasRemainingElementFormatting)
        {
            wrappers[count++] = InlineWrapper.Span(remaining, remainingElement);
        }

        return count;
    }
}
