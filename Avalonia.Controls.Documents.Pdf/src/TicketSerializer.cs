/*
 * Reads and writes app and lib tickets in a versioned binary layout: an Int32 format number 1,
 * length-prefixed strings, then NotBefore and ExpiresAt as Int64 Unix seconds, with -1 meaning
 * absent. Readers throw LicenseException with the ticket-version message for any other format
 * number. Field order must match between each Read and Write pair.
 */
using System;
using System.IO;
using CynoNor.Licensing;

internal static class TicketSerializer
{
    public static AppTicket ReadAppTicket(Stream stream)
    {
        // The reader is not disposed, so the caller's stream stays open; disposing a BinaryReader
        // would close the stream.
        var reader = new BinaryReader(stream);

        var format = reader.ReadInt32();

        if (format != 1)
        {
            throw new LicenseException(Strings.TicketVersionInvalid);
        }

        var appIdentifier = reader.ReadString();
        var appBundleIdentifier = reader.ReadString();
        var platform = reader.ReadString();

        var notBefore = reader.ReadInt64();

        // Any negative value, not only -1, reads as null, and values outside the range of
        // DateTimeOffset throw from FromUnixTimeSeconds.
        DateTimeOffset? notBeforeTime = notBefore < 0 ? null : DateTimeOffset.FromUnixTimeSeconds(notBefore);

        var expiresAt = reader.ReadInt64();

        DateTimeOffset? expiresAtTime = expiresAt < 0 ? null : DateTimeOffset.FromUnixTimeSeconds(expiresAt);

        var appTicket = new AppTicket
        {
            AppIdentifier = appIdentifier,
            AppBundleIdentifier = appBundleIdentifier,
            Platform = platform,
            NotBefore = notBeforeTime,
            ExpiresAt = expiresAtTime
        };

        return appTicket;
    }

    public static void WriteAppTicket(AppTicket ticket, Stream stream)
    {
        var writer = new BinaryWriter(stream);

        // Writes the Int32 value 1 as four bytes, which the version check in ReadAppTicket
        // expects.
        writer.Write(1);
        // Null strings are written as empty strings, so they read back as "" rather than null.
        writer.Write(ticket.AppIdentifier ?? "");
        writer.Write(ticket.AppBundleIdentifier ?? "");
        writer.Write(ticket.Platform ?? "");
        // Sub-second precision is dropped, so a time 10.9 seconds after the epoch reads back as 10
        // seconds.
        writer.Write(ticket.NotBefore?.ToUnixTimeSeconds() ?? -1);
        writer.Write(ticket.ExpiresAt?.ToUnixTimeSeconds() ?? -1);
        // Flushes here because the writer is never disposed, which also keeps the caller's stream
        // open.
        writer.Flush();
    }

    public static LibTicket ReadLibTicket(Stream stream)
    {
        var reader = new BinaryReader(stream);

        var format = reader.ReadInt32();

        if (format != 1)
        {
            throw new LicenseException(Strings.TicketVersionInvalid);
        }

        // Reads the strings in the order WriteLibTicket writes them: the library id, then the
        // library key.
        var libraryId = reader.ReadString();
        var libraryKey = reader.ReadString();

        var notBefore = reader.ReadInt64();

        DateTimeOffset? notBeforeTime = notBefore < 0 ? null : DateTimeOffset.FromUnixTimeSeconds(notBefore);

        var expiresAt = reader.ReadInt64();

        DateTimeOffset? expiresAtTime = expiresAt < 0 ? null : DateTimeOffset.FromUnixTimeSeconds(expiresAt);

        var libTicket = new LibTicket
        {
            LibraryId = libraryId,
            LibraryKey = libraryKey,
            NotBefore = notBeforeTime,
            ExpiresAt = expiresAtTime
        };

        return libTicket;
    }

    public static void WriteLibTicket(LibTicket ticket, Stream stream)
    {
        var writer = new BinaryWriter(stream);

        writer.Write(1);
        writer.Write(ticket.LibraryId ?? "");
        writer.Write(ticket.LibraryKey ?? "");
        writer.Write(ticket.NotBefore?.ToUnixTimeSeconds() ?? -1);
        writer.Write(ticket.ExpiresAt?.ToUnixTimeSeconds() ?? -1);
        writer.Flush();
    }
}
