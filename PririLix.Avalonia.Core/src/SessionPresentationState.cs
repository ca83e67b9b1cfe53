namespace PririLix.Avalonia.Core;

/// <summary>The presentation state selected by the host view.</summary>
/// <param name="ScaleMode">The configured scale mode.</param>
/// <param name="ZoomFactor">The effective zoom factor used by native scaling.</param>
/// <param name="StretchZoomHorizontal">The optional horizontal stretch zoom multiplier.</param>
/// <param name="StretchZoomVertical">The optional vertical stretch zoom multiplier.</param>
public sealed record SessionPresentationState(
    ScaleMode ScaleMode,
    double ZoomFactor,
    double? StretchZoomHorizontal,
    double? StretchZoomVertical);

/// <summary>A snapshot of render counters.</summary>
/// <param name="ProducedFrames">Frames produced by the session.</param>
/// <param name="PresentedFrames">Frames submitted to the control.</param>
/// <param name="PresentTicks">Total UI presentation ticks.</param>
public readonly record struct SessionRenderStats(
    long ProducedFrames,
    long PresentedFrames,
    long PresentTicks);
