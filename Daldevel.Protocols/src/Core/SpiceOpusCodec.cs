using System.Runtime.InteropServices;
using Concentus;
using Concentus.Enums;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Opus encoder and decoder of the SPICE audio channels, over 16-bit interleaved PCM.
/// </summary>
internal class SpiceOpusCodec : IDisposable
{
    private readonly int channels;
    private IOpusEncoder? encoder;
    private IOpusDecoder? decoder;

    public SpiceOpusCodec(int frequency, int channels, bool isEncoder, bool isDecoder)
    {
        this.channels = channels;
        if (isEncoder)
            encoder = OpusCodecFactory.CreateEncoder(frequency, channels, OpusApplication.OPUS_APPLICATION_AUDIO);
        if (isDecoder)
            decoder = OpusCodecFactory.CreateDecoder(frequency, channels);
    }

    /// <summary>
    /// Encodes one frame of PCM (its length sets the frame size); returns the packet length.
    /// </summary>
    public int Encode(byte[] pcm, byte[] output)
    {
        ReadOnlySpan<short> samples = MemoryMarshal.Cast<byte, short>(pcm);
        return encoder!.Encode(samples, samples.Length / channels, output, output.Length);
    }

    /// <summary>
    /// Decodes one packet into PCM; returns the number of bytes written.
    /// </summary>
    public int Decode(ReadOnlySpan<byte> packet, byte[] pcm)
    {
        Span<short> samples = MemoryMarshal.Cast<byte, short>(pcm.AsSpan());
        return decoder!.Decode(packet, samples, samples.Length / channels, false) * channels * 2;
    }

    public void Dispose()
    {
        encoder = null;
        decoder = null;
    }
}
