using System;
using System.Collections.Generic;
using System.Threading;

using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Creates text nodes and documents and maps elements to their node kinds.
/// </summary>
internal static class TextNodeFactory
{
    // Cache of runtime type -> kind, read without the lock and replaced as a whole under it.
    private static readonly object s_typeToKindCacheLock = new object();
    private static int s_typeToKindCacheVersion = -1;
    private static Dictionary<Type, TextDocumentNodeKind> s_typeToKindCache = new();

    internal static TextNode CreateDocumentRoot()
    {
        return CreateRoot(TextDocumentNodeKind.Document);
    }

    internal static TextNode CreateRoot(TextDocumentNodeKind kind)
    {
        if (!kind.IsRoot)
            throw new ArgumentException("The kind must be a root kind.", nameof(kind));

        return new TextNode(kind, TextSpan.Zero);
    }

    internal static TextNode CreateNode(TextDocumentNodeKind kind, int startOffset, int length)
    {
        return new TextNode(kind, new TextSpan(startOffset, length));
    }

    /// <summary>
    /// Creates a node wrapping the given element (<paramref name="element"/>).
    /// </summary>
    internal static TextNode CreateFromElement(RichTextElement element, TextSpan span)
    {
        var n = new TextNode(GetNodeKind(element), span);
        n.SetOwner(element);

        return n;
    }

    /// <summary>
    /// Computes the <c>TextDocumentNodeKind</c> matching the element type
    /// (such as RichRun, RichBold, RichHyperlink, Section, Table, etc.). The result is cached per
    /// runtime type and per mapping version.
    /// </summary>
    internal static TextDocumentNodeKind GetNodeKind(RichTextElement element)
    {
        var runtimeType = element.GetType();
        var currentVersion = TextDocumentNodeKind.ElementMapVersion;

        // Fast path with no lock. The version is read before the map, so a map published for an
        // older version is skipped, because the writer stores the map first and the version
        // second.
        if (Volatile.Read(in s_typeToKindCacheVersion) == currentVersion
            && Volatile.Read(in s_typeToKindCache).TryGetValue(runtimeType, out var cachedKind))
        {
            return cachedKind;
        }

        // A custom element type may have a registered kind mapping
        if (TextDocumentNodeKind.TryGetByElementType(runtimeType, out var mappedKind))
                return mappedKind;

        // Order matters: more derived element types must come before their bases, or the base arm
        // would catch them. Unknown types fall back to Span.
        var kind = element switch
        {
            Paragraph => TextDocumentNodeKind.Paragraph,
            RichRun => TextDocumentNodeKind.Run,
            RichLineBreak => TextDocumentNodeKind.LineBreak,
            RichBold => TextDocumentNodeKind.Bold,
            RichItalic => TextDocumentNodeKind.Italic,
            RichUnderline => TextDocumentNodeKind.Underline,
            RichSuperscript => TextDocumentNodeKind.Superscript,
            RichSubscript => TextDocumentNodeKind.Subscript,
            RichHyperlink => TextDocumentNodeKind.Hyperlink,
            RichImage => TextDocumentNodeKind.Image,
            RichPageNumberField => TextDocumentNodeKind.PageNumberField,
            RichFootnoteReference => TextDocumentNodeKind.FootnoteReference,
            RichFootnoteCitation => TextDocumentNodeKind.FootnoteCitation,
            RichInlineUIContainer => TextDocumentNodeKind.InlineUIContainer,
            RichSpan => TextDocumentNodeKind.Span,
            BlockUIContainer => TextDocumentNodeKind.BlockUIContainer,
            ListItem => TextDocumentNodeKind.ListItem,
            List => TextDocumentNodeKind.List,
            TableCell => TextDocumentNodeKind.TableCell,
            TableRow => TextDocumentNodeKind.TableRow,
            TableRowGroup => TextDocumentNodeKind.TableRowGroup,
            Table => TextDocumentNodeKind.Table,
            Section => TextDocumentNodeKind.Section,
            Block => TextDocumentNodeKind.Block,
            _ => TextDocumentNodeKind.Span
        };

        // A mapping may be registered after the first lookup. Use it if the version
        // changed meanwhile, then cache the result under the latest version.
        lock (s_typeToKindCacheLock)
        {
            Dictionary<Type, TextDocumentNodeKind> current = s_typeToKindCache;
            int latestVersion = TextDocumentNodeKind.ElementMapVersion;
            // A version change discards every cached entry, because an older map may hold kinds
            // that a newer mapping now overrides.
            if (s_typeToKindCacheVersion != latestVersion)
                current = [];

            // Another thread may have cached this type while this one computed the kind; the first
            // stored value wins.
            if (current.TryGetValue(runtimeType, out TextDocumentNodeKind otherKind))
                return otherKind;

            // Looks up the mapping again only if the version moved after the first lookup, so the
            // kind reflects the latest registrations.
            if (latestVersion != currentVersion
                && TextDocumentNodeKind.TryGetByElementType(runtimeType, out TextDocumentNodeKind newKind))
            {
                kind = newKind;
            }

            // Build a new map rather than mutating s_typeToKindCache in place. Readers load
            // both the map and version without holding s_typeToKindCacheLock, so in-place
            // mutation could let them observe a half-built map or a torn Dictionary instance.
            Dictionary<Type, TextDocumentNodeKind> newMap = new(current) { [runtimeType] = kind };

            // The map is published before the version, so a reader that sees the new version also
            // sees the matching map.
            Volatile.Write(ref s_typeToKindCache, newMap);
            Volatile.Write(ref s_typeToKindCacheVersion, latestVersion);
        }

        return kind;
    }

    /// <summary>
    /// Creates the root node for <paramref name="rootElement"/>, a document on it,
    /// and inserts the root element into that document.
    /// </summary>
    internal static TextDocument CreateDocument(RichTextElement rootElement)
    {
        // The root node gets an empty span; its length comes from inserting the element into the
        // document.
        TextNode node = CreateFromElement(rootElement, TextSpan.Zero);

        var document = new TextDocument(node);
        document.InsertElement(node, rootElement);
        return document;
    }

    /// <summary>
    /// Alias for <c>CreateDocument(RichTextElement)</c>.
    /// </summary>
    internal static TextDocument CreateDocumentFor(RichTextElement element)
    {
        return CreateDocument(element);
    }
}
