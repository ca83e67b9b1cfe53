namespace Daldevel.AuthBroker.Sdk;

/// <summary>
/// Parent-side half of the nonce prefix the broker puts in front of the messages it
/// posts to the parent. On every inbound message, attempt <see cref="TryUnwrap"/> with
/// the request's nonce; on success, hand the payload to your JSON dispatcher.
/// </summary>
public static class AuthBrokerWebMessage
{
    /// <summary>
    /// Separator between the nonce prefix and the JSON body. The split is made on its
    /// first occurrence.
    /// </summary>
    public const char NonceSeparator = '|';

    /// <summary>
    /// Strips a nonce prefix from <paramref name="body"/> and returns true when the
    /// stripped prefix matches <paramref name="expectedNonce"/>.
    ///
    /// A <c>false</c> result only means the body did not carry the expected prefix; the
    /// caller decides how to react.
    /// </summary>
    public static bool TryUnwrap(string expectedNonce, string body, out string payload)
    {
        // payload is always assigned, empty on every false return.
        payload = string.Empty;
        if (string.IsNullOrEmpty(expectedNonce))
        {
            return false;
        }

        if (string.IsNullOrEmpty(body))
        {
            return false;
        }

        // The split is made on the first separator, so the payload may itself contain '|'. With
        // nonce "ab12", the body "ab12|{...}" splits at 4 and matches the length.
        var split = body.IndexOf(NonceSeparator);
        if (split != expectedNonce.Length)
        {
            // If the prefix length does not match the expected nonce length, the body
            // is not ours and we do not even need to compare.
            return false;
        }

        // A length mismatch returns early; only equal-length prefixes reach this comparison.
        var prefix = body.AsSpan(0, split);
        if (!prefix.SequenceEqual(expectedNonce.AsSpan()))
        {
            return false;
        }

        // Everything after the separator, which may be empty.
        payload = body[(split + 1)..];
        return true;
    }
}
