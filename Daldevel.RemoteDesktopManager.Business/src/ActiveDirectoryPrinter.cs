/*
 * Adds the printer's printerName and serverName attributes to the common directory fields, using
 * empty strings when an attribute has no value. The base constructor runs first, so the common
 * properties are already set when these are read.
 */
using System.DirectoryServices;

namespace Daldevel.RemoteDesktopManager.Business;

public sealed class ActiveDirectoryPrinter : ActiveDirectoryObject
{
    public string PrinterName { get; set; } = string.Empty;
    public string ServerName { get; set; } = string.Empty;

    public ActiveDirectoryPrinter(DirectoryEntry directoryEntry, Action<Exception>? errorLogger)
        : base(directoryEntry, errorLogger)
    {
        InitializePrinter(directoryEntry);
    }

    /// <summary>
    /// Reads from the same entry that was passed to the base constructor.
    /// </summary>
    private void InitializePrinter(DirectoryEntry printer)
    {
        PrinterName = printer.Properties["printerName"].Value?.ToString() ?? string.Empty;
        ServerName = printer.Properties["serverName"].Value?.ToString() ?? string.Empty;
    }
}
