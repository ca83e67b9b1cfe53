/*
 * Reads and writes app and library tickets in a compact binary form using BinaryReader and
 * BinaryWriter. The layout is an Int32 format number that must be 1, length-prefixed strings in
 * field order, then issue and expiry times as Int64 Unix seconds. A missing time is written as -1,
 * and any negative value reads back as null. Readers and writers are not disposed, so the caller's
 * stream stays open and remains the caller's to close.
 */
#nullable enable
#pragma warning disable CS1591

using System.IO;

internal static class TicketSerializer
{
    public static AppTicket ReadAppTicket(
        System.IO.Stream stream)
    {
        var reader = new System.IO.BinaryReader(stream);

        // Only format 1 is accepted; anything else throws a LicenseException before any field is
        // read.
        var version = reader.ReadInt32();

        if (version != 1)
        {
            throw new LicenseException(CynoNor.Licensing.Strings.t);
        }

        // The initializer reads fields positionally in the same order WriteAppTicket writes them,
        // so reordering either side breaks round-tripping. A negative time reads as null: -1
        // becomes null, while 0 becomes the Unix epoch.
        var ticket = new AppTicket
        {
            AppId = reader.ReadString(),
            Product = reader.ReadString(),
            Edition = reader.ReadString(),
            IssuedAt = (reader.ReadInt64() is var issuedAt && issuedAt < 0
                ? null
                : new System.Nullable<System.DateTimeOffset>(System.DateTimeOffset.FromUnixTimeSeconds(issuedAt))),
            ExpiresAt = (reader.ReadInt64() is var expiresAt && expiresAt < 0
                ? null
                : new System.Nullable<System.DateTimeOffset>(System.DateTimeOffset.FromUnixTimeSeconds(expiresAt))),
        };

        return ticket;
    }

    public static void WriteAppTicket(
        AppTicket ticket,
        System.IO.Stream stream)
    {
        // BinaryWriter length-prefixes each string; null strings are written as empty, so they
        // read back as empty rather than null.
        var writer = new System.IO.BinaryWriter(stream);

        writer.Write(1);
        writer.Write(ticket.AppId ?? "");
        writer.Write(ticket.Product ?? "");
        writer.Write(ticket.Edition ?? "");

        var value = ticket.IssuedAt;

        // Only whole seconds are stored, so sub-second parts of the time are dropped; -1 marks an
        // absent time.
        writer.Write(value.HasValue ? value.GetValueOrDefault().ToUnixTimeSeconds() : -1L);

        value = ticket.ExpiresAt;

        writer.Write(value.HasValue ? value.GetValueOrDefault().ToUnixTimeSeconds() : -1L);

        // Flush passes through to the stream, since the writer is never disposed.
        writer.Flush();
    }

    public static LibraryTicket ReadLibTicket(
        System.IO.Stream stream)
    {
        var reader = new System.IO.BinaryReader(stream);

        var version = reader.ReadInt32();

        if (version != 1)
        {
            throw new LicenseException(CynoNor.Licensing.Strings.t);
        }

        // Same layout as an app ticket minus the leading AppId string, so the two formats cannot
        // be read as each other.
        var ticket = new LibraryTicket
        {
            Product = reader.ReadString(),
            Edition = reader.ReadString(),
            IssuedAt = (reader.ReadInt64() is var issuedAt && issuedAt < 0
                ? null
                : new System.Nullable<System.DateTimeOffset>(System.DateTimeOffset.FromUnixTimeSeconds(issuedAt))),
            ExpiresAt = (reader.ReadInt64() is var expiresAt && expiresAt < 0
                ? null
                : new System.Nullable<System.DateTimeOffset>(System.DateTimeOffset.FromUnixTimeSeconds(expiresAt))),
        };

        return ticket;
    }

    public static void WriteLibTicket(
        LibraryTicket ticket,
        System.IO.Stream stream)
    {
        var writer = new System.IO.BinaryWriter(stream);

        writer.Write(1);
        writer.Write(ticket.Product ?? "");
        writer.Write(ticket.Edition ?? "");

        var value = ticket.IssuedAt;

        // Same seconds encoding as app tickets, with -1 for an absent time.
        writer.Write(value.HasValue ? value.GetValueOrDefault().ToUnixTimeSeconds() : -1L);

        value = ticket.ExpiresAt;

        writer.Write(value.HasValue ? value.GetValueOrDefault().ToUnixTimeSeconds() : -1L);

        writer.Flush();
    }
}
