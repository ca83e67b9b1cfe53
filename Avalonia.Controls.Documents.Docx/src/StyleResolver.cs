/*
 * Works out the effective run and paragraph formatting of a WordprocessingML document by layering
 * style sources in a fixed order. LoadStyles must run first: it records the document defaults,
 * indexes every named style by id and notes the default paragraph style. The Resolve methods then
 * start from the defaults and merge, in turn, the table style (paragraphs only), the default
 * paragraph style, the paragraph's named style, the run's character style (runs only) and the
 * direct properties. Named styles are flattened through their BasedOn chains and cached per id.
 * Each layer is a struct of nullable fields, where null means "not set here", so a later layer
 * overrides only the fields it sets.
 */
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

/// <summary>
/// Instance state is filled by LoadStyles and read by the resolve methods; style ids are matched
/// case-insensitively throughout.
/// </summary>
internal sealed class StyleResolver
{
    /// <summary>
    /// Raw Style elements keyed by StyleId; a repeated id keeps the last one seen.
    /// </summary>
    private readonly Dictionary<string, Style> _styles = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Flattened BasedOn results per style id, filled on first lookup; ids with no matching style
    /// are cached too, as an all-null style.
    /// </summary>
    private readonly Dictionary<string, RunStyle> _runCache = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, ParagraphStyle> _paraCache = new(StringComparer.OrdinalIgnoreCase);

    // ── Document defaults ────────────────────────────────────────────────────
    private RunStyle _baseRunStyle;
    /// <summary>
    /// Remains default (every field null) when the styles part or its docDefaults is absent.
    /// </summary>
    private ParagraphStyle _baseParaStyle;
    private string? _defaultParagraphStyleId;

    /// <summary>
    /// Passed to FontResolver.ResolveFontName for each run style built; cached run styles keep
    /// whatever font result was produced when they were first resolved.
    /// </summary>
    public FontResolver? Fonts { get; set; }

    // ── Load ─────────────────────────────────────────────────────────────────

    public void LoadStyles(StyleDefinitionsPart? stylesPart)
    {
        // With no styles part, nothing is loaded: the resolve methods then return only direct
        // properties layered over all-null defaults.
        if (stylesPart?.Styles == null) return;
        var styles = stylesPart.Styles;

        // DocDefaults — applies to every paragraph/run unless overridden
        var docDefaults = styles.DocDefaults;
        if (docDefaults != null)
        {
            if (docDefaults.RunPropertiesDefault?.RunPropertiesBaseStyle is { } rp)
                _baseRunStyle = BuildRunStyle(rp);

            if (docDefaults.ParagraphPropertiesDefault?.ParagraphPropertiesBaseStyle is { } pp)
                _baseParaStyle = BuildParaStyle(pp);
        }

        // Named styles
        foreach (var style in styles.Elements<Style>())
        {
            var id = style.StyleId?.Value;
            if (id == null) continue;
            _styles[id] = style;

            // When several paragraph styles are marked default, the last one in document order
            // wins.
            if (style.Default?.Value == true &&
                style.Type?.Value == StyleValues.Paragraph)
                _defaultParagraphStyleId = id;
        }
    }

    // ── Run style resolution ─────────────────────────────────────────────────

    /// <summary>
    /// Resolves effective run style for a run in paragraph with styleId paraStyleId,
    /// with optional inline overrides from runProperties.
    /// </summary>
    public RunStyle ResolveRunProperties(RunProperties? runProperties, string? paraStyleId)
    {
        // Start: doc defaults
        var style = _baseRunStyle;

        // + paragraph default run style
        if (_defaultParagraphStyleId != null && _defaultParagraphStyleId != paraStyleId)
        {
            // Skipped when the paragraph already names the default style, so the same style is not
            // merged twice; otherwise it sits below the named style.
            var paraDefault = ResolveRunStyleById(_defaultParagraphStyleId);
            style = Merge(style, paraDefault);
        }

        // + paragraph's named run style
        if (paraStyleId != null)
        {
            var named = ResolveRunStyleById(paraStyleId);
            style = Merge(style, named);
        }

        // + direct run properties
        if (runProperties != null)
        {
            // Also check if run has its own RunStyle (e.g. character style)
            var runStyleId = runProperties.RunStyle?.Val?.Value;
            // A character style (rStyle) is merged after the paragraph styles but before direct
            // rPr, so direct formatting still wins. Example: paragraph style sets Bold=true,
            // character style sets Bold=false, direct rPr has no b element: the result is
            // Bold=false.
            if (runStyleId != null)
            {
                var charStyle = ResolveRunStyleById(runStyleId);
                style = Merge(style, charStyle);
            }
            var direct = BuildRunStyle(runProperties);
            style = Merge(style, direct);
        }

        return style;
    }

