/*
 * Builds and caches text decorations and brushes, and resolves the effective TextRunProperties for
 * a text node. Plain decorations are read from an eight-slot array indexed by flag bits, built
 * once. Underline-styled combinations are built on demand and kept in a concurrent dictionary.
 * ResolveRunProperties walks from a node up to its paragraph and collects the nearest formatting
 * values. It returns the defaults object unchanged when nothing differs, and otherwise builds new
 * GenericTextRunProperties.
 */
using System;
using System.Collections.Generic;
using Avalonia.Collections;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.TextFormatting;
using System.Collections.Concurrent;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Avalonia.Controls.Documents.TextModel.Formatting;

internal static class TextDecorationCache
{
    private readonly record struct StyledDecorationKey(TextDecorationFlags Flags, UnderlineStyle UnderlineStyle);

    /// <summary>
    /// Indexed directly by the three decoration flag bits, so eight slots cover every combination.
    /// Slot 0, meaning no flags, is left null.
    /// </summary>
    private static readonly TextDecorationCollection?[] s_flagsCache = InitializeFlagsCache();

    private static readonly ConcurrentDictionary<StyledDecorationKey, TextDecorationCollection> s_styledCache = new();

    private static TextDecorationCollection?[] InitializeFlagsCache()
    {
        var cache = new TextDecorationCollection?[8];
        cache[(int)TextDecorationFlags.Underline] = TextDecorations.Underline;
        cache[(int)TextDecorationFlags.Strikethrough] = TextDecorations.Strikethrough;
        cache[(int)TextDecorationFlags.Overline] = TextDecorations.Overline;
        cache[(int)(TextDecorationFlags.Underline | TextDecorationFlags.Strikethrough)] =
            MergeDecorations(TextDecorations.Underline, TextDecorations.Strikethrough);
        cache[(int)(TextDecorationFlags.Underline | TextDecorationFlags.Overline)] =
            MergeDecorations(TextDecorations.Underline, TextDecorations.Overline);
        cache[(int)(TextDecorationFlags.Strikethrough | TextDecorationFlags.Overline)] =
            MergeDecorations(TextDecorations.Strikethrough, TextDecorations.Overline);
        cache[(int)(TextDecorationFlags.Underline | TextDecorationFlags.Strikethrough | TextDecorationFlags.Overline)] =
            MergeDecorations(TextDecorations.Underline, TextDecorations.Strikethrough, TextDecorations.Overline);
        return cache;
    }

    /// <summary>
    /// A plain array lookup using the flag value as the index.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static TextDecorationCollection GetDecorations(TextDecorationFlags flags) =>
        s_flagsCache[(byte)flags]!;

    /// <summary>
    /// Falls back to the plain cache unless an underline style is given, the Underline flag is set
    /// and the style is visible. Only then is a styled collection built, once for each distinct
    /// pair of flags and style.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static TextDecorationCollection GetStyledDecorations(TextDecorationFlags flags, UnderlineStyle? underlineStyle)
    {
        if (!underlineStyle.HasValue || (flags & TextDecorationFlags.Underline) == 0 || !UnderlineDecorations.IsVisibleUnderline(underlineStyle.Value))
            return s_flagsCache[(byte)flags]!;

        var key = new StyledDecorationKey(flags, underlineStyle.Value);
        return s_styledCache.GetOrAdd(key, static key => BuildStyledDecoration(key));
    }

    /// <summary>
    /// Adds the styled underline first, then appends strikethrough and overline when their flags
    /// are present.
    /// </summary>
    private static TextDecorationCollection BuildStyledDecoration(StyledDecorationKey key)
    {
        var result = new TextDecorationCollection();
        UnderlineDecorations.AddUnderlineDecorations(result, key.UnderlineStyle);
        if ((key.Flags & TextDecorationFlags.Strikethrough) != 0)
            result.AddRange(TextDecorations.Strikethrough);
        if ((key.Flags & TextDecorationFlags.Overline) != 0)
            result.AddRange(TextDecorations.Overline);
        return result;
    }

