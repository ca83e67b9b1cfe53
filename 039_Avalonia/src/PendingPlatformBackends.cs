using System;
using Avalonia.Media;

// Not compiling yet: the macOS backend (MediaPlayerBackend.cs and the AVFoundation interop) and the
// Windows backend (MediaFoundationPlayer.cs, Direct3D and Vulkan interop) are out of the build, as the
// csproj and README say. MediaPlayer names both classes in its platform choice, so until their files
// compile these two declarations stand in for them and refuse to start. Delete this file then.
internal sealed class MediaPlayerBackend() : PendingPlatformBackend("The macOS media backend is not in this build.");

internal sealed class MediaFoundationPlayer() : PendingPlatformBackend("The Windows media backend is not in this build.");

internal abstract class PendingPlatformBackend : MediaBackend<PlayerOperation>
{
    protected PendingPlatformBackend(string message) => throw new PlatformNotSupportedException(message);

    public override event EventHandler<NaturalSizeChangedEventArgs>? NaturalSizeChanged;
    public override MediaStatistics Statistics => null;
    public override MediaSource? Source => null;
    public override TimeSpan? Duration => null;
    public override bool IsSeekable => false;
    public override bool IsBuffering => false;
    public override double? BufferProgress => null;
    public override bool HasVideo => false;
    public override double Volume { get; set; }
    public override bool IsMuted { get; set; }
    public override bool IsLoopingEnabled { get; set; }
    protected override PlayerOperation CreateRenderer(Action resume, Action suspend) => new(resume, suspend);
    protected override PlayerOperation CreateExplicitRenderer() => new();
}
