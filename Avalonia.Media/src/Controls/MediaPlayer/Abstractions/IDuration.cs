using System;

namespace Avalonia.Controls.MediaPlayer.Abstractions;

public enum DurationType
{
    /// <summary>
    /// Calculates the default timeline value for animation.
    /// </summary>
    Automatic,

    /// <summary>
    /// A duration that is specified as hours, minutes, seconds and fractions of a second.
    /// </summary>
    TimeSpan,

    /// <summary>
    /// An unresolved, underspecified duration that extends forever, as long as it is repeating.
    /// </summary>
    Forever
}
/// <summary>
/// Only TimeSpanValue and DurationType can be set. HasTimeSpan and TimeSpan are read-only.
/// </summary>
public interface IDuration
{
    TimeSpan TimeSpanValue { get; set; }

    DurationType DurationType { get; set; }

    bool HasTimeSpan { get; }

    TimeSpan TimeSpan { get; }
}
