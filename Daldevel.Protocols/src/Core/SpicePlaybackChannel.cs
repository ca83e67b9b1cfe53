using System;
using System.Buffers.Binary;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Plays the guest's audio: the server starts a stream (channels, format, rate), picks its data
/// mode (raw PCM or Opus) and sends the samples, which go to the audio output.
/// </summary>
internal class SpicePlaybackChannel
{
    private readonly Spice spice;
    private IAudioOutput? audioOutput;
    private SpiceOpusCodec? opusCodec;
    private byte[]? pcmBuffer;
    private uint channels;
    private uint frequency;
    private ushort mode = Spice.SPICE_AUDIO_DATA_MODE_RAW;

    internal bool AudioEnabled { get; set; } = true;

    public SpicePlaybackChannel(Spice spice)
    {
        this.spice = spice;
    }

    private void Log(string format, params object[] args)
    {
        spice.Log(format, args);
    }

    public void ProcessMessage(ushort type, ReadOnlySpan<byte> data)
    {
        switch (type)
        {
            case 101:
                ProcessData(data);
                break;
            case 102:
                ProcessMode(data);
                break;
            case 103:
                ProcessStart(data);
                break;
            case 104:
                Log("[Playback] STOP");
                StopPlayback();
                spice.OnAudioPlaybackStopped();
                break;
            case 105:
                // VOLUME: count (uint8), then one uint16 per channel; the loudest one is applied.
                ushort volume = 0;
                for (int i = 0; data.Length > 0 && i < data[0] && 3 + i * 2 <= data.Length; i++)
                    volume = Math.Max(volume, BinaryPrimitives.ReadUInt16LittleEndian(data[(1 + i * 2)..]));
                audioOutput?.SetVolume(volume / 65535f);
                break;
            case 106:
                if (data.Length >= 1 && data[0] != 0)
                    audioOutput?.SetVolume(0);
                break;
            default:
                Log("[Playback] Message non géré: type={0}, taille={1}", type, data.Length);
                break;
        }
    }

    /// <summary>
    /// START payload: channels (uint32), format (uint16), frequency (uint32), time (uint32).
    /// </summary>
    private void ProcessStart(ReadOnlySpan<byte> data)
    {
        if (data.Length < 10)
            return;

        channels = BinaryPrimitives.ReadUInt32LittleEndian(data);
        ushort format = BinaryPrimitives.ReadUInt16LittleEndian(data[4..]);
        frequency = BinaryPrimitives.ReadUInt32LittleEndian(data[6..]);
        Log("[Playback] START : {0} canaux, format={1}, fréquence={2} Hz", channels, format, frequency);
        if (format != Spice.SPICE_AUDIO_FMT_S16)
            return;

        StopPlayback();
        if (AudioEnabled)
        {
            audioOutput = new AudioQueueOutput();
            audioOutput.Initialize((int)frequency, (int)channels, 16);
            audioOutput.Start();
        }

        if (mode == Spice.SPICE_AUDIO_DATA_MODE_OPUS)
            CreateDecoder();

        spice.OnAudioPlaybackStarted();
    }

    /// <summary>
    /// MODE payload: time (uint32), mode (uint16), codec data.
    /// </summary>
    private void ProcessMode(ReadOnlySpan<byte> data)
    {
        if (data.Length < 6)
            return;

        mode = BinaryPrimitives.ReadUInt16LittleEndian(data[4..]);
        Log("[Playback] MODE : {0}", mode);
        opusCodec?.Dispose();
        opusCodec = null;
        if (mode == Spice.SPICE_AUDIO_DATA_MODE_OPUS && frequency != 0)
            CreateDecoder();
    }

    /// <summary>
    /// DATA payload: time (uint32), then raw samples or one Opus packet.
    /// </summary>
    private void ProcessData(ReadOnlySpan<byte> data)
    {
        if (data.Length <= 4 || audioOutput == null)
            return;

        var samples = data[4..];
        if (mode == Spice.SPICE_AUDIO_DATA_MODE_OPUS)
        {
            if (opusCodec == null || pcmBuffer == null)
                return;

            int length = opusCodec.Decode(samples, pcmBuffer);
            if (length > 0)
                audioOutput.Write(pcmBuffer.AsSpan(0, length));
        }
        else
        {
            audioOutput.Write(samples);
        }
    }

    private void CreateDecoder()
    {
        opusCodec?.Dispose();
        opusCodec = new SpiceOpusCodec((int)frequency, (int)channels, isEncoder: false, isDecoder: true);
        // Room for the longest Opus frame, 120 ms.
        pcmBuffer = new byte[(int)frequency * 120 / 1000 * (int)channels * 2];
    }

    private void StopPlayback()
    {
        audioOutput?.Stop();
        audioOutput?.Dispose();
        audioOutput = null;
    }

    public void Dispose()
    {
        StopPlayback();
        opusCodec?.Dispose();
        opusCodec = null;
    }
}
