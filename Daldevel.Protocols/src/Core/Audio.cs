/*
 * Abstracts audio capture and playback: each side is set up with sample rate, channels and bit
 * depth, then started and stopped; capture raises byte arrays, playback takes byte spans and a
 * volume.
 */
using System;

namespace Daldevel.Protocols.Core;

internal interface IAudioInput : IDisposable
{
    void Initialize(int sampleRate, int channels, int bitsPerSample);
    void Start();
    void Stop();
    event Action<byte[]>? DataAvailable;
}

internal interface IAudioOutput : IDisposable
{
    void Initialize(int sampleRate, int channels, int bitsPerSample);
    void Start();
    void Stop();
    void Write(ReadOnlySpan<byte> samples);
    void SetVolume(float volume);
}
