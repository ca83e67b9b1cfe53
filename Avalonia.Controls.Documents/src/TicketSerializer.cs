/*
 * Converts tickets to and from a binary layout: an int32 format version, length-prefixed strings,
 * then int64 Unix-second timestamps where -1 means none. Each Read method must consume fields in
 * the same order its Write counterpart emits them, or later fields are misread. Neither reader nor
 * writer is disposed, so the caller keeps ownership of the stream.
 */
#nullable enable

using System;
using System.IO;
using CynoNor.Licensing;

/// <summary>
/// Reads and writes tickets in a versioned binary format.
/// </summary>
internal static class TicketSerializer
{
    private const int FormatVersion = 1;

    public static AppTicket ReadAppTicket(Stream stream)
    {
        var reader = new BinaryReader(stream);
        // Any version other than 1 throws before a single field is read.
        if (reader.ReadInt32() != FormatVersion)
            throw new LicenseException(Strings.t);

        return new AppTicket
        {
            a = reader.ReadString(),
            b = reader.ReadString(),
            c = reader.ReadString(),
            d = ReadTimestamp(reader),
            e = ReadTimestamp(reader),
        };
    }

    public static void WriteAppTicket(AppTicket ticket, Stream stream)
    {
        var writer = new BinaryWriter(stream);
        writer.Write(FormatVersion);
        // Null strings are written as empty, so they read back as empty strings rather than null.
        writer.Write(ticket.a ?? "");
        writer.Write(ticket.b ?? "");
        writer.Write(ticket.c ?? "");
        WriteTimestamp(writer, ticket.d);
        WriteTimestamp(writer, ticket.e);
        // Flush pushes any buffered bytes into the stream, since the writer is never disposed.
        writer.Flush();
    }

    public static LibraryTicket ReadLibraryTicket(Stream stream)
    {
        var reader = new BinaryReader(stream);
        if (reader.ReadInt32() != FormatVersion)
            throw new LicenseException(Strings.t);

        return new LibraryTicket
        {
            LibraryId = reader.ReadString(),
            Title = reader.ReadString(),
            IssuedAt = ReadTimestamp(reader),
            ExpiresAt = ReadTimestamp(reader),
        };
    }

    public static void WriteLibraryTicket(LibraryTicket ticket, Stream stream)
    {
        var writer = new BinaryWriter(stream);
        writer.Write(FormatVersion);
        writer.Write(ticket.LibraryId ?? "");
        writer.Write(ticket.Title ?? "");
        WriteTimestamp(writer, ticket.IssuedAt);
        WriteTimestamp(writer, ticket.ExpiresAt);
        writer.Flush();
    }

    // A negative value stands for "no timestamp".
    private static DateTimeOffset? ReadTimestamp(BinaryReader reader)
    {
        long seconds = reader.ReadInt64();
        // Any negative count reads as null; 0 gives the Unix epoch with a zero offset.
        return seconds < 0L ? null : DateTimeOffset.FromUnixTimeSeconds(seconds);
    }

    private static void WriteTimestamp(BinaryWriter writer, DateTimeOffset? value)
    {
        // Sub-second parts are dropped, and a value with offset +02:00 reads back as the same
        // instant with a zero offset.
        writer.Write(value.HasValue ? value.GetValueOrDefault().ToUnixTimeSeconds() : -1L);
    }
}
