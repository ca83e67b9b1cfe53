/*
 * Runs the SPICE record channel. It reads server messages, starts and stops local audio capture,
 * and streams the captured 16-bit PCM back either raw or as Opus frames. ProcessMessage routes
 * START to set up the capture input and codec, and routes STOP to tear them down; volume and mute
 * messages are only logged. Captured buffers arrive through the input's DataAvailable event and
 * are handled under captureLock, which StopRecording also takes before resetting codec and frame
 * state. After each start, the first non-empty buffer sends MODE and then START_MARK ahead of any
 * audio data.
 */
using System;
using System.Buffers.Binary;

namespace Daldevel.Protocols.Core;

internal class SpiceRecordChannel
{
    private readonly Spice spice;
    private bool isRecording;
    /// <summary>
    /// Tells whether MODE and START_MARK have gone out for the current capture session.
    /// </summary>
    private bool started;
    private uint channels;
    private uint frequency;
    private ushort format;
    private IAudioInput? audioInput;
    private SpiceOpusCodec? opusCodec;
    /// <summary>
    /// Holds one partial Opus frame across capture callbacks; frameBufferPosition counts the bytes
    /// already filled.
    /// </summary>
    private byte[]? frameBuffer;
    private int frameBufferPosition;
    private ushort mode = 1; // SPICE_AUDIO_DATA_MODE_RAW default; switched to OPUS for Opus-capable rates
    private readonly object captureLock = new object();

    /// <summary>
    /// When false, START is acknowledged to the server but no capture input is created.
    /// </summary>
    internal bool AudioRecordEnabled { get; set; } = true;

    public SpiceRecordChannel(Spice spice)
    {
        this.spice = spice;
    }

    private void Log(string format, params object[] args)
    {
        spice.Log(format, args);
    }

    private void LogImportant(string format, params object[] args)
    {
        spice.LogImportant(format, args);
    }

    /// <summary>
    /// Message types not listed here are logged and otherwise ignored.
    /// </summary>
    public void ProcessMessage(ushort type, ReadOnlySpan<byte> data)
    {
        switch (type)
        {
            case 101:
                ProcessStart(data);
                break;
            case 104:
                ProcessStop();
                break;
            case 105:
                ProcessVolume(data);
                break;
            case 106:
                ProcessMute(data);
                break;
            default:
                Log("[Record] Message non géré: type={0}, taille={1}", type, data.Length);
                break;
        }
    }