    /// <summary>
    /// Same layering as ResolveRunProperties but for paragraph properties, with an optional table
    /// style merged lowest above the document defaults.
    /// </summary>
    public ParagraphStyle ResolveParagraphProperties(ParagraphProperties? pProps, string? paraStyleId, string? tableStyleId = null)
    {
        var style = _baseParaStyle;

        // Table style — applied BEFORE paragraph style in the cascade
        // OOXML: direct pPr → paragraph style → table style → doc defaults
        // So table style is merged BEFORE paraStyleId, making paraStyleId win
        if (tableStyleId != null)
        {
            var tableStyle = ResolveParaStyleById(tableStyleId);
            style = Merge(style, tableStyle);
        }

        if (_defaultParagraphStyleId != null && _defaultParagraphStyleId != paraStyleId)
        {
            var paraDefault = ResolveParaStyleById(_defaultParagraphStyleId);
            style = Merge(style, paraDefault);
        }

        if (paraStyleId != null)
        {
            var named = ResolveParaStyleById(paraStyleId);
            style = Merge(style, named);
        }

        if (pProps != null)
        {
            var direct = BuildParaStyle(pProps);
            style = Merge(style, direct);
        }

        return style;
    }
    /// <summary>
    /// Returns the effective paragraph style ID for the given pPr — falls back to default.
    /// </summary>
    public string? GetParagraphStyleId(ParagraphProperties? pProps)
        => pProps?.ParagraphStyleId?.Val?.Value ?? _defaultParagraphStyleId;

    // ── Style chain (BasedOn inheritance) ───────────────────────────────────

    private RunStyle ResolveRunStyleById(string styleId)
    {
        // A cache hit returns the flattened chain without walking BasedOn again.
        if (_runCache.TryGetValue(styleId, out var cached)) return cached;

        // The visited set is seeded with the starting id so a BasedOn loop ends. Example: A based
        // on B, B based on A; resolving A adds B, then A is already present when B is reached, so
        // the result is B's properties overlaid by A's.
        var visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { styleId };
        var result = ResolveRunStyleChain(styleId, visited);
        _runCache[styleId] = result;
        return result;
    }

    private RunStyle ResolveRunStyleChain(string styleId, HashSet<string> visited)
    {
        // An unknown id, including a BasedOn target that does not exist, yields an all-null style
        // rather than an error.
        if (!_styles.TryGetValue(styleId, out var style))
            return default;

        RunStyle result = default;

        // Apply based-on first (lower priority)
        var basedOn = style.BasedOn?.Val?.Value;
        // The ancestor is resolved first and this style merged on top, so nearer styles override
        // more distant ones.
        if (basedOn != null && visited.Add(basedOn))
            result = ResolveRunStyleChain(basedOn, visited);

        // Then apply this style's run properties
        var rProps = style.StyleRunProperties;
        if (rProps != null)
        {
            var own = BuildRunStyle(rProps);
            result = Merge(result, own);
        }

        return result;
    }

    private ParagraphStyle ResolveParaStyleById(string styleId)
    {
        if (_paraCache.TryGetValue(styleId, out var cached)) return cached;

        var visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { styleId };
        var result = ResolveParaStyleChain(styleId, visited);
        _paraCache[styleId] = result;
        return result;
    }

    private ParagraphStyle ResolveParaStyleChain(string styleId, HashSet<string> visited)
    {
        if (!_styles.TryGetValue(styleId, out var style))
            return default;

        ParagraphStyle result = default;

        var basedOn = style.BasedOn?.Val?.Value;
        // Same loop guard as the run chain: an id already visited stops the recursion instead of
        // recursing forever.
        if (basedOn != null && visited.Add(basedOn))
            result = ResolveParaStyleChain(basedOn, visited);

        var pProps = style.StyleParagraphProperties;
        if (pProps != null)
        {
            var own = BuildParaStyle(pProps);
            result = Merge(result, own);
        }

        return result;
    }

    // ── Builders ─────────────────────────────────────────────────────────────