    /// <summary>
    /// The cache is created on first use through the ref, so the caller's field keeps it. The ref
    /// returned by GetValueRefOrAddDefault lets one lookup both find an existing entry and fill a
    /// new one.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static ImmutableSolidColorBrush GetSolidBrush(uint argb, ref Dictionary<uint, ImmutableSolidColorBrush>? cache)
    {
        cache ??= [];
        ref var brush = ref CollectionsMarshal.GetValueRefOrAddDefault(cache, argb, out var exists);
        brush = exists
            ? brush
            : new ImmutableSolidColorBrush(Color.FromUInt32(argb));

        return brush!;
    }

    /// <summary>
    /// Values from the node closest to startNode win, because each value is only filled while it is
    /// still null. If a node without a pending snapshot is owned by a RichTextElement, that
    /// element's properties are returned straight away and any values gathered so far are dropped.
    /// </summary>
    internal static TextRunProperties? ResolveRunProperties(TextNode startNode, TextNode paragraphNode, TextRunProperties defaultProperties, ref Dictionary<uint, ImmutableSolidColorBrush>? cache)
    {
        FontWeight? fontWeight = null;
        FontStyle? fontStyle = null;
        FontStretch? fontStretch = null;
        double? fontSize = null;
        string? fontFamily = null;
        uint? foregroundArgb = null;
        uint? backgroundArgb = null;
        TextDecorationFlags? textDecorations = null;
        UnderlineStyle? underlineStyle = null;
        BaselineAlignment? baselineAlignment = null;
        FontFeature[]? fontFeatures = null;
        bool hasSuperscript = false;
        bool hasSubscript = false;

        // The walk stops once paragraphNode has been processed. It keeps going to the root only if
        // the paragraph is never reached.
        for (var node = startNode; node != null; node = node.Parent)
        {
            if (node.GetPendingSnapshot() is { } snapshot)
            {
                var format = snapshot.TextElementFormatting;

                fontWeight ??= format.FontWeight;
                fontStyle ??= format.FontStyle;
                fontStretch ??= format.FontStretch;
                fontSize ??= format.FontSize;
                fontFamily = fontFamily ?? format.FontFamily;
                foregroundArgb ??= format.ForegroundArgb;

                // An empty feature array does not count as set, so a lower non-empty array can
                // still take its place.
                if (fontFeatures is not { Length: > 0 })
                    fontFeatures = format.FontFeatures;

                // Background is taken only from inline snapshots, never from block-level
                // formatting.
                if (backgroundArgb == null && format.BackgroundArgb is { } run && snapshot is InlineSnapshotNode)
                {
                    backgroundArgb = format.BackgroundArgb;
                }

                if (snapshot is InlineSnapshotNode snapshotInline)
                {
                    var inline = snapshotInline.InlineFormatting;
                    textDecorations ??= inline.TextDecorations;
                    underlineStyle ??= inline.UnderlineStyle;
                    baselineAlignment ??= inline.BaselineAlignment;

                    // Superscript or subscript on any ancestor applies. When both appear,
                    // superscript is chosen below.
                    if (!hasSuperscript && inline.IsSuperscript)
                        hasSuperscript = true;
                    if (!hasSubscript && inline.IsSubscript)
                        hasSubscript = true;
                }
            }
            else if (node.Owner is RichTextElement element)
            {
                return ParagraphNode.GetTextRunProperties(element);
            }

            if (node == paragraphNode) break;
        }

        // The font family is compared to the default by name with ordinal comparison. Any
        // component that differs makes a new Typeface necessary.
        var isTypefaceChanged = (fontWeight.HasValue && fontWeight.Value != defaultProperties.Typeface.Weight) ||
                                (fontStyle.HasValue && fontStyle.Value != defaultProperties.Typeface.Style) ||
                                (fontStretch.HasValue && fontStretch.Value != defaultProperties.Typeface.Stretch) ||
                                (fontFamily != null && !string.Equals(fontFamily, defaultProperties.Typeface.FontFamily.Name, StringComparison.Ordinal));

        // Despite its name, this is true when a size was found and it differs from the default.
        var isDefaultFontSize = fontSize != null && fontSize.Value != defaultProperties.FontRenderingEmSize;

        baselineAlignment ??= defaultProperties.BaselineAlignment;

        if (hasSuperscript)
            baselineAlignment = BaselineAlignment.Superscript;
        else if (hasSubscript)
            baselineAlignment = BaselineAlignment.Subscript;

        // True when the final alignment, after the superscript or subscript override, differs from
        // the default.
        var isDefaultBaselineAlignment = baselineAlignment != defaultProperties.BaselineAlignment;

        var forceChangeFontSize = baselineAlignment == BaselineAlignment.Superscript ||
                                  baselineAlignment == BaselineAlignment.Subscript;

        var isForegroundBrushSet = foregroundArgb != null;

        var isBackgroundBrushSet = backgroundArgb != null;

        var decorations = textDecorations != null
            ? GetStyledDecorations(textDecorations.Value, underlineStyle)
            : null;

        // Compares by reference, which works because both the flags cache and the styled cache
        // return shared instances.
        var isTextDecorationCollectionChanged = textDecorations != null &&
                                                decorations != defaultProperties.TextDecorations;

        var isTypefaceFeaturesChanged = fontFeatures is { Length: > 0 };

        // Returning the same defaults object when nothing differs avoids allocating a new
        // properties object for plain text.
        if (!isTypefaceChanged && !isDefaultFontSize && !isDefaultBaselineAlignment &&
            !isForegroundBrushSet && !isBackgroundBrushSet && !isTextDecorationCollectionChanged &&
            !isTypefaceFeaturesChanged && !forceChangeFontSize)
            return defaultProperties;

        Typeface typeface;

        if (isTypefaceChanged)
        {
            var createdFontFamily = fontFamily != null ? new FontFamily(fontFamily) : defaultProperties.Typeface.FontFamily;

            var createdFontWeight = fontWeight ?? defaultProperties.Typeface.Weight;

            var createdFontStyle = fontStyle ?? defaultProperties.Typeface.Style;

            var createdFontStretch = fontStretch ?? defaultProperties.Typeface.Stretch;

            typeface = new Typeface(createdFontFamily, createdFontStyle, createdFontWeight, createdFontStretch);
        }
        else
        {
            typeface = defaultProperties.Typeface;
        }

        var createdFontSize = fontSize ?? defaultProperties.FontRenderingEmSize;

        // Superscript and subscript shrink the size to two thirds, so 12 becomes 8 and 18 becomes
        // 12.
        if (forceChangeFontSize)
            createdFontSize *= 2.0 / 3.0;

        // Brushes are only built, or fetched from the cache, for colours that were actually set.
        var createdForegroundBrush = !isForegroundBrushSet ? defaultProperties.ForegroundBrush :
            GetSolidBrush(foregroundArgb!.Value, ref cache);

        var createdBackgroundBrush = !isBackgroundBrushSet ? defaultProperties.BackgroundBrush :
            GetSolidBrush(backgroundArgb!.Value, ref cache);

        var createdTextDecorations = isTextDecorationCollectionChanged ? decorations : defaultProperties.TextDecorations;

        FontFeatureCollection? fontFeatureCollection = null;

        // Features found on a node replace the default features completely. They are not merged.
        if (isTypefaceFeaturesChanged && fontFeatures != null)
        {
            fontFeatureCollection = new(fontFeatures);
        }
        else if (defaultProperties.FontFeatures is not null)
        {
            fontFeatureCollection = defaultProperties.FontFeatures;
        }

        return new GenericTextRunProperties(
            typeface: typeface,
            fontRenderingEmSize: createdFontSize,
            textDecorations: createdTextDecorations,
            foregroundBrush: createdForegroundBrush,
            backgroundBrush: createdBackgroundBrush,
            baselineAlignment: baselineAlignment.Value,
            fontFeatures: fontFeatureCollection);
    }

    /// <summary>
    /// Copies the sources in order into a new collection, so the sources are never modified.
    /// </summary>
    internal static TextDecorationCollection MergeDecorations(params TextDecorationCollection[] sources)
    {
        var target = new TextDecorationCollection();
        foreach (var source in sources)
            target.AddRange(source);

        return target;
    }
}