    private void ProcessStart(ReadOnlySpan<byte> data)
    {
        // The START payload is little-endian: uint32 channels at offset 0, uint16 format at 4 and
        // uint32 frequency at 6, which makes 10 bytes.
        if (data.Length < 10)
        {
            LogImportant("[Record] START tronqué ({0} octets)", data.Length);
            return;
        }

        channels = BinaryPrimitives.ReadUInt32LittleEndian(data);
        format = BinaryPrimitives.ReadUInt16LittleEndian(data[4..]);
        frequency = BinaryPrimitives.ReadUInt32LittleEndian(data[6..]);

        LogImportant(
            "[Record] START : {0} canaux, format={1}, fréquence={2} Hz",
            channels,
            format == Spice.SPICE_AUDIO_FMT_S16 ? "S16" : $"inconnu({format})",
            frequency
        );

        if (format != Spice.SPICE_AUDIO_FMT_S16)
        {
            LogImportant("[Record] Format audio non pris en charge: {0}", format);
            return;
        }

        // Tears down any previous input and codec, so a repeated START does not leave two captures
        // running.
        StopRecording();

        if (!AudioRecordEnabled)
        {
            Log("[Record] Capture audio désactivée côté client");
            // With no input, no DataAvailable events fire and nothing is sent, but the server is
            // still told recording started.
            isRecording = true;
            spice.OnAudioRecordStarted();
            return;
        }

        audioInput = CreateAudioInput();

        if (audioInput == null)
        {
            Log("[Record] Pas d'entrée audio disponible sur cette plateforme");
            isRecording = true;
            spice.OnAudioRecordStarted();
            return;
        }

        try
        {
            // Subscribes before Start so that buffers arriving immediately are not missed.
            audioInput.DataAvailable += OnAudioCaptured;
            audioInput.Initialize((int)frequency, (int)channels, 16);

            if (IsOpusCapable((int)frequency))
            {
                mode = Spice.SPICE_AUDIO_DATA_MODE_OPUS;
                opusCodec?.Dispose();
                opusCodec = new SpiceOpusCodec((int)frequency, (int)channels,
                    isEncoder: true, isDecoder: false);
                // One frame holds 10 ms of 16-bit samples across all channels, a length Opus
                // accepts at every rate in IsOpusCapable. At 48000 Hz stereo that is 1920 bytes.
                frameBuffer = new byte[(int)frequency / 100 * (int)channels * 2];
                frameBufferPosition = 0;
                LogImportant("[Record] Encodeur OPUS créé ({0} Hz, {1} canaux)", frequency, channels);
            }
            else
            {
                mode = Spice.SPICE_AUDIO_DATA_MODE_RAW;
                opusCodec?.Dispose();
                opusCodec = null;
                frameBuffer = null;
                frameBufferPosition = 0;
            }

            audioInput.Start();
            isRecording = true;
            started = false;

            LogImportant("[Record] Capture démarrée ({0} Hz, {1} canaux)", frequency, channels);
            spice.OnAudioRecordStarted();
        }
        catch (Exception ex)
        {
            // A failed start still reports record started to the server, with no input attached.
            LogImportant("[Record] Erreur démarrage capture: {0}", ex.Message);
            audioInput?.Dispose();
            audioInput = null;
            isRecording = true;
            spice.OnAudioRecordStarted();
        }
    }

    private void ProcessStop()
    {
        LogImportant("[Record] STOP");
        StopRecording();
        spice.OnAudioRecordStopped();
    }

    private void OnAudioCaptured(byte[] samples)
    {
        lock (captureLock)
        {
            ProcessCapturedSamples(samples);
        }
    }

    private void ProcessCapturedSamples(byte[] samples)
    {
        if (!isRecording || samples.Length == 0)
        {
            return;
        }

        // Environment.TickCount is in milliseconds, and the cast to uint turns a negative tick
        // count into a large unsigned value.
        uint timestamp = (uint)Environment.TickCount;

        if (!started)
        {
            SendMode(timestamp);
            SendStartMark(timestamp);
            started = true;
        }

        // Without a codec and frame buffer, this path falls through to raw sending.
        if (mode == Spice.SPICE_AUDIO_DATA_MODE_OPUS && opusCodec != null && frameBuffer != null)
        {
            int srcPos = 0;
            // For example, at 48000 Hz stereo a frame is 1920 bytes, so a 4096-byte buffer encodes
            // two frames and leaves 256 bytes waiting for the next callback.
            while (srcPos < samples.Length)
            {
                int copyLen = Math.Min(frameBuffer.Length - frameBufferPosition, samples.Length - srcPos);
                Buffer.BlockCopy(samples, srcPos, frameBuffer, frameBufferPosition, copyLen);
                frameBufferPosition += copyLen;
                srcPos += copyLen;

                if (frameBufferPosition == frameBuffer.Length)
                {
                    // If the encoder returns zero or less, the frame is dropped, but the position
                    // is still reset below.
                    byte[] encoded = new byte[480];
                    int encodedLen = opusCodec.Encode(frameBuffer, encoded);

                    if (encodedLen > 0)
                    {
                        // Opus and raw data share message type 101, laid out as a 4-byte timestamp
                        // followed by the payload.
                        byte[] message = new byte[4 + encodedLen];
                        BinaryPrimitives.WriteUInt32LittleEndian(message, timestamp);
                        Buffer.BlockCopy(encoded, 0, message, 4, encodedLen);
                        spice.SendRecordMessage(101, message);
                    }

                    frameBufferPosition = 0;
                }
            }

            return;
        }

        // In raw mode each captured buffer is forwarded whole, with no framing.
        byte[] data = new byte[4 + samples.Length];
        BinaryPrimitives.WriteUInt32LittleEndian(data, timestamp);
        Buffer.BlockCopy(samples, 0, data, 4, samples.Length);

        spice.SendRecordMessage(101, data);
    }