    private RunStyle BuildRunStyle(OpenXmlElement props)
    {
        // FontSize — half-points: 24 = 12pt
        int? halfPt = null;
        // Not static because font resolution reads the Fonts property; every field left null means
        // the property was absent or unparsable here.
        var fs = props.GetFirstChild<FontSize>();
        // The raw half-point value is stored without conversion; a non-numeric value leaves
        // FontSize null.
        if (fs?.Val != null && int.TryParse(fs.Val.Value, out var hp))
            halfPt = hp;

        var fontFamily = FontResolver.ResolveFontName(
            props.GetFirstChild<RunFonts>(), Fonts
        );

        // Bold/Italic: element present = true unless val="false" or val="0"
        bool? bold = null;
        var b = props.GetFirstChild<Bold>();
        // An element without val means on; with val, its boolean value is used, so an explicit off
        // yields false, which then overrides a true from a lower layer.
        if (b != null) bold = b.Val == null || b.Val.Value;
        bool? italic = null;
        var i = props.GetFirstChild<Italic>();
        if (i != null) italic = i.Val == null || i.Val.Value;

        // Foreground
        string? foreground = null;
        var color = props.GetFirstChild<Color>();
        if (color?.Val != null) foreground = color.Val.Value;

        // Underline
        bool? underline = null;
        string? underlineType = null;
        var u = props.GetFirstChild<Underline>();
        if (u != null)
        {
            // A u element without val gives Underline=false and a null UnderlineStyle; only a val
            // other than none counts as underlined.
            underline = u.Val != null && u.Val.Value != UnderlineValues.None;
            underlineType = u.Val?.InnerText;  // "single", "dashlong", etc.
        }

        // Strikethrough
        bool? strikethrough = null;
        var s = props.GetFirstChild<Strike>();
        if (s != null) strikethrough = s.Val == null || s.Val.Value;

        // Highlight / background color
        // rPr/highlight/@w:val = named symbolic color (e.g. "red", "yellow")
        // rPr/shd/@w:fill       = direct hex color       (e.g. "FF0000")
        // Highlight takes precedence; shd is a fallback.
        uint? background = null;
        // Read through the generic child scan rather than a typed element; a highlight value that
        // TryParseHighlightColor rejects falls through to the shading fill.
        var hlVal = GetAttributeValue(props, "highlight");
        if (hlVal != null && DocxFormatConverter.TryParseHighlightColor(hlVal, out var hlColor))
        {
            background = hlColor;
        }
        else
        {
            var shd = props.GetFirstChild<Shading>();
            if (shd?.Fill != null)
                background = DocxFormatConverter.ParseHexColor(shd.Fill.Value);
        }

        // Character spacing / kerning (twentieths of a point)
        int? letterSpacing = null;
        var spacing = props.GetFirstChild<Spacing>();
        // The typed Spacing value is preferred; the text scan is used only when that value is
        // missing and must parse as an integer.
        if (spacing?.Val != null)
            letterSpacing = spacing.Val.Value;
        else
        {
            var spacingVal = GetAttributeValue(props, "spacing");
            if (spacingVal != null && int.TryParse(spacingVal, out var ls))
                letterSpacing = ls;
        }

        // Subscript / superscript
        // Prefer strongly-typed Wordprocessing model; fall back to attribute scan.
        string? baseline = null;
        var vertAlign = props.GetFirstChild<VerticalTextAlignment>();
        // Keeps the XML token of the vertical alignment as a string rather than an enum value.
        if (vertAlign?.Val?.InnerText is { } baselineVal)
            baseline = baselineVal;
        else
        {
            var baselineAttr = GetAttributeValue(props, "vertAlign");
            if (baselineAttr != null)
                baseline = baselineAttr;
        }

        return new RunStyle
        {
            FontSize = halfPt,
            FontFamily = fontFamily,
            Bold = bold,
            Italic = italic,
            Color = foreground,
            Underline = underline,
            UnderlineStyle = underlineType,
            Strike = strikethrough,
            Highlight = background,
            Spacing = letterSpacing,
            VerticalAlignment = baseline
        };
    }

    /// <summary>Generic attribute reader that falls back to LocalName scan when
    /// SDK doesn't populate the expected typed property.</summary>
    private static string? GetAttributeValue(OpenXmlElement el, string localName)
    {
        // Examines only the first child whose local name matches exactly (ordinal,
        // case-sensitive); if that child has no val attribute the result is null even when a later
        // child would match.
        foreach (var child in el.ChildElements)
        {
            if (!string.Equals(child.LocalName, localName, StringComparison.Ordinal)) continue;
            foreach (var attr in child.GetAttributes())
                if (string.Equals(attr.LocalName, "val", StringComparison.Ordinal))
                    return attr.Value;
            return null;
        }
        return null;
    }

