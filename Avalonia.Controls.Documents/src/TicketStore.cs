/*
 * Keeps each ticket as one file in a folder, named from its id plus a type-specific extension, and
 * leaves the byte layout to TicketSerializer. Single lookups, saves and deletes build their paths
 * through GetFileName; the list methods instead scan the folder for the extension and never see
 * ids. With no folder given, a fixed path under the user's local application data folder is used.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Stores application and library tickets as files in a local folder.
/// </summary>
internal partial class TicketStore : ITicketStore
{
    private readonly string _directory;
    private const string AppTicketExtension = ".appticket";
    private const string LibraryTicketExtension = ".libticket";

    public TicketStore(string? directory)
    {
        // Only null selects the default path; any other value is used unchanged.
        _directory = directory ?? Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "CynoNor",
            "Licensing",
            "Tickets",
            "v2");
    }

    public AppTicket? GetAppTicket(string id)
    {
        var path = Path.Combine(_directory, GetFileName(id, AppTicketExtension));
        // A missing file gives null, but a file that fails to parse throws, unlike in the list
        // methods.
        if (!File.Exists(path))
            return null;

        using var stream = File.OpenRead(path);
        return TicketSerializer.ReadAppTicket(stream);
    }

    public LibraryTicket? GetLibraryTicket(string id)
    {
        var path = Path.Combine(_directory, GetFileName(id, LibraryTicketExtension));
        if (!File.Exists(path))
            return null;

        using var stream = File.OpenRead(path);
        return TicketSerializer.ReadLibraryTicket(stream);
    }

    public IReadOnlyCollection<AppTicket> GetAppTickets()
    {
        if (!Directory.Exists(_directory))
            return Array.Empty<AppTicket>();

        // The pattern must match AppTicketExtension; files that fail to open or parse are dropped
        // by the catch, so one bad file does not fail the listing, and order follows the file
        // system enumeration.
        return Directory.EnumerateFiles(_directory, "*.appticket", SearchOption.TopDirectoryOnly)
            .Select(path =>
            {
                try
                {
                    using var stream = File.OpenRead(path);
                    return TicketSerializer.ReadAppTicket(stream);
                }
                catch
                {
                    return null;
                }
            })
            .Where(ticket => ticket != null)
            .ToArray()!;
    }

    public IReadOnlyCollection<LibraryTicket> GetLibraryTickets()
    {
        if (!Directory.Exists(_directory))
            return Array.Empty<LibraryTicket>();

        // Same scan as GetAppTickets, for library ticket files, with the pattern matching
        // LibraryTicketExtension.
        return Directory.EnumerateFiles(_directory, "*.libticket", SearchOption.TopDirectoryOnly)
            .Select(path =>
            {
                try
                {
                    using var stream = File.OpenRead(path);
                    return TicketSerializer.ReadLibraryTicket(stream);
                }
                catch
                {
                    return null;
                }
            })
            .Where(ticket => ticket != null)
            .ToArray()!;
    }

    public void SaveAppTicket(string id, AppTicket ticket)
    {
        // Creates the folder when needed; FileMode.Create replaces any ticket already saved under
        // the same id.
        Directory.CreateDirectory(_directory);
        using var stream = File.Open(Path.Combine(_directory, GetFileName(id, AppTicketExtension)), FileMode.Create, FileAccess.Write);
        TicketSerializer.WriteAppTicket(ticket, stream);
    }

    public void SaveLibraryTicket(string id, LibraryTicket ticket)
    {
        Directory.CreateDirectory(_directory);
        using var stream = File.Open(Path.Combine(_directory, GetFileName(id, LibraryTicketExtension)), FileMode.Create, FileAccess.Write);
        TicketSerializer.WriteLibraryTicket(ticket, stream);
    }

    public void DeleteAppTicket(string id)
    {
        var path = Path.Combine(_directory, GetFileName(id, AppTicketExtension));
        // Deleting a ticket that was never saved does nothing.
        if (File.Exists(path))
            File.Delete(path);
    }

    public void DeleteLibraryTicket(string id)
    {
        var path = Path.Combine(_directory, GetFileName(id, LibraryTicketExtension));
        if (File.Exists(path))
            File.Delete(path);
    }

    private static string GetFileName(string id, string extension)
    {
        // EncodeKey's output has '/' and '=' replaced with '_', so a '/' cannot act as a path
        // separator, before the extension is appended.
        return EncodeKey(id).Replace('/', '_').Replace('=', '_') + extension;
    }
}
