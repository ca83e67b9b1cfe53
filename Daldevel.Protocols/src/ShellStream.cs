/*
 * Turns the byte stream of a shell channel into text that can be consumed by pattern or by line.
 * ReadDataAsync decodes UTF-8 from the channel into the shared text buffer. ExpectAsync and
 * ReadLineAsync take text off its front, reading more only when they cannot finish, so mixed calls
 * see one common buffer. Lines end at '\r', and a flag drops a '\n' that follows even if it
 * arrives in a later read. The synchronous wrappers block on the async methods under a millisecond
 * timeout and turn cancellation or end of channel into null.
 */
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols;

public class ShellStream
{
    private readonly Stream channel;
    /// <summary>
    /// Holds raw bytes the decoder did not consume; when it reports zero bytes used, the rest stays
    /// at the front for the next read to complete.
    /// </summary>
    private readonly WorkBuffer buffer = new WorkBuffer(100);
    private readonly StringBuilder data = new StringBuilder();

    /// <summary>
    /// Set after a line ends at '\r' so that a following '\n' is skipped, making CRLF produce one
    /// line; cleared at the next consumer's first look at the text.
    /// </summary>
    private bool doRemoveNL;
    private bool channelEnded;

    public ShellStream( Stream sessionChannel )
    {
        channel = sessionChannel;
    }

    /// <summary>
    /// Returns null on timeout or when the channel has ended; text read so far stays buffered.
    /// </summary>
    public string? Expect( Regex regex, int timeout )
    {
        using var source = new CancellationTokenSource(timeout);
        try
        {
            return ExpectAsync(regex, source.Token).GetAwaiter().GetResult();
        }
        catch (OperationCanceledException)
        {
            return null;
        }
        catch (EndOfStreamException)
        {
            return null;
        }
    }

    public async Task<string> ExpectAsync(Regex regex, CancellationToken token = default)
    {
        // Loops until a match; if the channel has ended, EndOfStreamException is thrown.
        while( true )
        {
            if( data.Length == 0 )
            {
                await ReadMoreAsync(token);
                continue;
            }

            if( doRemoveNL )
            {
                if( data[0] == '\n' )
                    data.Remove( 0, 1 );

                doRemoveNL = false;
            }

            // The pattern is re-run on the whole buffered text after every read. Example: text
            // "abc$ x" with pattern "\$ " returns "abc$ " and leaves "x".
            var match = regex.Match(data.ToString() ?? string.Empty);
            if( !match.Success )
            {
                await ReadMoreAsync(token);
                continue;
            }

            var index = match.Index + match.Length;

            var line = data.ToString( 0, index );
            data.Remove( 0, index );

            return line;
        }
    }

    public string? ReadLine( int timeout )
    {
        using var source = new CancellationTokenSource(timeout);
        try
        {
            return ReadLineAsync(source.Token).GetAwaiter().GetResult();
        }
        catch (OperationCanceledException)
        {
            return null;
        }
        catch (EndOfStreamException)
        {
            return null;
        }
    }

    public async Task ReadDataAsync( CancellationToken token = default )
    {
        var mem = buffer.AvailableMemory();
        var len = await channel.ReadAsync( mem, token );
        // A zero-byte read means the channel closed; ReadMoreAsync turns this into
        // EndOfStreamException.
        if( len == 0 )
        {
            channelEnded = true;
            return;
        }

        buffer.AvailableCommit( len );

        var frontPos = 0;
        var remaining = buffer.Size;

        while( remaining > 0 )
        {
            var unicode = Unicode.Utf8ToCodepointSafe(buffer.AsSpan(frontPos), out var used);
            if (used == 0)
                break;

            // ConvertFromUtf32 yields a surrogate pair for code points above U+FFFF, so one
            // decoded unit may add two chars.
            data.Append(char.ConvertFromUtf32(unicode));
            frontPos += used;
            remaining -= used;
        }

        buffer.Delete(0, frontPos);
    }

    public async Task<string> ReadLineAsync( CancellationToken token = default )
    {
        // Kept across reads so the scan resumes where the previous pass stopped instead of
        // rescanning text already checked.
        var index = 0;

        while( true )
        {
            if( data.Length == 0 )
            {
                await ReadMoreAsync( token );
                continue;
            }

            if( doRemoveNL )
            {
                if( data[0] == '\n' )
                    data.Remove( 0, 1 );

                doRemoveNL = false;
            }

            for( ; index < data.Length; index++ )
            {
                if( data[ index ] != '\r' )
                    continue;

                // The '\r' is dropped from the line. For "ls\r\nfoo" this returns "ls" and leaves
                // "\nfoo"; the next call then removes the '\n'.
                var line = data.ToString( 0, index );
                data.Remove( 0, index + 1 );
                doRemoveNL = true;

                return line;
            }

            await ReadMoreAsync( token );
        }
    }

    private async Task ReadMoreAsync( CancellationToken token )
    {
        await ReadDataAsync( token );
        if( channelEnded )
            throw new EndOfStreamException();
    }

    public void WriteLine( string line )
    {
        WriteLineAsync(line).GetAwaiter().GetResult();
    }

    public async Task WriteLineAsync( string line )
    {
        // Terminates with '\r' alone, the same character ReadLineAsync splits on.
        var utf8 = Encoding.UTF8.GetBytes(line + "\r");
        await channel.WriteAsync( utf8 );
    }
}
