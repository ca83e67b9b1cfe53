// Stand-in for Vortice.MediaFoundation's media engine classes (MediaFactory, IMFMediaEngine, IMFMediaEngineEx,
// the class factory, attributes, DXGI device manager, time ranges and byte stream): the members the Windows
// media backend calls. Media Foundation can't run here, so every call fails as unsupported.
using SharpGen.Runtime;
using Vortice.DXGI;
using Vortice.Mathematics;
using Vortice.Multimedia;

namespace Vortice.MediaFoundation;

internal static class Unsupported
{
    public static PlatformNotSupportedException Error() =>
        new("Media Foundation is not available: Vortice.MediaFoundation is a stand-in in this build.");
}

/// <summary>The engine's notification callback: the event and its two parameters.</summary>
public delegate void MediaEngineNotifyDelegate(MediaEngineEvent mediaEvent, nuint param1, int param2);

public static class MediaFactory
{
    public static Result MFStartup(bool useLightVersion = false) => throw Unsupported.Error();
    public static IMFDXGIDeviceManager MFCreateDXGIDeviceManager() => throw Unsupported.Error();
    public static IMFAttributes MFCreateAttributes(int initialSize) => throw Unsupported.Error();
}

public class IMFDXGIDeviceManager(nint nativePtr) : ComObject(nativePtr)
{
    public Result ResetDevice(ComObject device) => throw Unsupported.Error();
}

public class IMFAttributes(nint nativePtr) : ComObject(nativePtr)
{
    public AudioStreamCategory AudioCategory { set => throw Unsupported.Error(); }
    public Format VideoOutputFormat { set => throw Unsupported.Error(); }
    public IMFDXGIDeviceManager DxgiManager { set => throw Unsupported.Error(); }
}

public class IMFMediaEngineClassFactory : ComObject
{
    public IMFMediaEngineClassFactory() : base(0) => throw Unsupported.Error();

    public IMFMediaEngine CreateInstance(MediaEngineCreateFlags flags, IMFAttributes attributes, MediaEngineNotifyDelegate notify) =>
        throw Unsupported.Error();
}

public class IMFMediaTimeRange(nint nativePtr) : ComObject(nativePtr)
{
    public int Length => throw Unsupported.Error();
    public double GetStart(int index) => throw Unsupported.Error();
    public double GetEnd(int index) => throw Unsupported.Error();
}

public class IMFMediaEngine(nint nativePtr) : ComObject(nativePtr)
{
    public double CurrentTime { get => throw Unsupported.Error(); set => throw Unsupported.Error(); }
    public double Duration => throw Unsupported.Error();
    public double Volume { get => throw Unsupported.Error(); set => throw Unsupported.Error(); }
    public double PlaybackRate { get => throw Unsupported.Error(); set => throw Unsupported.Error(); }
    public bool Loop { get => throw Unsupported.Error(); set => throw Unsupported.Error(); }
    public bool Muted { get => throw Unsupported.Error(); set => throw Unsupported.Error(); }
    public bool AutoPlay { get => throw Unsupported.Error(); set => throw Unsupported.Error(); }
    public SizeI NativeVideoSize => throw Unsupported.Error();
    public IMFMediaTimeRange Seekable => throw Unsupported.Error();
    public IMFMediaTimeRange Buffered => throw Unsupported.Error();

    public bool HasVideo() => throw Unsupported.Error();
    public void SetSource(string url) => throw Unsupported.Error();
    public void Load() => throw Unsupported.Error();
    public void Play() => throw Unsupported.Error();
    public void Pause() => throw Unsupported.Error();
    public void Shutdown() => throw Unsupported.Error();
    public Result OnVideoStreamTick_(out long presentationTime) => throw Unsupported.Error();
    public void TransferVideoFrame(ComObject destinationSurface, Rect? sourceRect, RectI destinationRect, Color4? borderColor) =>
        throw Unsupported.Error();
}

public class IMFMediaEngineEx(nint nativePtr) : IMFMediaEngine(nativePtr)
{
    public MediaEngineStatisticValue GetStatistics(MediaEngineStatistic statistic) => throw Unsupported.Error();
    public void SetSourceFromByteStream(MFByteStream byteStream, string url) => throw Unsupported.Error();
    public void FrameStep(bool forward) => throw Unsupported.Error();
}

/// <summary>A statistic as the engine reports it: a boxed number of the statistic's own type.</summary>
public readonly record struct MediaEngineStatisticValue(object Value);

public class MFByteStream : ComObject
{
    public MFByteStream(Stream sourceStream, bool leaveOpen) : base(0) => throw Unsupported.Error();
}
