/*
 * Drives conversion of the package into the snapshot builder. ConvertDocument loads fonts, styles
 * and numbering, applies page geometry and registers footnotes and header/footer bands, then walks
 * the flattened body. Paragraphs go to ReadParagraph, which opens, nests and closes lists; tables
 * go to ReadTable; a paragraph-level w:sectPr ends one builder section and may start the next.
 * Footnotes and page bands are read by swapping _builder for a dedicated builder, and because the
 * inline sink writes to the current _builder, the same paragraph code fills them. List state is
 * converter-wide, so CloseActiveList runs before tables, section ends and builder swaps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.Serialization.Docx;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using Dwp = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using FootnoteNumberFormat = Avalonia.Controls.Documents.FootnoteNumberFormat;
using MediaTextAlignment = Avalonia.Media.TextAlignment;
using PageBandRole = Avalonia.Controls.Documents.PageBandRole;
using PageBandRule = Avalonia.Controls.Documents.PageBandRule;
using TextDocumentNodeKind = Avalonia.Controls.Documents.TextModel.TextDocumentNodeKind;
using TextMarkerStyle = Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle;
using Thickness = Avalonia.Thickness;

/// <summary>
/// Document flow of <see cref="DocxDocumentConverter"/>: the public
/// conversion entry point, sections and page bands, footnotes, paragraphs,
/// lists, hyperlinks and images.
/// </summary>
internal sealed partial class DocxDocumentConverter
{
    /// <summary>
    /// Every body element, row and cell calls this, so a cancelled token stops the conversion
    /// between elements with an OperationCanceledException.
    /// </summary>
    private void ThrowIfCancellationRequested() => _cancellationToken.ThrowIfCancellationRequested();

    public DocumentSnapshot ConvertDocument(CancellationToken cancellationToken = default)
    {
        // The token is stored in a field so the helpers reached from here can check it without
        // passing it along.
        _cancellationToken = cancellationToken;
        // The font resolver is handed to the style resolver before LoadStyles runs, and numbering
        // is indexed before any list paragraph is read.
        _fonts = FontResolver.FromThemePart(_document.MainDocumentPart?.ThemePart);
        _styles.Fonts = _fonts;
        _styles.LoadStyles(_document.MainDocumentPart?.StyleDefinitionsPart);
        BuildNumberingRegistry();
        var body = _document.MainDocumentPart?.Document?.Body;
        if (body is null)
        {
            // A package without a body still yields an empty snapshot rather than failing.
            return _builder.Build();
        }

        // Content controls are unwrapped once into a list, so the loop can look ahead by index for
        // later section marks and content.
        var bodyChildren = EnumerateBodyElementsSkippingSdt(body).ToList();
        // This is true whenever any top-level paragraph carries its own w:sectPr; no attribute is
        // checked.
        var hasSectionBoundaries = HasAvaloniaSectionAttribute(bodyChildren);
        // The body-level w:sectPr, which in WordprocessingML describes the last section. It is
        // taken from the body's direct children, not the flattened list.
        var finalSectionProperties = body.Elements<SectionProperties>().FirstOrDefault();
        // When sections exist, the first paragraph-level w:sectPr, the one that closes the first
        // section, is read for page geometry.
        var finalSectionGeometrySectionProperties = hasSectionBoundaries
            ? GetFinalAvaloniaSectionProperties(bodyChildren)
            : null;
        // That geometry replaces the body-level geometry for the document-wide page settings only
        // when it sets at least one geometry value.
        var useSectionGeometry = finalSectionGeometrySectionProperties is not null &&
            ReadSectionGeometry(finalSectionGeometrySectionProperties).HasAny;
        ApplyDocumentProperties(
            sectionProperties: finalSectionProperties,
            formattingSectionProperties: useSectionGeometry ? finalSectionGeometrySectionProperties : finalSectionProperties,
            hasAvaloniaSectionAttribute: hasSectionBoundaries);
        // Footnotes must be registered before the body is read, because each body reference is
        // resolved against this registry when its run is emitted.
        CollectFootnoteRegistry();
        // Without section boundaries, header and footer references are configured once for the
        // whole document from the body-level w:sectPr. With boundaries, the first
        // PublishSectionPageBands call does this instead.
        if (!hasSectionBoundaries)
        {
            ApplyPageBandReferenceConfiguration(finalSectionProperties);
        }

        var sectionOpen = hasSectionBoundaries ||
            _preserveFinalSection ||
            (!_options.IncludeFinalSectionMarkContent && _hasFinalSectionProperties);
        // Tracks whether a builder section is currently open. It becomes false when a section ends
        // with no content after it, so no empty trailing section is started.
        var hasSectionFormatting = false;
        if (sectionOpen)
        {
            _builder.StartSection(default(BlockFormatting), default(TextElementFormatting), default(SectionPageSetup));
            hasSectionFormatting = true;
            if (hasSectionBoundaries)
            {
                // The first section's page bands come from the first paragraph-level w:sectPr at
                // or after index 0, which is the one that ends that section.
                PublishSectionPageBands(bodyChildren, 0, finalSectionProperties);
            }
        }

        for (var bodyIndex = 0; bodyIndex < bodyChildren.Count; bodyIndex++)
        {
            ThrowIfCancellationRequested();
            var child = bodyChildren[bodyIndex];
            // Only paragraphs and tables produce output; other children, including the body-level
            // w:sectPr, are skipped.
            switch (child)
            {
                case Paragraph paragraph:
                    // hasSectionOwner means the paragraph carries a w:sectPr and so ends a
                    // section. paragraphOwnsSection means it is only a contentless mark and is not
                    // read as a paragraph. A paragraph with content and a w:sectPr is read first
                    // and then ends the section.
                    var hasSectionOwner = TryGetSectionOwner(paragraph, out var paragraphOwnsSection);
                    if (!paragraphOwnsSection)
                    {
                        ReadParagraph(paragraph);
                    }

                    // A w:sectPr found while no section is open is ignored here; the paragraph was
                    // still read above if it had content.
                    if (hasSectionOwner && hasSectionFormatting)
                    {
                        // The list is closed before the section ends, so a list never spans two
                        // builder sections.
                        CloseActiveList();
                        // The section's page setup comes from its own w:sectPr, which in
                        // WordprocessingML sits on the last paragraph of the section it describes.
                        EmitSectionPageSetup(paragraph.ParagraphProperties!.SectionProperties!);
                        _builder.EndSection();
                        hasSectionFormatting = false;
                        // A new section is started only when a paragraph or table follows, so a
                        // trailing section mark does not leave an empty section behind.
                        if (HasSubsequentContentBlock(bodyChildren, bodyIndex + 1))
                        {
                            _builder.StartSection(default(BlockFormatting), default(TextElementFormatting), default(SectionPageSetup));
                            hasSectionFormatting = true;
                            // Page bands for the next section come from the next paragraph-level
                            // w:sectPr after this one, or from the body-level w:sectPr when none
                            // remains.
                            PublishSectionPageBands(bodyChildren, bodyIndex + 1, finalSectionProperties);
                        }
                    }
                    break;

                case Table table:
                    // A table closes any open list, so a list paragraph after the table starts a
                    // new list.
                    CloseActiveList();
                    ReadTable(table);
                    break;
            }
        }

        CloseActiveList();

        if (hasSectionFormatting)
        {
            // The final section takes its page setup from the body-level w:sectPr only when the
            // first paragraph-level w:sectPr supplied the document geometry. Otherwise the
            // body-level geometry is already the document's.
            if (useSectionGeometry && finalSectionProperties is not null)
            {
                EmitSectionPageSetup(finalSectionProperties);
            }

            _builder.EndSection();
        }

        // Footnotes are emitted after all other content, so only notes whose references were read
        // are added, numbered by first reference.
        EmitFootnotes();
        return _builder.Build();
    }

    private static IEnumerable<OpenXmlElement> EnumerateBodyElementsSkippingSdt(OpenXmlElement parent)
    {
        // Children are yielded lazily in document order, property elements such as w:pPr included;
        // callers filter by type.
        foreach (var element in parent.Elements())
        {
            if (element is SdtElement sdtElement)
            {
                // A content control is replaced by the children of its first content element
                // (block, run, cell or row), unwrapped recursively. A control without content
                // yields nothing, and its properties are never yielded.
                var sdtContent = sdtElement.Elements()
                    .FirstOrDefault(candidate =>
                        candidate is SdtContentBlock or
                        SdtContentRun or
                        SdtContentCell or
                        SdtContentRow);
                if (sdtContent is not null)
                {
                    foreach (var nested in EnumerateBodyElementsSkippingSdt(sdtContent))
                    {
                        yield return nested;
                    }
                }

                continue;
            }

            yield return element;
        }
    }

    /// <summary>
    /// Registers every <c>&lt;w:footnote&gt;</c> on the main document's footnote
    /// part so it can be emitted later, in the order body content
    /// references them.
    /// </summary>
    private void CollectFootnoteRegistry()
    {
        var settingsNumbering = _document.MainDocumentPart?.DocumentSettingsPart?.Settings?
            .GetFirstChild<FootnoteDocumentWideProperties>()?.NumberingFormat?.Val?.Value;
        // The document-wide footnote number format is read from settings. The builder is told only
        // when the format differs from decimal.
        _footnoteNumberFormat = DocxFormatConverter.FromNumberFormatValues(settingsNumbering);
        if (_footnoteNumberFormat != FootnoteNumberFormat.Decimal)
        {
            _builder.SetFootnoteNumberFormat(_footnoteNumberFormat);
        }

        var footnotesPart = _document.MainDocumentPart?.FootnotesPart;
        // Without a footnotes part the registry stays null and every footnote reference is
        // dropped.
        if (footnotesPart?.Footnotes is not { } footnotes)
        {
            return;
        }

        foreach (var note in footnotes.Elements<Footnote>())
        {
            // Only real notes enter the registry; separator and
            // continuation footnotes are skipped.
            if (note.Type is null || note.Type.Value == FootnoteEndnoteValues.Normal)
            {
                // Ids are cast to int; if two notes share an id, the later one replaces the
                // earlier.
                if (note.Id?.Value is { } id)
                {
                    (_footnoteRegistry ??= new Dictionary<int, Footnote>())[(int)id] = note;
                }
            }
        }
    }

    /// <summary>
    /// Translates a body footnote reference into a draft marker. The
    /// marker's <see cref="FootnoteReferenceInlineDraft.Ordinal"/> is a
    /// 1-based encounter index — independent of Word's own <c>w:id</c>
    /// values. Returns null when the reference can't be resolved.
    /// </summary>
    private FootnoteReferenceInlineDraft? TryReadFootnoteReference(FootnoteReference reference)
    {
        // A reference without an id is dropped.
        if (!(reference.Id?.Value is { } sourceId))
        {
            return null;
        }

        var key = (int)sourceId;
        if (_footnoteRegistry is null || !_footnoteRegistry.ContainsKey(key))
        {
            return null;
        }

        // Ordinals are handed out in reading order on first sight, so repeated references share
        // one ordinal. Example: references to ids 5, 2 and 5 get ordinals 1, 2 and 1, and the
        // registration order becomes [5, 2].
        if (!_footnoteIndexByFootnoteId.TryGetValue(key, out var ordinal))
        {
            ordinal = _footnoteIndexByFootnoteId.Count + 1;
            _footnoteIndexByFootnoteId[key] = ordinal;
            _footnoteRegistrationOrder.Add(key);
        }

        return new FootnoteReferenceInlineDraft(ordinal);
    }

    /// <summary>
    /// Walks the registered footnotes in encounter order and adds each
    /// one's body content as a footnote snapshot. The surrounding body
    /// builder is restored after each footnote.
    /// </summary>
    private void EmitFootnotes()
    {
        if (_footnoteRegistrationOrder.Count == 0 || _footnoteRegistry is null)
        {
            return;
        }

        foreach (var footnoteId in _footnoteRegistrationOrder)
        {
            // Every id in the order list was checked against the registry when it was added, so
            // this lookup finds it.
            var note = _footnoteRegistry[footnoteId];
            // List state belongs to the converter, so any open list is ended on the outer builder
            // here rather than being ended on, or continued into, the footnote builder.
            CloseActiveList();
            var saved = _builder;
            // The inline sink writes to whichever _builder is current, so this swap makes
            // ReadParagraph and ReadTable fill the footnote snapshot.
            _builder = DocumentSnapshotBuilder.Create(TextDocumentNodeKind.Footnote);
            foreach (var element in EnumerateBodyElementsSkippingSdt(note))
            {
                switch (element)
                {
                    case Paragraph paragraph:
                        ReadParagraph(paragraph);
                        break;

                    case Table table:
                        CloseActiveList();
                        ReadTable(table);
                        break;
                }
            }

            // A list opened inside the footnote is closed before Build, so it does not carry over
            // into the outer builder once that is restored.
            CloseActiveList();
            var footnoteSnapshot = _builder.Build();
            _builder = saved;
            // The footnote is added under its encounter ordinal, not its w:id.
            _builder.AddFootnote(
                _footnoteIndexByFootnoteId[footnoteId],
                footnoteSnapshot,
                null);
        }
    }

    private void CapturePageBandPartsByRule(SectionProperties? sectionProperties)
    {
        // Nothing is captured without section properties or a main document part.
        if (sectionProperties is null || _document.MainDocumentPart is not { } mainPart)
        {
            return;
        }

        // References are keyed by header/footer and rule. A later reference of the same type
        // replaces an earlier one, and ids that don't resolve to a header or footer part are
        // skipped. Entries from earlier sections stay in place for rules a later section does not
        // name, so that section still sees them.
        foreach (var reference in sectionProperties.Elements<HeaderReference>())
        {
            var id = reference.Id?.Value;
            if (id is not null && mainPart.TryGetPartById(id, out var headerCandidate) && headerCandidate is HeaderPart headerPart)
            {
                _pageBandPartsByRule[(true, RuleFromFurnitureValue(reference.Type))] = headerPart;
            }
        }

        foreach (var reference in sectionProperties.Elements<FooterReference>())
        {
            var id = reference.Id?.Value;
            if (id is not null && mainPart.TryGetPartById(id, out var footerCandidate) && footerCandidate is FooterPart footerPart)
            {
                _pageBandPartsByRule[(false, RuleFromFurnitureValue(reference.Type))] = footerPart;
            }
        }
    }

    private void PublishSectionPageBands(
        IReadOnlyList<OpenXmlElement> bodyChildren,
        int sectionStartIndex,
        SectionProperties? preferredSectionProperties)
    {
        // The properties that govern a section are those of the first paragraph-level w:sectPr at
        // or after its start, since that paragraph ends the section. The body-level w:sectPr is
        // used when none remains.
        var pageBandSectionProperties = GetSectionPageBandProperties(bodyChildren, sectionStartIndex)
            ?? preferredSectionProperties;
        // The first call sets up the document-wide references from this section and returns. Only
        // later sections get per-section references through SetSectionPageBandReferences.
        if (!_hasSectionPageBandReferenceConfiguration)
        {
            ApplyPageBandReferenceConfiguration(pageBandSectionProperties);
            return;
        }

        CapturePageBandPartsByRule(pageBandSectionProperties);
        _builder.SetSectionPageBandReferences(ResolveSectionPageBandReferences(pageBandSectionProperties));
    }

    private void ApplyPageBandReferenceConfiguration(SectionProperties? pageBandSectionProperties)
    {
        // The flag is set first, so later calls to PublishSectionPageBands take the per-section
        // path.
        _hasSectionPageBandReferenceConfiguration = true;
        CapturePageBandPartsByRule(pageBandSectionProperties);
        var hasTitlePage = HasTitlePage(pageBandSectionProperties);
        var hasEvenPage = HasEvenPageHeaderFooter();

        // Headers are processed before footers, in s_pageBandRoles order. For each role the
        // default band comes first, then the first-page and even-page bands.
        foreach (var role in s_pageBandRoles)
        {
            // An empty default part (only whitespace text, and no table, drawing or field) is not
            // published. Without a default band, an empty or missing first/even part publishes
            // nothing either.
            var defaultPart = ResolvePageBandPart(role, PageBandRule.Default);
            var hasDefaultBand = defaultPart is not null && !IsEffectivelyEmptyPagePart(defaultPart);
            if (hasDefaultBand)
            {
                _pageBandReferences[(role, PageBandRule.Default)] = GetOrPublishPageBandReference(defaultPart!, role, PageBandRule.Default);
            }

            // First-page bands follow this section's w:titlePg; even-page bands follow the
            // document-wide w:evenAndOddHeaders setting.
            ResolveInheritedPageBandReference(role, PageBandRule.First, hasTitlePage, defaultPart, hasDefaultBand);
            ResolveInheritedPageBandReference(role, PageBandRule.Even, hasEvenPage, defaultPart, hasDefaultBand);
        }
    }

    /// <summary>
    /// First/even furniture gets its own reference only when the owning
    /// feature is enabled. A part shared with the default rule adds nothing;
    /// a missing or empty part over a default band publishes an empty band
    /// so the default furniture is suppressed for that rule.
    /// </summary>
    private void ResolveInheritedPageBandReference(
        PageBandRole role,
        PageBandRule rule,
        bool featureEnabled,
        OpenXmlPart? defaultPart,
        bool hasDefaultBand)
    {
        if (!featureEnabled)
        {
            return;
        }

        var part = ResolvePageBandPart(role, rule);
        // A first or even rule that points at the same part as the default rule gets no separate
        // reference.
        if (part is not null && ReferenceEquals(part, defaultPart))
        {
            return;
        }

        if (part is not null && !IsEffectivelyEmptyPagePart(part))
        {
            _pageBandReferences[(role, rule)] = GetOrPublishPageBandReference(part, role, rule);
            return;
        }

        if (!hasDefaultBand)
        {
            return;
        }

        // Example: a document with a title page, a non-empty default header and no first-page
        // header publishes an empty header band for the First rule, which suppresses the default
        // header on the first page.
        _builder.AddPageBand(
            DocumentSnapshotBuilder.Create(TextDocumentNodeKind.PageBand).Build(),
            role,
            rule,
            out var emptyReference,
            null);
        _pageBandReferences[(role, rule)] = emptyReference;
    }

    private PageBandReferences ResolveSectionPageBandReferences(SectionProperties? pageBandSectionProperties)
    {
        var references = default(PageBandReferences);
        var hasTitlePage = HasTitlePage(pageBandSectionProperties);
        foreach (var role in s_pageBandRoles)
        {
            // Default (all-pages) rule.
            var defaultGuid = ResolveSectionPageBandReference(role, PageBandRule.Default);
            Guid? defaultContent = null;
            var defaultPart = ResolvePageBandPart(role, PageBandRule.Default);
            // A section whose default part is the one already published document-wide gets no
            // default entry. Otherwise a non-empty part is published with rule Any, and an empty
            // part over an existing document default becomes the shared empty band, hiding the
            // inherited furniture.
            if (defaultPart is not null && !ReferenceMatchesPageBandPart(defaultPart, defaultGuid))
            {
                if (!IsEffectivelyEmptyPagePart(defaultPart))
                {
                    defaultContent = GetOrPublishPageBandReference(defaultPart, role, PageBandRule.Any);
                }
                else if (defaultGuid.HasValue)
                {
                    defaultContent = GetOrPublishSharedEmptyPageBandReference();
                }

                if (defaultContent.HasValue)
                {
                    references = references.With(role, PageBandRule.Default, defaultContent);
                }
            }

            // For a title-page section, a non-empty first part gets its own band. Otherwise, when
            // a default exists for the section or the document, the shared empty band is used for
            // the first page.
            if (hasTitlePage)
            {
                var firstPart = ResolvePageBandPart(role, PageBandRule.First);
                if (firstPart is not null && !IsEffectivelyEmptyPagePart(firstPart))
                {
                    references = references.With(role, PageBandRule.First,
                        GetOrPublishPageBandReference(firstPart, role, PageBandRule.Any));
                }
                else if (defaultContent.HasValue || defaultGuid.HasValue)
                {
                    // Title page suppresses the default furniture; make the
                    // empty first band explicit.
                    references = references.With(role, PageBandRule.First,
                        GetOrPublishSharedEmptyPageBandReference());
                }
            }
        }

        return references;
    }

    private OpenXmlPart? ResolvePageBandPart(PageBandRole role, PageBandRule rule)
    {
        // Parts are looked up by a header flag rather than by role, matching how
        // CapturePageBandPartsByRule stores them.
        return _pageBandPartsByRule.TryGetValue((role == PageBandRole.Header, rule), out var part) ? part : null;
    }

    private Guid? ResolveSectionPageBandReference(PageBandRole role, PageBandRule rule)
    {
        return _pageBandReferences.TryGetValue((role, rule), out var guid) ? guid : null;
    }

    private bool ReferenceMatchesPageBandPart(
        OpenXmlPart candidate,
        Guid? guid)
    {
        // Returns false for a null guid or for a part that was never published.
        return guid.HasValue && _pageBandReferencesByPart.TryGetValue(candidate, out var reference) && reference == guid.Value;
    }

    private Guid GetOrPublishSharedEmptyPageBandReference()
    {
        // One empty band is published per conversion and shared by every role and rule that needs
        // suppression. It is registered as a header band with rule Any, whoever uses it.
        if (_sharedEmptyPageBand is { } reference)
        {
            return reference;
        }

        _builder.AddPageBand(
            DocumentSnapshotBuilder.Create(TextDocumentNodeKind.PageBand).Build(),
            PageBandRole.Header,
            PageBandRule.Any,
            out var publishedReference,
            null);
        _sharedEmptyPageBand = publishedReference;
        return publishedReference;
    }

    /// <summary>
    /// Only header and footer parts have a root to read. Any other part gives null, which callers
    /// treat as empty.
    /// </summary>
    private static OpenXmlCompositeElement? GetPagePartForReferenceLookup(OpenXmlPart candidate) =>
        candidate switch
        {
            HeaderPart header => header.Header,
            FooterPart footer => footer.Footer,
            _ => null,
        };

    private static bool IsEffectivelyEmptyPagePart(OpenXmlPart candidate)
    {
        var element = GetPagePartForReferenceLookup(candidate);
        return element is null || ElementIsEffectivelyEmptyPage(element);
    }

    private static SectionProperties? GetSectionPageBandProperties(
        IReadOnlyList<OpenXmlElement> bodyChildren,
        int startIndex)
    {
        // Scans forward from startIndex and returns the first paragraph-level w:sectPr; tables and
        // other elements are passed over.
        for (var i = startIndex; i < bodyChildren.Count; i++)
        {
            if (bodyChildren[i] is not Paragraph paragraph)
            {
                continue;
            }

            var sectionProperties = paragraph.ParagraphProperties?.SectionProperties;
            if (sectionProperties is not null)
            {
                return sectionProperties;
            }
        }

        return null;
    }

    private Guid GetOrPublishPageBandReference(OpenXmlPart candidate, PageBandRole role, PageBandRule rule)
    {
        // Publishing is cached per part, so a part used by several rules or sections becomes one
        // band. The role and rule of the first publish are the ones recorded.
        if (_pageBandReferencesByPart.TryGetValue(candidate, out var existing))
        {
            return existing;
        }

        // Callers pass only parts that IsEffectivelyEmptyPagePart found non-empty, which means the
        // root is not null.
        var references = PublishPageBandContent(GetPagePartForReferenceLookup(candidate)!, role, rule);
        _pageBandReferencesByPart[candidate] = references;
        return references;
    }

    private Guid PublishPageBandContent(OpenXmlCompositeElement panel, PageBandRole role, PageBandRule rule)
    {
        // Same builder swap as in EmitFootnotes: a list open on the outer builder is closed, the
        // band content is read into a PageBand builder, and the outer builder is restored before
        // the band is added to it.
        CloseActiveList();

        var saved = _builder;
        _builder = DocumentSnapshotBuilder.Create(TextDocumentNodeKind.PageBand);
        foreach (var element in EnumerateBodyElementsSkippingSdt(panel))
        {
            switch (element)
            {
                case Paragraph paragraph:
                    ReadParagraph(paragraph);
                    break;

                case Table table:
                    CloseActiveList();
                    ReadTable(table);
                    break;
            }
        }

        CloseActiveList();
        var pageBandSnapshot = _builder.Build();
        _builder = saved;
        _builder.AddPageBand(pageBandSnapshot, role, rule, out var publishedReference, null);
        return publishedReference;
    }

    private static bool ElementIsEffectivelyEmptyPage(OpenXmlCompositeElement element)
    {
        // Any text that is not whitespace makes the part non-empty. Otherwise the part is empty
        // only when it has no tables, drawings, simple fields or field codes, so a footer holding
        // only a PAGE field counts as content.
        foreach (var text in element.Descendants<Text>())
        {
            if (!string.IsNullOrWhiteSpace(text.Text))
            {
                return false;
            }
        }

        return
            !element.Descendants<Table>().Any() &&
            !element.Descendants<Drawing>().Any() &&
            !element.Descendants<SimpleField>().Any() &&
            !element.Descendants<FieldCode>().Any();
    }

    private static PageBandRule RuleFromFurnitureValue(EnumValue<HeaderFooterValues>? value)
    {
        // A missing type, and any type other than first or even, maps to the default rule.
        if (value is null)
        {
            return PageBandRule.Default;
        }

        if (value.Value == HeaderFooterValues.First)
        {
            return PageBandRule.First;
        }

        if (value.Value == HeaderFooterValues.Even)
        {
            return PageBandRule.Even;
        }

        return PageBandRule.Default;
    }

    private static bool HasTitlePage(SectionProperties? sectionProperties)
    {
        var titlePage = sectionProperties?.GetFirstChild<TitlePage>();
        // A w:titlePg element without a val counts as on; only an explicit false val turns it off.
        return titlePage is not null && (titlePage.Val is null || titlePage.Val.Value);
    }

    private bool HasEvenPageHeaderFooter()
    {
        // Word persists w:evenAndOddHeaders as a document setting; an
        // element present without a val reads as enabled.
        var setting = _document.MainDocumentPart?.DocumentSettingsPart?.Settings?
            .GetFirstChild<EvenAndOddHeaders>();
        return setting is not null && (setting.Val is null || setting.Val.Value);
    }

    private void ApplyDocumentProperties(
        SectionProperties? sectionProperties,
        SectionProperties? formattingSectionProperties,
        bool hasAvaloniaSectionAttribute)
    {
        if (sectionProperties is not null)
        {
            // These flags come only from the body-level w:sectPr, and ConvertDocument uses them to
            // decide whether to open a builder section.
            _hasFinalSectionProperties = true;
            _preserveFinalSection = HasPreservationFlag(sectionProperties);
        }

        if (formattingSectionProperties is null)
        {
            return;
        }

        var geometry = ReadSectionGeometry(formattingSectionProperties);
        // Margins and page size are checked separately, so either can be set without the other.
        // Missing margin sides become zero through ToPadding.
        var hasMargins =
            geometry.Top.HasValue ||
            geometry.Bottom.HasValue ||
            geometry.Left.HasValue ||
            geometry.Right.HasValue;
        var hasPageSize =
            geometry.PageWidthTwips.HasValue ||
            geometry.PageHeightTwips.HasValue;
        if (hasMargins || hasPageSize)
        {
            // A width or height is marked fixed only when it is positive; a zero value is still
            // converted but not marked fixed. Example: a pgSz w of 12240 sets PageWidth from 12240
            // twips and sets IsPageWidthFixed to true.
            _builder.SetDocumentFormatting(new DocumentFormatting
            {
                PagePadding = hasMargins
                    ? geometry.ToPadding()
                    : null,
                PageWidth = geometry.PageWidthTwips is { } w
                    ? DocxFormatConverter.TwipsToPoints(w)
                    : null,
                IsPageWidthFixed = geometry.PageWidthTwips is > 0,
                PageHeight = geometry.PageHeightTwips is { } h
                    ? DocxFormatConverter.TwipsToPoints(h)
                    : null,
                IsPageHeightFixed = geometry.PageHeightTwips is > 0,
            });
        }

        if (geometry.HasAny)
        {
            // The metadata keeps the raw twips, including the header, footer, gutter and
            // orientation values that the formatting above does not use. These are recorded even
            // when they are the only values present.
            _builder.SetDocumentFormatMetadata(new WriteFootnotesPart
            {
                PageWidthTwips = geometry.PageWidthTwips,
                PageHeightTwips = geometry.PageHeightTwips,
                Top = geometry.Top,
                Bottom = geometry.Bottom,
                Left = geometry.Left,
                Right = geometry.Right,
                Header = geometry.Header,
                Footer = geometry.Footer,
                Gutter = geometry.Gutter,
                OrientLandscape = geometry.OrientLandscape,
            });
        }
    }

    private static SectionGeometry ReadSectionGeometry(SectionProperties sectionProperties)
    {
        // Only the first pgMar and pgSz children are read. Absent attributes stay null, so HasAny
        // and the margin checks can tell them apart from zero.
        var pageMargin = sectionProperties.GetFirstChild<PageMargin>();
        var pageSize = sectionProperties.GetFirstChild<PageSize>();

        int? pageWidthTwips = null;
        int? pageHeightTwips = null;
        bool? orientLandscape = null;
        if (pageSize?.Width is not null)
        {
            pageWidthTwips = (int)pageSize.Width.Value;
        }

        if (pageSize?.Height is not null)
        {
            pageHeightTwips = (int)pageSize.Height.Value;
        }

        if (pageSize?.Orient is not null)
        {
            orientLandscape = pageSize.Orient.Value == PageOrientationValues.Landscape;
        }

        int? top = null;
        int? bottom = null;
        int? left = null;
        int? right = null;
        int? header = null;
        int? footer = null;
        int? gutter = null;
        // Top and bottom are taken as they are; left, right, header, footer, gutter and the page
        // size are cast to int.
        if (pageMargin is not null)
        {
            if (pageMargin.Top is not null)
            {
                top = pageMargin.Top.Value;
            }

            if (pageMargin.Bottom is not null)
            {
                bottom = pageMargin.Bottom.Value;
            }

            if (pageMargin.Left is not null)
            {
                left = (int)pageMargin.Left.Value;
            }

            if (pageMargin.Right is not null)
            {
                right = (int)pageMargin.Right.Value;
            }

            if (pageMargin.Header is not null)
            {
                header = (int)pageMargin.Header.Value;
            }

            if (pageMargin.Footer is not null)
            {
                footer = (int)pageMargin.Footer.Value;
            }

            if (pageMargin.Gutter is not null)
            {
                gutter = (int)pageMargin.Gutter.Value;
            }
        }

        return new SectionGeometry(
            pageWidthTwips,
            pageHeightTwips,
            top,
            bottom,
            left,
            right,
            header,
            footer,
            gutter,
            orientLandscape);
    }

    private void EmitSectionPageSetup(SectionProperties sectionProperties)
    {
        var geometry = ReadSectionGeometry(sectionProperties);
        // Section properties without any geometry add neither page setup nor metadata.
        if (!geometry.HasAny)
        {
            return;
        }

        var hasMargins =
            geometry.Top.HasValue ||
            geometry.Bottom.HasValue ||
            geometry.Left.HasValue ||
            geometry.Right.HasValue;

        // Unlike the document-level formatting, zero or negative widths and heights are left null
        // here.
        _builder.SetSectionPageSetup(new SectionPageSetup
        {
            PageWidth = geometry.PageWidthTwips is { } w and > 0
                ? DocxFormatConverter.TwipsToPoints(w)
                : null,
            PageHeight = geometry.PageHeightTwips is { } h and > 0
                ? DocxFormatConverter.TwipsToPoints(h)
                : null,
            PagePadding = hasMargins
                ? geometry.ToPadding()
                : null,
        });
        _builder.SetSectionFormatMetadata(new CreateBandPart
        {
            PageWidthTwips = geometry.PageWidthTwips,
            PageHeightTwips = geometry.PageHeightTwips,
            Top = geometry.Top,
            Bottom = geometry.Bottom,
            Left = geometry.Left,
            Right = geometry.Right,
            Header = geometry.Header,
            Footer = geometry.Footer,
            Gutter = geometry.Gutter,
            OrientLandscape = geometry.OrientLandscape,
        });
    }

    private static SectionProperties? GetFinalAvaloniaSectionProperties(IReadOnlyList<OpenXmlElement> bodyChildren)
    {
        // Returns the first paragraph-level w:sectPr in body order, the one that ends the first
        // section, or null when there is none.
        for (var i = 0; i < bodyChildren.Count; i++)
        {
            if (bodyChildren[i] is not Paragraph paragraph)
            {
                continue;
            }

            var sectionProperties = paragraph.ParagraphProperties?.SectionProperties;
            if (sectionProperties is null)
            {
                continue;
            }

            return sectionProperties;
        }

        return null;
    }

    private static bool HasPreservationFlag(SectionProperties sectionProperties)
    {
        foreach (var attribute in sectionProperties.ExtendedAttributes)
        {
            // The first attribute with this name in the extension namespace decides; only the
            // exact value "1" turns preservation on.
            if (attribute.LocalName == PreserveSectionContainerAttribute &&
                attribute.NamespaceUri == AvaloniaDocxExtensionNamespaceUri)
            {
                return string.Equals(attribute.Value, "1", StringComparison.Ordinal);
            }
        }

        return false;
    }

    private static bool HasAvaloniaSectionAttribute(IReadOnlyList<OpenXmlElement> bodyChildren)
    {
        for (var i = 0; i < bodyChildren.Count; i++)
        {
            // Only top-level paragraphs, after content controls are unwrapped, are checked. Any
            // w:sectPr there counts, with no attribute required.
            if (bodyChildren[i] is Paragraph paragraph &&
                paragraph.ParagraphProperties?.SectionProperties is not null)
            {
                return true;
            }
        }

        return false;
    }

    private bool TryGetSectionOwner(Paragraph paragraph, out bool ownsSection)
    {
        ownsSection = false;
        var sectionProperties = paragraph.ParagraphProperties?.SectionProperties;
        if (sectionProperties is null)
        {
            return false;
        }

        var hasBoundary = HasSectionBoundaryFlag(sectionProperties);

        // A contentless section-mark paragraph is not read as a paragraph
        // when it is a section boundary or when section-mark content is
        // not included.
        if (SectionOwnerParagraphIsContentless(paragraph))
        {
            if (hasBoundary || !_options.IncludeFinalSectionMarkContent)
            {
                ownsSection = true;
            }
        }

        // Returns true for any paragraph carrying a w:sectPr, whether or not it has content, which
        // tells the caller to end the section after it.
        return true;
    }

    private static bool HasSectionBoundaryFlag(SectionProperties sectionProperties)
    {
        foreach (var attribute in sectionProperties.ExtendedAttributes)
        {
            // Only the exact value "1" sets the flag. Without it, a contentless section-mark
            // paragraph is skipped only when section-mark content is excluded.
            if (attribute.LocalName == SectionBreakBoundaryAttribute &&
                attribute.NamespaceUri == AvaloniaDocxExtensionNamespaceUri &&
                string.Equals(attribute.Value, "1", StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Whether the element contributes no content: its runs hold nothing
    /// but empty text, run properties, or rendered page-break markers
    /// (nested containers such as hyperlinks are walked too).
    /// </summary>
    private static bool SectionOwnerParagraphIsContentless(OpenXmlElement paragraph)
    {
        foreach (var element in EnumerateBodyElementsSkippingSdt(paragraph))
        {
            // Property elements never count as content.
            if (element is ParagraphProperties)
            {
                continue;
            }

            if (element is Run run)
            {
                if (RunIsContentless(run))
                {
                    continue;
                }

                return false;
            }

            // Other composite elements, such as hyperlinks, are walked recursively. Leaf elements
            // that are not runs are ignored and never count as content.
            if (element is OpenXmlCompositeElement composite && !SectionOwnerParagraphIsContentless(composite))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Whether a run carries nothing but formatting, empty text and
    /// <see cref="LastRenderedPageBreak"/> markers.
    /// </summary>
    private static bool RunIsContentless(Run run)
    {
        foreach (var child in run.Elements())
        {
            switch (child)
            {
                // Only null or empty text counts as nothing, so a single space is content. Tabs,
                // breaks, drawings and any other child also make the run count as content.
                case Text { Text: null or "" }:
                case RunProperties:
                case LastRenderedPageBreak:
                    continue;
                default:
                    return false;
            }
        }

        return true;
    }

    private static bool HasSubsequentContentBlock(IReadOnlyList<OpenXmlElement> bodyChildren, int start)
    {
        for (var i = start; i < bodyChildren.Count; i++)
        {
            var child = bodyChildren[i];
            // Any paragraph, even an empty one, counts as content here.
            if (child is Paragraph or Table)
            {
                return true;
            }
        }

        return false;
    }

    private void ReadParagraph(Paragraph paragraph)
    {
        // A paragraph with numbering properties opens or continues a list;
        // any other paragraph closes an open list first.
        var properties = paragraph.ParagraphProperties;
        // numId and ilvl are read from the paragraph's direct w:numPr; a missing ilvl means level
        // 0.
        var numId = (int?)null;
        var listLevel = 0;
        if (properties?.NumberingProperties is not null)
        {
            if (properties.NumberingProperties.NumberingId?.Val?.Value is { } nid)
            {
                numId = nid;
            }

            if (properties.NumberingProperties.NumberingLevelReference?.Val?.Value is { } nlevel)
            {
                listLevel = nlevel;
            }
        }

        // A numId of 0, or no numId at all, means no numbering in WordprocessingML, so the
        // paragraph closes any open list and is read as a plain paragraph.
        if (numId is > 0)
        {
            ReadListParagraph(paragraph, properties, numId.Value, listLevel);
            return;
        }

        CloseActiveList();
        ReadPlainParagraph(paragraph, properties);
    }

    private void ReadPlainParagraph(Paragraph paragraph, ParagraphProperties? properties)
    {
        // The paragraph is added before its formatting, so the setters below apply to it.
        _builder.AddParagraph();
        var styleId = _styles.GetParagraphStyleId(properties);
        var (directBlock, directElement, directMetadata) = DocxFormatConverter.ParseBlockFormatting(properties);
        var (styleBlock, styleElement, styleMetadata) = DocxFormatConverter.CreateBlockFormatting(
            _styles.ResolveParagraphProperties(properties, styleId, _activeTableStyleId));
        // Direct and style metadata are combined first, and the combined metadata is then passed
        // into the block merge.
        var composedMetadata = DocxFormatConverter.MergeParagraphOverrides(directMetadata, styleMetadata);
        var composedBlockFormatting = DocxFormatConverter.MergeBlockFormatting(directBlock, styleBlock, composedMetadata);
        if (HasBlockFormatting(composedBlockFormatting))
        {
            _builder.SetParagraphFormatting(composedBlockFormatting);
        }

        var elementFormatting = DocxFormatConverter.MergeTextElementFormatting(directElement, styleElement);

        // An empty paragraph takes its text formatting from the
        // paragraph-mark run properties, keeping the composed background
        // when the mark sets none.
        if (properties?.ParagraphMarkRunProperties is not null && SectionOwnerParagraphIsContentless(paragraph))
        {
            // Only the background is carried over from the composed formatting; every other
            // composed value is replaced by what the mark's run properties give.
            var markFormatting = DocxFormatConverter.ToTextElementFormatting(properties.ParagraphMarkRunProperties, _fonts);
            if (!markFormatting.BackgroundArgb.HasValue && elementFormatting.BackgroundArgb.HasValue)
            {
                markFormatting.BackgroundArgb = elementFormatting.BackgroundArgb;
            }

            elementFormatting = markFormatting;
        }

        if (HasElementFormatting(elementFormatting))
        {
            _builder.SetParagraphTextElementFormatting(elementFormatting);
        }

        if (composedMetadata is not null && HasMetadataValues(composedMetadata))
        {
            _builder.SetParagraphFormatMetadata(composedMetadata);
        }

        // Inlines go to _inlineSink, which writes into whichever builder is current, so the same
        // call fills body, footnote and page-band content.
        EmitInlines(paragraph, styleId, _inlineSink);
    }

    private static bool HasElementFormatting(TextElementFormatting formatting) =>
        formatting.FontFamily is not null ||
        formatting.FontSize.HasValue ||
        formatting.FontWeight.HasValue ||
        formatting.FontStyle.HasValue ||
        formatting.FontStretch.HasValue ||
        formatting.ForegroundArgb.HasValue ||
        formatting.BackgroundArgb.HasValue;

    private static bool HasMetadataValues(ParagraphFormatMetadata metadata) =>
        metadata.StyleId is not null ||
        metadata.SpacingBeforeLines.HasValue ||
        metadata.SpacingAfterLines.HasValue ||
        metadata.SpacingBeforeTwips.HasValue ||
        metadata.LineSpacingRule is not null ||
        metadata.SpacingAfterTwips.HasValue ||
        metadata.LineSpacingTwips.HasValue ||
        metadata.BeforeAutospacing.HasValue ||
        metadata.AfterAutospacing.HasValue ||
        metadata.ContextualSpacing.HasValue ||
        metadata.SuppressAutoHyphens.HasValue ||
        metadata.MirrorIndents.HasValue ||
        metadata.SnapToGrid.HasValue ||
        metadata.OutlineLevel.HasValue ||
        metadata.AdjustRightIndent.HasValue ||
        metadata.SuppressLineNumbers.HasValue ||
        metadata.ShadingFill is not null ||
        metadata.LeftIndentChars.HasValue ||
        metadata.RightIndentChars.HasValue ||
        metadata.FirstLineIndentChars.HasValue ||
        metadata.HangingIndentChars.HasValue;

    private void ReadListParagraph(
        Paragraph paragraph,
        ParagraphProperties? properties,
        int numId,
        int listLevel)
    {
        // A new list is opened when none is open or when the numId changes. A different numId
        // always ends the whole current list, even in the middle of nesting.
        if (!(_listOpen && numId == _activeListNumId))
        {
            // Either fresh entry or switching list families.
            CloseActiveList();
            // The list opens at level 0, so the level counter starts there and deeper levels are
            // opened as nested lists below.
            var (markerStyle, startIndex) = ResolveNumbering(numId, 0);
            _builder.StartList(markerStyle, startIndex);
            PublishListFormatMetadata(numId);
            // Only the level-0 list receives the paragraph's properties, so a list padding
            // attribute on the first paragraph applies to the root list. Nested lists get null and
            // use their level indents.
            ApplyListLevelFormatting(numId, 0, properties);
            _listOpen = true;
            _activeListNumId = numId;
            _activeListLevel = 0;
        }

        // Moving up closes nested lists one level at a time. Example: with level 2 active, an item
        // at level 0 runs EndList twice.
        while (_activeListLevel > listLevel)
        {
            _builder.EndList();
            _activeListLevel--;
        }

        // Moving down opens every level in between, each with its own marker style, start index,
        // metadata and level formatting. Example: with level 0 active, an item at level 2 starts
        // nested lists for levels 1 and 2.
        while (_activeListLevel < listLevel)
        {
            var nestedLevel = _activeListLevel + 1;
            var (nestedMarkerStyle, nestedStartIndex) = ResolveNumbering(numId, nestedLevel);
            _builder.StartNestedList(nestedMarkerStyle, nestedStartIndex);
            PublishListFormatMetadata(numId);
            ApplyListLevelFormatting(numId, nestedLevel, null);
            _activeListLevel++;
        }

        // The list item is added before the paragraph inside it, and the formatting below is split
        // between the two.
        _builder.AddListItem();
        var styleId = _styles.GetParagraphStyleId(properties);
        // Paragraph format metadata is discarded for list paragraphs, and the block merge receives
        // no metadata.
        var (directBlock, directElement, _) = DocxFormatConverter.ParseBlockFormatting(properties);
        var (styleBlock, styleElement, _) = DocxFormatConverter.CreateBlockFormatting(
            _styles.ResolveParagraphProperties(properties, styleId, _activeTableStyleId));
        var elementFormatting = DocxFormatConverter.MergeTextElementFormatting(directElement, styleElement);
        var composedBlockFormatting = DocxFormatConverter.MergeBlockFormatting(directBlock, styleBlock, null);

        // Indentation and direction belong to the list item; the rest of
        // the block formatting stays on the paragraph.
        var listItemFormatting = new BlockFormatting
        {
            Margin = directBlock.Margin,
            TextIndent = directBlock.TextIndent,
            FlowDirection = composedBlockFormatting.FlowDirection,
        };
        // Margin and text indent come from direct formatting only, so a style's indentation does
        // not reach the list item; flow direction comes from the merged formatting.
        if (HasListItemFormatting(listItemFormatting))
        {
            _builder.SetListItemFormatting(listItemFormatting);
        }

        // Text element formatting is applied to the item and its paragraph only when it sets a
        // background; fonts and colours alone are applied at neither level.
        if (elementFormatting.BackgroundArgb.HasValue)
        {
            _builder.SetListItemTextElementFormatting(elementFormatting);
        }

        _builder.AddParagraph();
        // Copying the struct and clearing the three list-item values keeps them from being applied
        // twice, once on the item and again on the paragraph.
        var paragraphFormatting = composedBlockFormatting;
        paragraphFormatting.TextIndent = null;
        paragraphFormatting.Margin = null;
        paragraphFormatting.FlowDirection = null;
        if (HasBlockFormatting(paragraphFormatting))
        {
            _builder.SetParagraphFormatting(paragraphFormatting);
        }

        if (elementFormatting.BackgroundArgb.HasValue)
        {
            _builder.SetParagraphTextElementFormatting(elementFormatting);
        }

        EmitInlines(paragraph, styleId, _inlineSink);
    }

    private static bool HasListItemFormatting(BlockFormatting formatting) =>
        formatting.Margin.HasValue ||
        formatting.TextIndent.HasValue ||
        formatting.Padding.HasValue ||
        formatting.FlowDirection.HasValue;

    private (Thickness? Padding, double? MarkerOffset) ResolveListLevelIndent(int numId, int listLevel)
    {
        var definition = ResolveNumberingInstance(numId);
        if (definition is null || !definition.Levels.TryGetValue(listLevel, out var levelDefinition))
        {
            return (null, null);
        }

        var leftIndent = levelDefinition.LeftIndentTwips.GetValueOrDefault();
        // Missing indents count as zero, and a negative hanging indent counts as zero.
        var hangingIndent = Math.Max(0, levelDefinition.HangingIndentTwips.GetValueOrDefault());
        var parentLeftIndent = 0;
        // Level 0, or a level whose parent has no definition, is measured from zero, so its
        // padding is its full left indent. Example: level 0 at 720 twips and level 1 at 1440 twips
        // with a hanging indent of 360 give level 1 a left padding of 720 twips and a marker
        // offset of 360 twips, both converted.
        if (listLevel > 0 && definition.Levels.TryGetValue(listLevel - 1, out var parentLevel))
        {
            parentLeftIndent = parentLevel.LeftIndentTwips.GetValueOrDefault();
        }

        // Each nested level pads only by its indent beyond the parent level.
        var relativeIndent = Math.Max(0, leftIndent - parentLeftIndent);
        Thickness? padding = relativeIndent > 0
            ? new Thickness(DocxFormatConverter.TwipsToPoints(relativeIndent), 0, 0, 0)
            : null;
        double? markerOffset = hangingIndent > 0
            ? DocxFormatConverter.TwipsToPoints(hangingIndent)
            : null;
        return (padding, markerOffset);
    }

    private void ApplyListLevelFormatting(int numId, int listLevel, ParagraphProperties? properties)
    {
        var (levelPadding, markerOffset) = ResolveListLevelIndent(numId, listLevel);
        Thickness? attributePadding = properties is null
            ? null
            : DocxFormatConverter.ReadListPaddingAttribute(properties);
        // The list padding attribute read from the paragraph properties overrides the numbering
        // definition's indent.
        var padding = attributePadding ?? levelPadding;
        if (padding.HasValue)
        {
            _builder.SetListBlockFormatting(new BlockFormatting { Padding = padding });
        }

        if (markerOffset.HasValue)
        {
            _builder.SetListMarkerOffset(markerOffset.Value);
        }

        var definition = ResolveNumberingInstance(numId);
        if (definition is not null &&
            definition.Levels.TryGetValue(listLevel, out var levelDefinition) &&
            TryParseMarkerJustification(levelDefinition.MarkerJustification, out var alignment))
        {
            _builder.SetListMarkerAlignment(alignment);
        }
    }

    private static bool TryParseMarkerJustification(string? value, out MediaTextAlignment alignment)
    {
        // The value is lowercased before comparison, so "Right" and "right" both match.
        switch (value?.ToLowerInvariant())
        {
            case "right":
                alignment = MediaTextAlignment.Right;
                return true;
            case "center":
                alignment = MediaTextAlignment.Center;
                return true;
            default:
                alignment = MediaTextAlignment.Left;
                return false;
        }
    }

    private static bool HasBlockFormatting(BlockFormatting formatting) =>
        formatting.TextAlignment.HasValue ||
        formatting.LineHeight.HasValue ||
        formatting.TextIndent.HasValue ||
        formatting.Margin.HasValue ||
        formatting.BorderThickness.HasValue ||
        formatting.TabStopPositions is { Length: > 0 } ||
        formatting.FlowDirection.HasValue ||
        formatting.Padding.HasValue ||
        formatting.BorderBrushArgb.HasValue ||
        formatting.PageBreakBefore.HasValue ||
        formatting.KeepTogether.HasValue ||
        formatting.KeepWithNext.HasValue ||
        formatting.WidowControl.HasValue;

    private void CloseActiveList()
    {
        if (!_listOpen)
        {
            return;
        }

        // Nested lists are ended first, down to level 0, then the root list. The state is reset so
        // the next list paragraph opens a fresh list; with no list open, the method does nothing.
        while (_activeListLevel > 0)
        {
            _builder.EndList();
            _activeListLevel--;
        }

        _builder.EndList();
        _listOpen = false;
        _activeListNumId = -1;
        _activeListLevel = -1;
    }

    private void PublishListFormatMetadata(int numId)
    {
        var definition = ResolveNumberingInstance(numId);
        if (definition is null)
        {
            return;
        }

        var levels = new List<DocxNumberingLevelDefinition>(definition.Levels.Count);
        // Dictionary order is not guaranteed, so the levels are copied and sorted by level number
        // before being published.
        foreach (var level in definition.Levels.Values)
        {
            levels.Add(level);
        }

        levels.Sort((left, right) => left.Level.CompareTo(right.Level));
        // AbstractNumberId takes definition.Id, which holds the abstractNumId that the instance
        // points at.
        _builder.SetListFormatMetadata(new WriteChildren
        {
            AbstractNumberId = definition.Id,
            NumberingId = numId,
            Levels = levels.ToArray(),
            LevelOverrides = definition.Overrides,
        });
    }

    private void BuildNumberingRegistry()
    {
        // Without a numbering part the registry stays null, and list paragraphs fall back to disc
        // markers starting at 1.
        var numberingPart = _document.MainDocumentPart?.NumberingDefinitionsPart;
        if (numberingPart?.Numbering is null)
        {
            return;
        }

        // numId -> (abstractNumId, level definitions, level overrides)
        _numberingRegistry = new Dictionary<int, NumberingDefinition>();
        // abstractNumId -> ilvl -> definition
        var abstractListDefs = new Dictionary<int, Dictionary<int, DocxNumberingLevelDefinition>>();

        foreach (var abstractNum in numberingPart.Numbering.Elements<AbstractNum>())
        {
            // A missing abstractNumId is read as 0, and a later abstractNum with the same id
            // replaces the earlier one.
            var absNumId = abstractNum.AbstractNumberId?.Value ?? 0;
            var levelDefs = new Dictionary<int, DocxNumberingLevelDefinition>();

            foreach (var lvl in abstractNum.Elements<Level>())
            {
                var ilvl = lvl.LevelIndex?.Value ?? 0;
                var numFmt = lvl.NumberingFormat?.Val?.Value;
                var lvlText = lvl.LevelText?.Val?.Value;
                var legacyToken = lvl.NumberingSymbolRunProperties?.RunFonts?.Ascii?.Value;
                // The marker style depends on the number format, the level text and the ASCII font
                // of the level's symbol run properties.
                var markerStyle = DocxFormatConverter.ToTextMarkerStyle(numFmt, lvlText, legacyToken);
                var startValue = lvl.StartNumberingValue?.Val?.Value ?? 1;

                int? leftIndent = null, rightIndent = null, firstLineIndent = null, hangingIndent = null;
                string? justification = null;

                var lvlPPr = lvl.PreviousParagraphProperties;
                if (lvlPPr?.Indentation is { } indent)
                {
                    // Indent values are strings, and any that doesn't parse as an int becomes
                    // null.
                    leftIndent = ParseNullableInt(indent.Left);
                    rightIndent = ParseNullableInt(indent.Right);
                    firstLineIndent = ParseNullableInt(indent.FirstLine);
                    hangingIndent = ParseNullableInt(indent.Hanging);
                }

                if (lvlPPr?.Justification?.Val is { } justEnum)
                {
                    var justificationValue = justEnum.Value;
                    justification = justificationValue.ToString();
                }

                // lvlJc is kept as raw XML text, which TryParseMarkerJustification later reads
                // case-insensitively.
                var lvlJustValue = lvl.LevelJustification?.Val?.InnerText;
                levelDefs[ilvl] = new DocxNumberingLevelDefinition
                {
                    Level = ilvl,
                    MarkerStyle = markerStyle,
                    StartIndex = startValue,
                    LeftIndentTwips = leftIndent,
                    RightIndentTwips = rightIndent,
                    FirstLineIndentTwips = firstLineIndent,
                    HangingIndentTwips = hangingIndent,
                    Justification = justification,
                    MarkerJustification = lvlJustValue,
                };
            }

            abstractListDefs[absNumId] = levelDefs;
        }

        foreach (var numInstance in numberingPart.Numbering.Elements<NumberingInstance>())
        {
            var numId = numInstance.NumberID?.Value ?? 0;
            var absNumId = numInstance.AbstractNumId?.Val?.Value ?? 0;

            // Instances that point at an unknown abstractNum are skipped. Their paragraphs still
            // form lists, but with the disc fallback and no list metadata.
            if (!abstractListDefs.TryGetValue(absNumId, out var levelDefs))
            {
                continue;
            }

            // Per-level start overrides (w:lvlOverride/w:startOverride).
            var levelOverrides = new List<DocxLevelOverride>();
            foreach (var levelOverride in numInstance.Elements<LevelOverride>())
            {
                var overrideLevel = levelOverride.LevelIndex?.Value ?? 0;
                var startOverride = levelOverride.StartOverrideNumberingValue?.Val?.Value;
                // Only the start override of each w:lvlOverride is kept, and a missing ilvl is
                // read as 0.
                levelOverrides.Add(new DocxLevelOverride { Level = overrideLevel, StartOverride = startOverride });
            }

            // Instances that share an abstractNum share the same level dictionary object. Start
            // overrides travel only in the list metadata; ResolveNumbering returns the abstract
            // level's own start value.
            _numberingRegistry[numId] = new NumberingDefinition(absNumId, levelDefs, levelOverrides.Count > 0 ? levelOverrides.ToArray() : null);
        }
    }

    private (TextMarkerStyle MarkerStyle, int StartIndex) ResolveNumbering(int numId, int listLevel)
    {
        // Falls back to a disc marker starting at 1 when the instance or the level is unknown.
        if (_numberingRegistry is not null &&
            _numberingRegistry.TryGetValue(numId, out var instance) &&
            instance.Levels.TryGetValue(listLevel, out var plan))
        {
            return (plan.MarkerStyle, plan.StartIndex);
        }

        return (TextMarkerStyle.Disc, 1);
    }

    private NumberingDefinition? ResolveNumberingInstance(int numId)
    {
        return _numberingRegistry is not null && _numberingRegistry.TryGetValue(numId, out var instance)
                   ? instance
                   : null;
    }

    private static int? ParseNullableInt(StringValue? value)
    {
        if (value is null)
        {
            return null;
        }

        return int.TryParse(value.Value, out var result) ? result : null;
    }

    private void ReadHyperlink(Hyperlink hyperlink, string? styleId, IInlineSink sink)
    {
        string? uri = null;
        if (hyperlink.Id?.Value is not null && _document.MainDocumentPart is not null)
        {
            try
            {
                // The relationship's original string is preferred as the target. Any exception
                // from the lookup is swallowed, and the anchor fallback below applies.
                var relationship = _document.MainDocumentPart.HyperlinkRelationships.FirstOrDefault(r => r.Id == hyperlink.Id.Value);
                uri = relationship?.Uri?.OriginalString ?? relationship?.Uri?.ToString();
            }
            catch
            {
                // Missing/malformed relationship targets feed the
                // anchor fallback below; they never break the load.
            }
        }

        // An internal anchor is used only when no relationship target was found, written as "#"
        // followed by the anchor name.
        if (uri is null && hyperlink.Anchor?.Value is not null)
        {
            uri = "#" + hyperlink.Anchor.Value;
        }

        // Children are collected into drafts instead of going to the outer sink, so they can be
        // nested inside the hyperlink inline. Page breaks inside become line breaks there.
        var children = new InlineCollector();
        EmitInlines(hyperlink, styleId, children);
        // A hyperlink with no inline content is dropped entirely, target included.
        if (children.Inlines.Count == 0)
        {
            return;
        }

        var hyperlinkInline = new HyperlinkInlineDraft(uri, default(InlineFormatting), default(TextElementFormatting));
        foreach (var inline in children.Inlines)
        {
            hyperlinkInline.Inlines.Add(inline);
        }

        sink.AddInline(hyperlinkInline);
    }

    private ImageInlineDraft? ReadImage(Drawing drawing)
    {
        // Only the first blip's embed id is used, so a drawing holding several pictures produces
        // one image.
        var embedId = drawing.Descendants<A.Blip>().FirstOrDefault()?.Embed?.Value;
        if (string.IsNullOrEmpty(embedId))
        {
            return null;
        }

        if (_document.MainDocumentPart is not { } mainPart ||
            !mainPart.TryGetPartById(embedId, out var imageCandidate) ||
            imageCandidate is not ImagePart imagePart)
        {
            return null;
        }

        byte[] bytes;
        try
        {
            using var stream = imagePart.GetStream(FileMode.Open, FileAccess.Read);
            var maxImageBytes = _options.MaxImageBytes;
            // The size limit is checked up front on seekable streams and checked again after
            // copying, which covers streams whose length is unknown in advance.
            if (maxImageBytes.HasValue && stream.CanSeek && stream.Length > maxImageBytes.Value)
            {
                return null;
            }

            using var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            if (maxImageBytes.HasValue && buffer.Length > maxImageBytes.Value)
            {
                return null;
            }

            bytes = buffer.ToArray();
        }
        catch
        {
            return null;
        }

        if (bytes.Length == 0)
        {
            return null;
        }

        var contentType = imagePart.ContentType ?? "application/octet-stream";
        // NaN marks a size the document did not give. Extents are in EMUs, and zero or missing
        // values stay NaN.
        var width = double.NaN;
        var height = double.NaN;
        var extent = drawing.Descendants<Dwp.Extent>().FirstOrDefault();
        if (extent is not null)
        {
            if (extent.Cx is { } cx && cx.Value > 0L)
            {
                width = DocxFormatConverter.FromEmu(cx.Value);
            }

            if (extent.Cy is { } cy && cy.Value > 0L)
            {
                height = DocxFormatConverter.FromEmu(cy.Value);
            }
        }

        // An empty description becomes null.
        var description = drawing.Descendants<Dwp.DocProperties>().FirstOrDefault()?.Description?.Value;
        if (string.IsNullOrEmpty(description))
        {
            description = null;
        }

        return new ImageInlineDraft(bytes, contentType, width, height, description);
    }
}
