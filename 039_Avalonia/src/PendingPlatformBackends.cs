using System;
using Avalonia.Media;

// Not compiling yet: the Windows backend (MediaFoundationPlayer.cs, Direct3D and Vulkan interop) is out
// of the build, as the csproj and README say. MediaPlayer names the class in its platform choice, so until
// its files compile this declaration stands in for it and refuses to start. Delete this file then.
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
