/*
 * Persists app and library tickets as one file per key in a single directory, using
 * TicketSerializer to turn each file's bytes into ticket objects and back. Each key maps to a file
 * name built from HashKey's result plus a kind-specific extension, so one key can hold an app
 * ticket and a library ticket side by side. Single lookups return null when the file is absent,
 * listings skip files that fail to read, saves create the directory on demand and overwrite, and
 * deletes ignore missing files.
 */
#nullable enable

using System.Collections.Generic;
using System.IO;
using System.Linq;

internal partial class LicenseTicketStore : ILicenseTicketStore
{
    /// <summary>
    /// Root folder for all ticket files, fixed once in the constructor.
    /// </summary>
    private readonly string _directory;

    /// <summary>
    /// The two extensions keep the ticket kinds apart in one folder and form the search patterns
    /// used when listing.
    /// </summary>
    private const string AppTicketExtension = ".appticket";
    private const string LibTicketExtension = ".libticket";

    public LicenseTicketStore(
        string? directory)
    {
        // A null directory falls back to a fixed chain of subfolders under the user's local
        // application data folder; any non-null value is used as given.
        _directory = directory ?? Path.Combine(
            [
                System.Environment.GetFolderPath(
            System.Environment.SpecialFolder.LocalApplicationData),
            "CynoNor",
                "Licensing",
                "Tickets",
                "v2"
            ]);
    }

    public AppTicket? GetAppTicket(
        string key)
    {
        // A missing file means no ticket for this key and is reported as null; read or format
        // errors from an existing file still propagate to the caller.
        var path = Path.Combine(_directory, GetTicketFileName(key, AppTicketExtension));

        if (!File.Exists(path))
        {
            return null;
        }

        // The using declaration closes the file when the method returns, after the serializer has
        // finished reading it.
        using var stream = File.OpenRead(path);

        return TicketSerializer.ReadAppTicket(stream);
    }

    public LibraryTicket? GetLibTicket(
        string key)
    {
        var path = Path.Combine(_directory, GetTicketFileName(key, LibTicketExtension));

        if (!File.Exists(path))
        {
            return null;
        }

        using var stream = File.OpenRead(path);

        return TicketSerializer.ReadLibTicket(stream);
    }

    public IReadOnlyCollection<AppTicket> ListAppTickets()
    {
        // A folder that was never created yields an empty collection instead of an enumeration
        // error.
        if (!Directory.Exists(_directory))
        {
            return [];
        }

        // TopDirectoryOnly keeps subfolders out of the search. ToArray reads every matching file
        // before returning, so each stream is opened and closed inside this call.
        return Directory.EnumerateFiles(_directory, "*" + AppTicketExtension, SearchOption.TopDirectoryOnly)
            .Select(
                ticket =>
                {
                    // A failure opening or parsing one file drops only that file from the result
                    // instead of failing the whole listing.
                    try
                    {
                        using var stream = File.OpenRead(ticket);

                        return TicketSerializer.ReadAppTicket(stream);
                    }
                    catch
                    {
                        return null;
                    }
                })
            .Where(ticket => ticket is not null)
            .ToArray()!;
    }

    /// <summary>
    /// Mirrors ListAppTickets, using the library extension and the LibraryTicket parser.
    /// </summary>
    public IReadOnlyCollection<LibraryTicket> ListLibTickets()
    {
        if (!Directory.Exists(_directory))
        {
            return [];
        }

        return Directory.EnumerateFiles(_directory, "*" + LibTicketExtension, SearchOption.TopDirectoryOnly)
            .Select(
                ticket =>
                {
                    try
                    {
                        using var stream = File.OpenRead(ticket);

                        return TicketSerializer.ReadLibTicket(stream);
                    }
                    catch
                    {
                        return null;
                    }
                })
            .Where(ticket => ticket is not null)
            .ToArray()!;
    }

    public void SaveAppTicket(
        string key,
        AppTicket ticket)
    {
        // CreateDirectory does nothing when the folder already exists, so the first save creates
        // it.
        Directory.CreateDirectory(_directory);

        // FileMode.Create truncates an existing file, so saving again under the same key replaces
        // the earlier ticket.
        using var stream = File.Open(Path.Combine(_directory, GetTicketFileName(key, AppTicketExtension)), FileMode.Create, FileAccess.Write);

        TicketSerializer.WriteAppTicket(ticket, stream);
    }

    public void SaveLibTicket(
        string key,
        LibraryTicket ticket)
    {
        // Same create-then-overwrite steps as SaveAppTicket, with the library extension.
        Directory.CreateDirectory(_directory);

        using var stream = File.Open(Path.Combine(_directory, GetTicketFileName(key, LibTicketExtension)), FileMode.Create, FileAccess.Write);

        TicketSerializer.WriteLibTicket(ticket, stream);
    }

    public void DeleteAppTicket(
        string key)
    {
        var path = Path.Combine(_directory, GetTicketFileName(key, AppTicketExtension));

        // Deleting a key that has no file is a silent no-op.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public void DeleteLibTicket(
        string key)
    {
        var path = Path.Combine(_directory, GetTicketFileName(key, LibTicketExtension));

        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Get, Save and Delete all build their file names here, so they agree on which file belongs to
    /// a key.
    /// </summary>
    private static string GetTicketFileName(
        string key,
        string extension)
    {
        // Replacing '/' with '_' stops Path.Combine from treating part of the HashKey result as a
        // subfolder; '=' is replaced with '_' as well.
        return HashKey(key).Replace('/', '_').Replace('=', '_') + extension;
    }
}