    /// <summary>
    /// Static because paragraph properties need no font lookup; spacing and indentation values are
    /// kept in the file's raw units.
    /// </summary>
    private static ParagraphStyle BuildParaStyle(OpenXmlElement pProps)
    {
        // Spacing (twentieths of a point)
        int? spaceBefore = null, spaceAfter = null, lineHeight = null;
        string? lineRule = null;
        var sb = pProps.GetFirstChild<SpacingBetweenLines>();
        if (sb != null)
        {
            // Each value is parsed separately, so one malformed attribute leaves only that field
            // null.
            if (sb.Before != null && int.TryParse(sb.Before, out var before)) spaceBefore = before;
            if (sb.After != null && int.TryParse(sb.After, out var after)) spaceAfter = after;
            if (sb.Line != null && int.TryParse(sb.Line, out var line))
            {
                lineHeight = line;
                // LineRule is recorded only when the line value parsed, so a rule never appears
                // without its height.
                lineRule = sb.LineRule?.InnerText; // "auto" | "exact" | "atLeast"
            }
        }

        // Indentation (twentieths of a point)
        int? indentLeft = null, indentRight = null, indentFirstLine = null, indentHanging = null;
        var ind = pProps.GetFirstChild<Indentation>();
        if (ind != null)
        {
            // Both FirstLine and Hanging are kept if both are present; choosing between them is
            // left to the consumer.
            if (ind.Left != null && int.TryParse(ind.Left, out var il)) indentLeft = il;
            if (ind.Right != null && int.TryParse(ind.Right, out var ir)) indentRight = ir;
            if (ind.FirstLine != null && int.TryParse(ind.FirstLine, out var fl)) indentFirstLine = fl;
            if (ind.Hanging != null && int.TryParse(ind.Hanging, out var hg)) indentHanging = hg;
        }

        var align = pProps.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.Justification>();
        string? alignment = null;
        if (align?.Val != null)
            alignment = align.Val.InnerText;

        // Bool properties: PageBreakBefore, KeepNext, KeepLines, WidowControl
        bool? pageBreakBefore = null;
        var pb = pProps.GetFirstChild<PageBreakBefore>();
        // Same present-means-on rule as the run booleans, repeated for each of the following
        // flags.
        if (pb != null) pageBreakBefore = pb.Val == null || pb.Val.Value;

        bool? keepNext = null;
        var kn = pProps.GetFirstChild<KeepNext>();
        if (kn != null) keepNext = kn.Val == null || kn.Val.Value;

        bool? keepLines = null;
        var kl = pProps.GetFirstChild<KeepLines>();
        if (kl != null) keepLines = kl.Val == null || kl.Val.Value;

        bool? widowControl = null;
        var wc = pProps.GetFirstChild<WidowControl>();
        if (wc != null) widowControl = wc.Val == null || wc.Val.Value;

        // Contextual spacing
        bool? contextualSpacing = null;
        var cs = pProps.GetFirstChild<ContextualSpacing>();
        if (cs != null) contextualSpacing = cs.Val == null || cs.Val.Value;

        // Borders
        ParagraphBorders? borders = null;
        // Borders, shading and tabs are kept as the OpenXML elements themselves, not converted, so
        // the later layer's whole element replaces the earlier one rather than being combined
        // attribute by attribute.
        borders = pProps.GetFirstChild<ParagraphBorders>();

        // Shading
        Shading? shading = null;
        shading = pProps.GetFirstChild<Shading>();

        // Tab stops
        Tabs? tabs = null;
        tabs = pProps.GetFirstChild<Tabs>();

        return new ParagraphStyle
        {
            SpacingBefore = spaceBefore,
            SpacingAfter = spaceAfter,
            LineSpacing = lineHeight,
            LineRule = lineRule,
            IndentLeft = indentLeft,
            IndentRight = indentRight,
            FirstLineIndent = indentFirstLine,
            HangingIndent = indentHanging,
            Alignment = alignment,
            PageBreakBefore = pageBreakBefore,
            KeepNext = keepNext,
            KeepLines = keepLines,
            WidowControl = widowControl,
            ContextualSpacing = contextualSpacing,
            Borders = borders,
            Shading = shading,
            Tabs = tabs,
        };
    }

