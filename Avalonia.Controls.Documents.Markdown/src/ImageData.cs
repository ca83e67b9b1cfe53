/// <summary>
/// Immutable image reference with URL, optional title and alt text.
/// </summary>
internal sealed record ImageData(string Url, string? Title, string Alt)
{
}
