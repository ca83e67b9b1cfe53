using System.Collections.Generic;

/// <summary>
/// A redacted copy of a document: the bytes before and after, and the areas blacked out, so the
/// redaction can be undone by reloading the original.
/// </summary>
internal sealed record RedactionResult(byte[] OriginalBytes, byte[] DocumentBytes, IReadOnlyList<FloatQuad> Areas);
