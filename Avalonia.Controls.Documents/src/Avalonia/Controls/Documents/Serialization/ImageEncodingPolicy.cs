namespace Avalonia.Controls.Documents.Serialization
{
    /// <summary>
    /// Whether images are re-encoded from pixels or only their existing encoded bytes are kept.
    /// </summary>
    public enum ImageEncodingPolicy
    {
        ReencodeFromPixels = 0,
        PreserveEncodedOnly = 1,

        /// <summary>Keeps encoded bytes the writer accepts and re-encodes the others.</summary>
        PreserveOrTranscode = ReencodeFromPixels,
    }
}
