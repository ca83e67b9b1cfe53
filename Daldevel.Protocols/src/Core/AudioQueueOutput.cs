// Stand-in for macOS's audio output queue (AudioToolbox), which doesn't exist here: there is no
// speaker to play to, so the samples it is given are dropped.

namespace Daldevel.Protocols.Core;

internal class AudioQueueOutput : IAudioOutput
{
    public void Initialize(int sampleRate, int channels, int bitsPerSample) { }

    public void Start() { }

    public void Stop() { }

    public void Write(ReadOnlySpan<byte> samples) { }

    public void SetVolume(float volume) { }

    public void Dispose() { }
}
