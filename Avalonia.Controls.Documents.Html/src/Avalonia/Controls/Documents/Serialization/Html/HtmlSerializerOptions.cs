namespace Avalonia.Controls.Documents.Serialization.Html;

using System.Collections.Frozen;

/// <summary>
/// Configuration options for HTML deserialization.
/// </summary>
public sealed class HtmlSerializerOptions
{
    /// <summary>
    /// Gets or sets a value indicating whether unknown/unhandled tags
    /// should have their inner text content preserved in the output.
    /// When <see langword="true"/>, text inside unrecognized tags is still emitted.
    /// When <see langword="false"/>, unrecognized tag content is entirely dropped.
    /// Default is <see langword="true"/>.
    /// </summary>
    public bool PreserveUnknownTagContent { get; init; } = true;

    /// <summary>
    /// Gets or sets the document-level serializer options.
    /// </summary>
    public DocumentSerializerOptions Document { get; init; } = new();

    /// <summary>
    /// Gets or sets the base font size.
    /// Default is 14.0.
    /// </summary>
    public double BaseFontSize { get; init; } = 14.0;

    /// <summary>
    /// Default options instance.
    /// </summary>
    public static readonly HtmlSerializerOptions Default = new();

    /// <summary>
    /// Gets custom tag handlers indexed by tag name.
    /// </summary>
    public System.Collections.Generic.IReadOnlyDictionary<string, IHtmlTagHandler> TagHandlers { get; }

    /// <summary>
    /// Initializes a new instance of <see cref="HtmlSerializerOptions"/>
    /// with no custom tag handlers.
    /// </summary>
    public HtmlSerializerOptions()
    {
        // Shared empty frozen dictionary; no handlers means built-in handling only.
        TagHandlers = FrozenDictionary<string, IHtmlTagHandler>.Empty;
    }

    /// <summary>
    /// Initializes a new instance of <see cref="HtmlSerializerOptions"/>
    /// with custom tag handlers.
    /// </summary>
    /// <param name="tagHandlers">Tag name to handler mapping (case-insensitive).</param>
    public HtmlSerializerOptions(
        System.Collections.Generic.IReadOnlyDictionary<string, IHtmlTagHandler> tagHandlers)
    {
        if (tagHandlers == null)
            throw new System.ArgumentNullException(nameof(tagHandlers));

        // The handlers are copied into a frozen, case-insensitive map, so later changes to the
        // caller's dictionary have no effect and lookups for "P" and "p" match.
        TagHandlers = tagHandlers.ToFrozenDictionary(
            System.StringComparer.OrdinalIgnoreCase);
    }
}
