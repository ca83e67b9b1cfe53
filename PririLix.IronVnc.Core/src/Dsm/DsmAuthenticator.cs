/*
 * Runs a challenge–response handshake driven by a DsmPlugin over a DsmStream. Each round reads a
 * length-prefixed challenge and a flag byte, then asks the plugin to accept the challenge,
 * installing the password after a first rejection. It then writes the plugin's length-prefixed
 * response, marks the handshake complete and, depending on the flag, sends the password as well.
 * Rounds repeat while the plugin says it expects another challenge. Every integer on the wire is
 * 16-bit little-endian, and short reads are looped until complete.
 */
using System.Buffers.Binary;
using System.Text;

namespace PririLix.IronVnc.Core.Dsm;

internal static class DsmAuthenticator
{
    /// <summary>
    /// Upper bound on HandleChallenge calls for one challenge; the fourth rejection ends
    /// authentication.
    /// </summary>
    private const int MaxChallengeAttempts = 4;

    public static async Task AuthenticateAsync(
        DsmStream stream,
        DsmPlugin plugin,
        string? password,
        CancellationToken cancellationToken)
    {
        // Latin-1 gives one byte per character; a null or empty password becomes an empty array,
        // which also disables the password retry below.
        var passwordBytes = string.IsNullOrEmpty(password)
            ? Array.Empty<byte>()
            : Encoding.Latin1.GetBytes(password);

        // Starts with no password installed, so the first HandleChallenge call of each
        // authentication is passwordless.
        plugin.SetPasswordData(ReadOnlySpan<byte>.Empty);

        int sequenceNumber = 0;
        bool expectChallenge;
        bool triedPassword = false;
        do
        {
            // Each round's frame is a 2-byte little-endian length, that many challenge bytes, then
            // one flag byte.
            ushort challengeLength = await ReadUInt16LittleEndianAsync(stream, cancellationToken).ConfigureAwait(false);
            var challenge = await ReadExactAsync(stream, challengeLength, cancellationToken).ConfigureAwait(false);
            var flagByte = await ReadExactAsync(stream, 1, cancellationToken).ConfigureAwait(false);
            var passphraseUsed = flagByte[0];

            int attempt = 0;
            while (true)
            {
                // Re-evaluates the same challenge, and only the password installed between
                // attempts changes. Example with a password: attempt 1 fails, the password is
                // installed, and attempt 2 succeeds. With an empty password every attempt uses the
                // same empty data, so a plugin that keeps rejecting reaches the exception after
                // four calls.
                var (passwordOk, _) = plugin.HandleChallenge(challenge, sequenceNumber);
                if (passwordOk)
                    break;

                // The password is installed at most once across all rounds; later rounds keep
                // whatever was set.
                if (!triedPassword && passwordBytes.Length > 0)
                {
                    plugin.SetPasswordData(passwordBytes);
                    triedPassword = true;
                }

                if (++attempt >= MaxChallengeAttempts)
                {
                    var reason = plugin.LastErrorMessage();
                    var suffix = string.IsNullOrEmpty(reason) ? string.Empty : $" (plugin: {reason})";
                    throw new InvalidOperationException(
                        $"DSM plugin authentication failed: the plugin rejected the credentials{suffix}.");
                }
            }

            // The response is written even when it is empty, as a zero length with no body.
            var (response, expectChallengeAgain) = plugin.GetResponse(sequenceNumber);
            expectChallenge = expectChallengeAgain;

            await WriteUInt16LittleEndianAsync(stream, (ushort)response.Length, cancellationToken).ConfigureAwait(false);
            if (response.Length > 0)
                await stream.WriteAsync(response, cancellationToken).ConfigureAwait(false);

            // Called once per round, after that round's response has been written.
            plugin.SetHandshakeComplete();

            // For any flag value except 2, the password follows as another length-prefixed block;
            // an empty password is sent as length 0 with no body.
            if (passphraseUsed != 2)
            {
                await WriteUInt16LittleEndianAsync(stream, (ushort)passwordBytes.Length, cancellationToken).ConfigureAwait(false);
                if (passwordBytes.Length > 0)
                    await stream.WriteAsync(passwordBytes, cancellationToken).ConfigureAwait(false);
            }

            // The sequence number tells HandleChallenge and GetResponse which round they belong
            // to, starting at 0.
            sequenceNumber++;
        }
        while (expectChallenge);
    }

    private static async Task<ushort> ReadUInt16LittleEndianAsync(Stream stream, CancellationToken cancellationToken)
    {
        var bytes = await ReadExactAsync(stream, 2, cancellationToken).ConfigureAwait(false);
        return BinaryPrimitives.ReadUInt16LittleEndian(bytes);
    }

    private static async Task WriteUInt16LittleEndianAsync(Stream stream, ushort value, CancellationToken cancellationToken)
    {
        var bytes = new byte[2];
        BinaryPrimitives.WriteUInt16LittleEndian(bytes, value);
        await stream.WriteAsync(bytes, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Loops because ReadAsync may return fewer bytes than requested; a zero-byte read means the
    /// peer closed and fails the handshake. A count of 0 returns an empty array without reading.
    /// </summary>
    private static async Task<byte[]> ReadExactAsync(Stream stream, int count, CancellationToken cancellationToken)
    {
        var buffer = count == 0 ? Array.Empty<byte>() : new byte[count];
        int total = 0;
        while (total < count)
        {
            int read = await stream.ReadAsync(buffer.AsMemory(total, count - total), cancellationToken).ConfigureAwait(false);
            if (read == 0)
                throw new EndOfStreamException("The connection closed during DSM plugin authentication.");
            total += read;
        }

        return buffer;
    }
}
