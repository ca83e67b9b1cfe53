// Stand-in for macOS's audio input queue (AudioToolbox), which doesn't exist here: there is no
// microphone to capture from, so no data is raised.

namespace Daldevel.Protocols.Core;

internal class AudioQueueInput : IAudioInput
{
    public event Action<byte[]>? DataAvailable { add { } remove { } }

    public void Initialize(int sampleRate, int channels, int bitsPerSample) { }

    public void Start() { }

    public void Stop() { }

    public void Dispose() { }
}
