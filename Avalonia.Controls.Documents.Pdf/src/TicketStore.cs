/*
 * Keeps tickets as one file each in a directory, by default a fixed versioned folder under local
 * application data. Every operation maps the key to a file name through GetSafeKeyName and hands
 * the file stream to TicketSerializer. App and lib tickets use different extensions, so both kinds
 * can share a key. Load and delete treat a missing file as absent, listing skips unreadable files,
 * and saving creates the directory first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal partial class TicketStore : ITicketStore
{
    private readonly string Path;

    private const string AppTicketExtension = ".appticket";
    private const string LibTicketExtension = ".libticket";

    public TicketStore(string? path)
    {
        // A null path selects the default directory, which is not created until the first save.
        Path = path ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CynoNor", "Licensing",
            "Tickets", "v2");
    }

    public AppTicket? LoadAppTicket(string key)
    {
        var path = System.IO.Path.Combine(Path, GetSafeKeyName(key, AppTicketExtension));
        // A missing file yields null, but a file that exists and fails to parse throws from the
        // serializer.
        if (!File.Exists(path))
            return null;

        using FileStream fs = File.OpenRead(path);
        return TicketSerializer.ReadAppTicket(fs);
    }

    public LibTicket? LoadLibTicket(string key)
    {
        var path = System.IO.Path.Combine(Path, GetSafeKeyName(key, LibTicketExtension));
        if (!File.Exists(path))
            return null;

        using FileStream fs = File.OpenRead(path);
        return TicketSerializer.ReadLibTicket(fs);
    }

    public IReadOnlyCollection<AppTicket> ListAppTickets()
    {
        if (!Directory.Exists(Path))
            return Array.Empty<AppTicket>();

        // Reads only files with the app ticket extension; the results carry no key or file name.
        return Directory.EnumerateFiles(Path, $"*{AppTicketExtension}")
        .Select(ticket =>
        {
            // Any read or parse failure becomes null and is filtered out, so one bad file does not
            // fail the whole listing.
            try
            {
                using FileStream fs = File.OpenRead(ticket);
                return TicketSerializer.ReadAppTicket(fs);
            }
            catch
            {
                // Ignore errors
                return null;
            }
        })
        .Where(ticket => ticket is not null)
        .ToArray()!;
    }

    public IReadOnlyCollection<LibTicket> ListLibTickets()
    {
        if (!Directory.Exists(Path))
            return Array.Empty<LibTicket>();

        return Directory.EnumerateFiles(Path, $"*{LibTicketExtension}")
        .Select(ticket =>
        {
            try
            {
                using FileStream fs = File.OpenRead(ticket);
                return TicketSerializer.ReadLibTicket(fs);
            }
            catch
            {
                // Ignore errors
                return null;
            }
        })
        .Where(ticket => ticket is not null)
        .ToArray()!;
    }

    public void SaveAppTicket(string key, AppTicket ticket)
    {
        // Creates the folder on demand, since loads and listings accept its absence but File.Open
        // would not. FileMode.Create then truncates any ticket saved under the same key, so a save
        // overwrites it.
        Directory.CreateDirectory(Path);
        using FileStream fs = File.Open(System.IO.Path.Combine(Path, GetSafeKeyName(key, AppTicketExtension)), FileMode.Create, FileAccess.Write);
        TicketSerializer.WriteAppTicket(ticket, fs);
    }

    public void SaveLibTicket(string key, LibTicket ticket)
    {
        Directory.CreateDirectory(Path);
        using FileStream fs = File.Open(System.IO.Path.Combine(Path, GetSafeKeyName(key, LibTicketExtension)), FileMode.Create, FileAccess.Write);
        TicketSerializer.WriteLibTicket(ticket, fs);
    }

    public void DeleteAppTicket(string key)
    {
        var path = System.IO.Path.Combine(Path, GetSafeKeyName(key, AppTicketExtension));
        // Deleting a key that has no file does nothing.
        if (File.Exists(path))
            File.Delete(path);
    }

    public void DeleteLibTicket(string key)
    {
        var path = System.IO.Path.Combine(Path, GetSafeKeyName(key, LibTicketExtension));
        if (File.Exists(path))
            File.Delete(path);
    }

    /// <summary>
    /// Turns the output of GetKeyHash into a file name by replacing '/' and '=' with '_', so the
    /// hash cannot add a directory level, then appends the extension.
    /// </summary>
    private static string GetSafeKeyName(string key, string extension) => GetKeyHash(key).Replace('/', '_').Replace('=', '_') + extension;
}
