namespace Avalonia.Controls.Documents.Serialization.Rtf;

/// <summary>
/// Base record for RTF-specific metadata that can be attached to nodes.
/// Used for preserving unknown control words during round-trip conversion.
/// </summary>
internal abstract record RtfNodeMetadata {
    /// <summary>
    /// Unknown/unsupported RTF control words that were in the same group as this node.
    /// </summary>
    public string? UnknownControlWords { get; init; }
}
