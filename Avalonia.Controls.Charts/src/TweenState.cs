/*
 * Tracks one hover animation for a single data point of one source: Begin fixes the start and
 * target progress, Interpolate moves Progress between them by an eased fraction, and Finish snaps
 * to the target. A state that ends at or below 0.001 is cleared by Reset.
 */
using System;
using System.Collections.Concurrent;

internal struct TweenState
{
    private object? source;
    private int index;
    private double progress;
    private double fromProgress;
    private double toProgress;

    public object? Source
    {
        get => source;
        private set => source = value;
    }

    public int Index
    {
        get => index;
        private set => index = value;
    }

    public double Progress
    {
        get => progress;
        private set => progress = value;
    }

    private double FromProgress
    {
        get => fromProgress;
        set => fromProgress = value;
    }

    private double ToProgress
    {
        get => toProgress;
        set => toProgress = value;
    }

    /// <summary>
    /// A source, an index of at least zero and progress above the 0.001 threshold must all hold;
    /// below that threshold the state counts as faded out.
    /// </summary>
    public bool IsActive => Source is not null && Index >= 0 && Progress > 0.001;

    public bool Matches(object source, int dataPointIndex) =>
        Source == source && Index == dataPointIndex;

    public void Begin(object source, int dataPointIndex, double initialProgress, double targetProgress)
    {
        Source = source;
        Index = dataPointIndex;
        Progress = Math.Clamp(initialProgress, 0.0, 1.0);
        FromProgress = Progress;
        ToProgress = Math.Clamp(targetProgress, 0.0, 1.0);
    }

    public void Interpolate(double eased)
    {
        if (Source is null || Index < 0)
        {
            return;
        }

        // Worked example: from 0.2 to 1.0 with eased 0.5 gives 0.2 + 0.8 × 0.5 = 0.6.
        Progress = Math.Clamp(FromProgress + (ToProgress - FromProgress) * eased, 0.0, 1.0);
    }

    public void Finish()
    {
        if (Source is null || Index < 0)
        {
            return;
        }

        Progress = Math.Clamp(ToProgress, 0.0, 1.0);
        FromProgress = Progress;
        // A finished fade-out clears the source and sets the index to -1, so Matches no longer
        // succeeds for the old point.
        if (Progress <= 0.001)
        {
            Reset();
        }
    }

    public void Reset()
    {
        Source = null;
        Index = -1;
        Progress = 0.0;
        FromProgress = 0.0;
        ToProgress = 0.0;
    }
}
