/*
 * Supplies overridable defaults for a gateway sub-data-source that has no gateway behind it.
 * Support flags are false, and every token method returns a null token with an empty server.
 * Lookups return new empty objects, and the health check reports the gateway as down. Callers get
 * placeholder values rather than exceptions, so they must test the token, the server or the Up
 * flag before using a result.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class DaldevelGatewaySubDataSource : SubDataSource
{
    public virtual bool IsSupported => false;

    /// <summary>
    /// Whether quick connections can go through this data source's gateways.
    /// </summary>
    public virtual bool SupportQuickConnect => false;

    /// <summary>
    /// A fixed gateway ID that any code can reach through the class, independent of any instance.
    /// </summary>
    public static readonly Guid DEFAULT_GATEWAY_ID = Guid.Parse("6ccf937c-7a98-4106-b951-815471ec649b");

    public virtual DaldevelGatewayHealth CheckHealth(Guid gatewayID)
    {
        // No ping is attempted: a new record gets a fresh ID, the current local time and Up set to
        // false, and the message is formatted with the requested gateway ID.
        return new DaldevelGatewayHealth()
        {
            GatewayID = gatewayID,
            ID = Guid.NewGuid(),
            Message = string.Format(MsgResources.CouldNotPingDaldevelGatewayX, gatewayID),
            TimeChecked = DateTime.Now,
            Up = false
        };
    }

    public virtual (DaldevelGatewayToken token, string server) GenerateNetScanToken(Guid gatewayId)
    {
        return (null, string.Empty);
    }

    public virtual (DaldevelRecordingToken token, string server) GenerateRecordingToken(Connection connection,
        Guid sessionId)
    {
        return (null, string.Empty);
    }

    public virtual (DaldevelGatewayToken token, string server) GenerateToken(Connection connection,
        string alternateHost)
    {
        return (null, string.Empty);
    }

    public virtual (DaldevelGatewayToken token, string server) GenerateToken(Connection connection, Guid gatewayId,
        string alternateHost, ApplicationProtocols applicationProtocol)
    {
        return (null, string.Empty);
    }

    public virtual DaldevelGateway GetGateway(Guid gatewayID)
    {
        return new DaldevelGateway();
    }

    public virtual IEnumerable<DaldevelGateway> GetGateways()
    {
        return new List<DaldevelGateway>();
    }

    /// <summary>
    /// The address a session recording is downloaded from, and its kind; none without a gateway.
    /// </summary>
    public virtual (string url, RecordingSessionType type) GetRecordingUrl(Guid recordingID)
    {
        // Returns a null address with the enum's default value as the kind.
        return (null, default);
    }
}