    private void SendMode(uint time)
    {
        // A MODE message of type 102 carries a uint32 time followed by a uint16 mode.
        byte[] msg = new byte[6];
        BinaryPrimitives.WriteUInt32LittleEndian(msg, time);
        BinaryPrimitives.WriteUInt16LittleEndian(msg.AsSpan(4), mode);
        spice.SendRecordMessage(102, msg);

        string modeName = mode switch
        {
            Spice.SPICE_AUDIO_DATA_MODE_RAW => "RAW",
            Spice.SPICE_AUDIO_DATA_MODE_OPUS => "OPUS",
            _ => $"inconnu({mode})"
        };

        LogImportant("[Record] MODE envoyé : {0}", modeName);
    }

    private void SendStartMark(uint time)
    {
        // A START_MARK message of type 103 carries only the time.
        byte[] msg = new byte[4];
        BinaryPrimitives.WriteUInt32LittleEndian(msg, time);
        spice.SendRecordMessage(103, msg);
        LogImportant("[Record] START_MARK envoyé (temps={0})", time);
    }

    private void ProcessVolume(ReadOnlySpan<byte> data)
    {
        if (data.Length < 1)
        {
            return;
        }

        byte numVolumes = data[0];

        // The payload is a count byte followed by that many uint16 values; a truncated payload is
        // ignored.
        if (data.Length < 1 + (numVolumes * 2))
        {
            return;
        }

        // Takes the loudest channel. For example, values 32768 and 65535 give 65535, logged as
        // 100%. A count of zero logs 0.
        ushort vol = 0;
        for (int i = 0; i < numVolumes; i++)
        {
            ushort v = BinaryPrimitives.ReadUInt16LittleEndian(data[(1 + (i * 2))..]);
            if (v > vol)
            {
                vol = v;
            }
        }

        float percentage = vol / 65535f;
        LogImportant("[Record] VOLUME : {0:P0} ({1}/{2} canaux)", percentage, vol, numVolumes);
    }

    private void ProcessMute(ReadOnlySpan<byte> data)
    {
        if (data.Length < 1)
        {
            return;
        }

        // Mute is only logged and does not pause or alter capture.
        bool muted = data[0] != 0;
        LogImportant("[Record] MUTE : {0}", muted ? "activé" : "désactivé");
    }

    private void StopRecording()
    {
        if (audioInput != null)
        {
            try
            {
                // Detaches the handler before stopping so that no further buffers reach
                // ProcessCapturedSamples. Errors are logged, and the reference is cleared either
                // way.
                audioInput.DataAvailable -= OnAudioCaptured;
                audioInput.Stop();
                audioInput.Dispose();
            }
            catch (Exception ex)
            {
                Log("[Record] Erreur arrêt capture: {0}", ex.Message);
            }

            audioInput = null;
        }

        // The lock waits for any in-flight capture callback to finish before the codec it uses is
        // disposed.
        lock (captureLock)
        {
            opusCodec?.Dispose();
            opusCodec = null;
            frameBuffer = null;
            frameBufferPosition = 0;

            isRecording = false;
            started = false;
        }
    }

    /// <summary>
    /// Only these sample rates switch the channel to Opus; any other rate is sent raw.
    /// </summary>
    private static bool IsOpusCapable(int frequency) => frequency switch
    {
        8000 or 12000 or 16000 or 24000 or 48000 => true,
        _ => false
    };

    /// <summary>
    /// Returns a new AudioQueueInput on each call.
    /// </summary>
    private static IAudioInput? CreateAudioInput()
    {
        return new AudioQueueInput();
    }

    /// <summary>
    /// Stops capture without sending the server a stopped notification.
    /// </summary>
    public void Dispose()
    {
        StopRecording();
    }
}
