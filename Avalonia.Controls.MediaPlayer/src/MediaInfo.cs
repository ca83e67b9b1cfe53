/*
 * Describes prepared media: whether there is video and at what size, the duration and whether
 * seeking is possible. Decoder.ReadInfo builds it and hands it out through the preparation task.
 * It is a read-only value with hand-written equality, hashing, deconstruction and text form that
 * all cover the four properties in order.
 */
using System;
using System.Text;

#nullable enable
#pragma warning disable IDE0055
#pragma warning disable IDE0046

internal readonly struct MediaInfo:
    System.IEquatable<MediaInfo>
{
    public    bool                  HasVideo { get; init; }
    /// <summary>
    /// Null when HasVideo is false, as ReadInfo builds it.
    /// </summary>
    public    Avalonia.Size?        VideoSize { get; init; }
    /// <summary>
    /// Stored in native time form. Decoder converts it to seconds for PumpFrame's HasDuration.
    /// </summary>
    public    CmTime?               Duration { get; init; }
    public    bool                  IsSeekable { get; init; }

    public    MediaInfo(
            bool hasVideo,
            Avalonia.Size? videoSize,
            CmTime? duration,
            bool isSeekable)
    {
        HasVideo = hasVideo;
        VideoSize = videoSize;
        Duration = duration;
        IsSeekable = isSeekable;
    }

    /// <summary>
    /// Null nullable members print as empty text. For audio-only media this gives "VideoSize = ,"
    /// in the output.
    /// </summary>
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("AvFoundationPreparedInfo");
        builder.Append(' ');
        builder.Append("{ ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append($"{nameof(HasVideo)} = ");
        builder.Append(HasVideo.ToString());
        builder.Append(", ");
        builder.Append($"{nameof(VideoSize)} = ");
        builder.Append(VideoSize.ToString());
        builder.Append(", ");
        builder.Append($"{nameof(Duration)} = ");
        builder.Append(Duration.ToString());
        builder.Append(", ");
        builder.Append($"{nameof(IsSeekable)} = ");
        builder.Append(IsSeekable.ToString());
        return true;
    }

    public static bool operator !=(MediaInfo left, MediaInfo right)
    {
        return !(left == right);
    }
    public static bool operator ==(MediaInfo left, MediaInfo right)
    {
        return left.Equals(right);
    }

    /// <summary>
    /// Each step multiplies the running value by the same constant and adds the next property's
    /// hash. A null VideoSize or Duration contributes 0.
    /// </summary>
    public override int GetHashCode()
    {
        var hashCode = HasVideo.GetHashCode();
        hashCode = hashCode * -1521134295 + VideoSize.GetHashCode();
        hashCode = hashCode * -1521134295 + Duration.GetHashCode();
        hashCode = hashCode * -1521134295 + IsSeekable.GetHashCode();
        return hashCode;
    }

    public override bool Equals(object? obj)
    {
        return obj is MediaInfo other && Equals(other);
    }

    public bool Equals(MediaInfo other)
    {
        // Nullable Equals treats two nulls as equal and compares values only when both are
        // present.
        return HasVideo.Equals(other.HasVideo) && VideoSize.Equals(other.VideoSize) && Duration.Equals(other.Duration) && IsSeekable.Equals(other.IsSeekable);
    }

    public void Deconstruct(out bool HasVideo, out Avalonia.Size? VideoSize, out CmTime? Duration, out bool IsSeekable)
    {
        HasVideo = this.HasVideo;
        VideoSize = this.VideoSize;
        Duration = this.Duration;
        IsSeekable = this.IsSeekable;
    }
}