    // ── Merge helpers ────────────────────────────────────────────────────────

    private static RunStyle Merge(RunStyle baseStyle, RunStyle overlay) => new()
    {
        FontSize = overlay.FontSize ?? baseStyle.FontSize,
        FontFamily = overlay.FontFamily ?? baseStyle.FontFamily,
        Bold = overlay.Bold ?? baseStyle.Bold,
        Italic = overlay.Italic ?? baseStyle.Italic,
        Color = overlay.Color ?? baseStyle.Color,
        Underline = overlay.Underline ?? baseStyle.Underline,
        UnderlineStyle = overlay.UnderlineStyle ?? baseStyle.UnderlineStyle,
        Strike = overlay.Strike ?? baseStyle.Strike,
        Highlight = overlay.Highlight ?? baseStyle.Highlight,
        Spacing = overlay.Spacing ?? baseStyle.Spacing,
        VerticalAlignment = overlay.VerticalAlignment ?? baseStyle.VerticalAlignment,
    };

    /// <summary>
    /// Field-by-field overlay: any non-null overlay value wins and null keeps the base value.
    /// Example: base SpacingAfter=200, overlay SpacingAfter=null and Alignment="center" gives
    /// SpacingAfter=200 and Alignment="center".
    /// </summary>
    private static ParagraphStyle Merge(ParagraphStyle baseStyle, ParagraphStyle overlay) => new()
    {
        SpacingBefore = overlay.SpacingBefore ?? baseStyle.SpacingBefore,
        SpacingAfter = overlay.SpacingAfter ?? baseStyle.SpacingAfter,
        LineSpacing = overlay.LineSpacing ?? baseStyle.LineSpacing,
        LineRule = overlay.LineRule ?? baseStyle.LineRule,
        IndentLeft = overlay.IndentLeft ?? baseStyle.IndentLeft,
        IndentRight = overlay.IndentRight ?? baseStyle.IndentRight,
        FirstLineIndent = overlay.FirstLineIndent ?? baseStyle.FirstLineIndent,
        HangingIndent = overlay.HangingIndent ?? baseStyle.HangingIndent,
        Alignment = overlay.Alignment ?? baseStyle.Alignment,
        PageBreakBefore = overlay.PageBreakBefore ?? baseStyle.PageBreakBefore,
        KeepNext = overlay.KeepNext ?? baseStyle.KeepNext,
        KeepLines = overlay.KeepLines ?? baseStyle.KeepLines,
        WidowControl = overlay.WidowControl ?? baseStyle.WidowControl,
        ContextualSpacing = overlay.ContextualSpacing ?? baseStyle.ContextualSpacing,
        Borders = overlay.Borders ?? baseStyle.Borders,
        Shading = overlay.Shading ?? baseStyle.Shading,
        Tabs = overlay.Tabs ?? baseStyle.Tabs,
    };

    // ── Style records ────────────────────────────────────────────────────────

    internal struct RunStyle
    {
        /// <summary>
        /// Half-points as read from the file, e.g. 24 for 12pt.
        /// </summary>
        public int? FontSize;
        public string? FontFamily;
        public bool? Bold;
        public bool? Italic;
        public string? Color;
        public bool? Underline;
        public string? UnderlineStyle;
        public bool? Strike;
        /// <summary>
        /// Background color as produced by the highlight or shading parser, whichever applied.
        /// </summary>
        public uint? Highlight;
        public int? Spacing;
        public string? VerticalAlignment;
    }

    /// <summary>
    /// Nullable fields let default(ParagraphStyle) mean "nothing specified", which is both the
    /// starting layer and the result for unknown style ids.
    /// </summary>
    internal struct ParagraphStyle
    {
        public int? SpacingBefore;
        public int? SpacingAfter;
        public int? LineSpacing;
        public string? LineRule;
        public int? IndentLeft;
        public int? IndentRight;
        public int? FirstLineIndent;
        public int? HangingIndent;
        public string? Alignment;
        public bool? PageBreakBefore;
        public bool? KeepNext;
        public bool? KeepLines;
        public bool? WidowControl;
        public bool? ContextualSpacing;
        /// <summary>
        /// Reference to the element from the styles or document tree, shared by every resolved
        /// style that inherits it.
        /// </summary>
        public ParagraphBorders? Borders;
        public Shading? Shading;
        public Tabs? Tabs;
    }
}
