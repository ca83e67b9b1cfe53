/*
 * Wraps a directory entry as a computer record. The base constructor handles the shared account
 * fields, then InitializeComputer fills in the GUID and DNS host name. When asked, it also
 * resolves an IP address from the common name through the connection service. A resolution failure
 * goes to the optional error logger instead of stopping construction.
 */
using System.DirectoryServices;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business;

public sealed class ActiveDirectoryComputer : ActiveDirectorySamAccountObject
{
    private readonly Action<Exception>? errorLogger;

    public ActiveDirectoryComputer(
        Action<Exception>? errorLogger,
        DirectoryEntry directoryEntry,
        string descriptionAttributeOverride = "",
        bool resolveIPAddress = false)
        : base(directoryEntry, descriptionAttributeOverride, errorLogger)
    {
        this.errorLogger = errorLogger;
        InitializeComputer(directoryEntry, resolveIPAddress);
    }

    public string ?DNSHostName { get; set; }
    public string ?IPAddress { get; set; }
    public Guid? ObjectGuid { get; set; }

    /// <summary>
    /// An empty directory GUID leaves ObjectGuid null.
    /// </summary>
    private void InitializeComputer(DirectoryEntry directoryEntry, bool resolveIPAddress)
    {
        if (directoryEntry.Guid != Guid.Empty)
        {
            ObjectGuid = directoryEntry.Guid;
        }

        // A missing dNSHostName attribute becomes an empty string, so DNSHostName is not left
        // null.
        DNSHostName = directoryEntry.Properties["dNSHostName"].Value?.ToString() ?? string.Empty;

        // Starting empty means IPAddress is empty rather than null when resolution is not
        // requested.
        IPAddress = string.Empty;
        if (resolveIPAddress)
        {
            try
            {
                // Resolution uses the common name rather than DNSHostName. A failure is logged and
                // leaves IPAddress empty instead of failing construction.
                IPAddress = BusinessManager.ConnectionService.ResolveHostIP(CommonName);
            }
            catch (Exception ex)
            {
                errorLogger?.Invoke(ex);
            }
        }
    }
}
