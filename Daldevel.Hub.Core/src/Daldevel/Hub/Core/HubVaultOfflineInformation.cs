/*
 * Holds the decrypted forms of hub entries, gateways and webhook payloads. Each constructor copies
 * selected fields from its source object, and anything it does not copy keeps its default.
 */
namespace Daldevel.Hub.Core;

using Daldevel.Hub.Clients;

public class HubDecryptedEntry
{
    /// <summary>
    /// Connection stays null with this constructor, so callers must check it before use.
    /// </summary>
    public HubDecryptedEntry(Entry entry)
    {
        Entry = entry;
        Metadata = entry.Metadata;
    }

    public HubDecryptedEntry(Entry entry, RemoteDesktopManager.Business.Connection connection)
    {
        this.Entry = entry;
        this.Connection = connection;
        this.Metadata = entry.Metadata;
    }

    public RemoteDesktopManager.Business.Connection Connection { get; set; }

    public Entry Entry { get; set; }

    public EntryMetadata Metadata { get; set; }
}

public class HubDecryptedGateway
{
    public HubDecryptedGateway()
    {
    }

    /// <summary>
    /// Only Audit goes into the new settings object, so PrivateKey and PublicKey stay null. The
    /// Gateway property is not set by either constructor.
    /// </summary>
    public HubDecryptedGateway(Gateway gateway)
    {
        this.Settings = new HubDecryptedGatewaySettings();
        this.Settings.Audit = gateway.Audit;
        this.Id = gateway.Id;
        this.Metadata = gateway.Metadata;
        this.Permissions = gateway.Permissions;
        this.IsFarmMember = gateway.IsFarmMember;
    }

    public RemoteDesktopManager.Business.DaldevelGateway Gateway { get; set; }

    /// <summary>
    /// Guid.Empty marks an instance built with the parameterless constructor that has not yet been
    /// given an id.
    /// </summary>
    public Guid Id { get; set; } = Guid.Empty;

    public bool IsFarmMember { get; set; }

    public GatewayMetadata? Metadata { get; set; } = null;

    public GatewayPermissions? Permissions { get; set; } = null;

    public HubDecryptedGatewaySettings? Settings { get; set; } = null;
}

public class HubDecryptedGatewaySettings
{
    public Audit? Audit { get; set; }

    public string? PrivateKey { get; set; }

    public string? PublicKey { get; set; }
}

public class HubDecryptedWebhookData
{
    public HubDecryptedWebhookData()
    {
    }

    public HubDecryptedWebhookData(string url, string body)
    {
        Url = url;
        Body = body;
    }

    /// <summary>
    /// Both strings default to empty instead of null, so a payload built without arguments can be
    /// read without null checks.
    /// </summary>
    public string Body { get; set; } = string.Empty;

    public string Url { get; set; } = string.Empty;
}
