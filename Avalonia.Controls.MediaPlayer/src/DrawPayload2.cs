/*
 * Carries one instruction for a drawing handler: a command, an optional frame consumer from the
 * bitmap pool, and a display rectangle. Unlike the other records here it has setters, but its
 * equality, hashing and text form are written out by hand like theirs and are marked readonly.
 * Because of the setters, changing a copy after it has been hashed changes its hash.
 */
using System;
using System.Text;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;

#nullable enable
#pragma warning disable IDE0055
#pragma warning disable IDE0046

internal struct DrawPayload2:
    System.IEquatable<DrawPayload2>
{
    public    HandlerCommand        Command { get; set; }
    public    FramePool<WriteableBitmap, Size>.IFrameConsumer? Consumer { get; set; }
    public    Rect                  DisplaySize { get; set; }

    public    DrawPayload2(
            HandlerCommand command,
            FramePool<Avalonia.Media.Imaging.WriteableBitmap, Avalonia.Size>.IFrameConsumer? consumer = null,
            Rect displaySize = default)
    {
        Command = command;
        Consumer = consumer;
        DisplaySize = displaySize;
    }

    /// <summary>
    /// Produces text such as "AvFoundationDrawPayload { HandlerCommand = ..., Consumer = ...,
    /// DisplaySize = ... }". A null consumer prints as nothing.
    /// </summary>
    public readonly override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("AvFoundationDrawPayload");
        builder.Append(' ');
        builder.Append("{ ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    private readonly bool PrintMembers(StringBuilder builder)
    {
        builder.Append($"{nameof(HandlerCommand)} = ");
        builder.Append(Command.ToString());
        builder.Append(", ");
        builder.Append($"{nameof(Consumer)} = ");
        builder.Append(Consumer);
        builder.Append(", ");
        builder.Append($"{nameof(DisplaySize)} = ");
        builder.Append(DisplaySize.ToString());
        return true;
    }

    public static bool operator !=(DrawPayload2 left, DrawPayload2 right)
    {
        return !(left == right);
    }
    public static bool operator ==(DrawPayload2 left, DrawPayload2 right)
    {
        return left.Equals(right);
    }

    public readonly override int GetHashCode()
    {
        var hashCode = Command.GetHashCode();
        // A null consumer adds 0. Otherwise the hash comes from the consumer's own GetHashCode.
        hashCode = hashCode * -1521134295 + (Consumer?.GetHashCode() ?? 0);
        hashCode = hashCode * -1521134295 + DisplaySize.GetHashCode();
        return hashCode;
    }

    public readonly override bool Equals(object? obj)
    {
        return obj is DrawPayload2 other && Equals(other);
    }

    public readonly bool Equals(DrawPayload2 other)
    {
        // Consumers are compared with object.Equals, which is reference identity unless the
        // consumer type overrides Equals.
        return Command.Equals(other.Command) && object.Equals(Consumer, other.Consumer) && DisplaySize.Equals(other.DisplaySize);
    }

    /// <summary>
    /// The first out parameter is named after the command's type, so a positional pattern reads
    /// (HandlerCommand, Consumer, DisplaySize).
    /// </summary>
    public readonly void Deconstruct(out HandlerCommand HandlerCommand, out FramePool<Avalonia.Media.Imaging.WriteableBitmap, Avalonia.Size>.IFrameConsumer? Consumer, out Rect DisplaySize)
    {
        HandlerCommand = this.Command;
        Consumer = this.Consumer;
        DisplaySize = this.DisplaySize;
    }
}
