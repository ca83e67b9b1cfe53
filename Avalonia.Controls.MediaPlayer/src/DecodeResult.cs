/*
 * Holds the outcome of one frame pump in Decoder.PumpFrame: the playback position reached, whether
 * a frame was written, whether playback is running and whether a duration is known. It is a
 * read-only value with hand-written equality, hashing, deconstruction and text form, and each of
 * these covers all four properties in the same order.
 */
using System;
using System.Text;

#nullable enable
#pragma warning disable IDE0055
#pragma warning disable IDE0046

/// <summary>
/// default(DecodeResult) has a zero position and all flags false. PumpFrame returns it when no
/// player or output exists.
/// </summary>
internal readonly struct DecodeResult:
    System.IEquatable<DecodeResult>
{
    public    TimeSpan              Position { get; init; }
    public    bool                  WroteFrame { get; init; }
    public    bool                  IsPlaying { get; init; }
    public    bool                  HasDuration { get; init; }

    public    DecodeResult(
            TimeSpan position,
            bool   wroteFrame,
            bool   isPlaying,
            bool   hasDuration)
    {
        Position = position;
        WroteFrame = wroteFrame;
        IsPlaying = isPlaying;
        HasDuration = hasDuration;
    }

    /// <summary>
    /// Produces text such as "PumpResult { Position = 00:00:01.5000000, WroteFrame = True,
    /// IsPlaying = True, HasDuration = False }".
    /// </summary>
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("PumpResult");
        builder.Append(' ');
        builder.Append("{ ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    /// <summary>
    /// Returns true, so ToString puts a space before the closing brace.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append($"{nameof(Position)} = ");
        builder.Append(Position.ToString());
        builder.Append(", ");
        builder.Append($"{nameof(WroteFrame)} = ");
        builder.Append(WroteFrame.ToString());
        builder.Append(", ");
        builder.Append($"{nameof(IsPlaying)} = ");
        builder.Append(IsPlaying.ToString());
        builder.Append(", ");
        builder.Append($"{nameof(HasDuration)} = ");
        builder.Append(HasDuration.ToString());
        return true;
    }

    public static bool operator !=(DecodeResult left, DecodeResult right)
    {
        return !(left == right);
    }
    public static bool operator ==(DecodeResult left, DecodeResult right)
    {
        return left.Equals(right);
    }

    /// <summary>
    /// Each step multiplies the running value by the same constant and adds the next property's
    /// hash. Because of this, property order affects the result, and equal values give equal
    /// hashes.
    /// </summary>
    public override int GetHashCode()
    {
        var hashCode = Position.GetHashCode();
        hashCode = hashCode * -1521134295 + WroteFrame.GetHashCode();
        hashCode = hashCode * -1521134295 + IsPlaying.GetHashCode();
        hashCode = hashCode * -1521134295 + HasDuration.GetHashCode();
        return hashCode;
    }

    public override bool Equals(object? obj)
    {
        return obj is DecodeResult other && Equals(other);
    }

    public bool Equals(DecodeResult other)
    {
        return Position.Equals(other.Position) && WroteFrame.Equals(other.WroteFrame) && IsPlaying.Equals(other.IsPlaying) && HasDuration.Equals(other.HasDuration);
    }

    /// <summary>
    /// Supports positional patterns such as var (position, wrote, playing, hasDuration) = result.
    /// </summary>
    public void Deconstruct(out TimeSpan Position, out bool WroteFrame, out bool IsPlaying, out bool HasDuration)
    {
        Position = this.Position;
        WroteFrame = this.WroteFrame;
        IsPlaying = this.IsPlaying;
        HasDuration = this.HasDuration;
    }
}
