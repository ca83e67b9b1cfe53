/*
 * Base for VPN type descriptors, holding the display name and images, capability flags whose
 * defaults subclasses override, and the type identity used to match stored connections. Credential
 * and host accessors default to returning null or doing nothing, except SetPassword and
 * SetUserName, which each subclass must implement. IsOpened keeps a per-connection record of the
 * last network-interface probe so that repeated calls within 100 ms skip the probe.
 */
using System.Diagnostics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Controls;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

public abstract class VPNTypeDescriptor : BaseDescriptor, IImageItem, IConnectionTypeDescriptor, ITypeDescriptor, IVPNTypeDescriptor, IComparable
{
    /// <summary>
    /// Keyed by Connection using its own equality. IsOpened adds and updates entries but does not
    /// remove them.
    /// </summary>
    private readonly Dictionary<Connection, VPNIsOpened> connections = new();

    /// <summary>
    /// Stays null until the getter first runs, which replaces it with an empty array.
    /// </summary>
    private InstallationPathInfo[]? installationPathInfos;

    /// <summary>
    /// Null means SupportManager has not been asked yet.
    /// </summary>
    private bool? isSupported;

    protected VPNTypeDescriptor(string name, string svgName)
    {
        Name            = name;
        SvgName         = svgName;
        // On by default. Because the setter is init-only, a subclass can turn it off only while it
        // is being constructed.
        SupportOpen     = true;
    }

    public abstract VPNApplication Application { get; }

    public virtual string ApplicationSubType => string.Empty;
    public VPNTypeCategory Category { get; init; }
    public bool CanEmbed { get; protected init; } = true;
    public string DisplayName => Name;
    public virtual bool Existing => false;
    public Image Image => DefaultSmallImage;
    public override ImagePaletteType ImagePaletteType => ImagePaletteType.SSH;

    public virtual InstallationPathInfo[] InstallationPathInfos
    {
        // Callers never get null back: a null stored through the setter becomes an empty array on
        // the next read.
        get => installationPathInfos ??= Array.Empty<InstallationPathInfo>();
        set => installationPathInfos = value;
    }

    public bool IsAddOn { get; set; }
    public bool IsDeprecated { get; protected set; }
    /// <summary>A type that only opens embedded, which the add-entry lists leave out; none is so unless it says.</summary>
    public bool IsEmbeddedOnly { get; protected init; }
    public bool IsExcludedFromFree { get; set; }
    public bool IsGeneral { get; set; }
    public bool IsIntegratedAddOn { get; set; }
    public bool IsOptionalAddOn { get; set; }
    public bool IsRemoved { get; set; }

    public bool IsSupported
    {
        get
        {
            // The manager is consulted once per descriptor instance, and later reads return the
            // cached answer.
            if (isSupported == null)
            {
                isSupported = SupportManager.IsSupported(this);
            }

            return (bool)isSupported!;
        }
    }

    public bool IsSystem => false;
    public string[] Keywords { get; protected init; }

    public override string NameID => NameIDManager.GetNameID(Application, SubType);
    public string SubType => ApplicationSubType;
    public virtual bool SupportCredentials => false;
    public virtual bool SupportDynamicPort => false;
    public bool SupportHostRepository { get; protected set; }
    public virtual bool SupportLinkableVPNSSH => false;
    public bool SupportOpen { get; protected init; }
    public virtual bool SupportOpenWithoutVPN => true;
    public virtual bool SupportVPNClose => true;
    public virtual bool SupportVPNOpen => true;

    /// <summary>
    /// The enum name followed by the subtype, for example SSHNative with subtype X gives
    /// "SSHNativeX", and an empty subtype gives just "SSHNative".
    /// </summary>
    public string TypeID
    {
        get
        {
            string prefix = ApplicationSubType;

            if (string.IsNullOrEmpty(prefix))
            {
                return Application.ToString();
            }

            return Application + prefix;
        }
    }

    public object TypeValue => Application;
    public ConnectionUniversalCategory UniversalCategory { get; protected set; }

    public virtual VPNOpeners.VPNOpener CreateOpener()
    {
        return VPNOpenerFactory.OpenerForVPNTypeDescriptor(this);
    }

    /// <summary>
    /// Null maps to Unknown. Any non-null value that is not a boxed VPNApplication throws
    /// InvalidCastException when it is unboxed.
    /// </summary>
    public static VPNApplication ToVPNApplication(object? connectionTypeValue)
    {
        return connectionTypeValue != null ? (VPNApplication)connectionTypeValue : VPNApplication.Unknown;
    }

    public virtual void ClearCredentials(Connection connection)
    {
    }

    /// <summary>
    /// A null or non-descriptor argument returns -1, which orders this instance first. Descriptors
    /// are compared by Name ordinally, so the comparison is case-sensitive.
    /// </summary>
    public virtual int CompareTo(object? obj)
    {
        if (obj is not VPNTypeDescriptor other)
        {
            return -1;
        }

        return string.CompareOrdinal(Name, other.Name);
    }

    public void CultureChanged()
    {
    }

    public virtual string? GetDomain(Connection connection)
    {
        return null;
    }

    public virtual string? GetHost(Connection connection)
    {
        return null;
    }

    /// <summary>
    /// The subtype is ignored, so the parameterless overload passing null gets the same image.
    /// </summary>
    public Image GetLargeImage(string connectionSubType)
    {
        return DefaultLargeImage;
    }

    public Image GetLargeImage()
    {
        return GetLargeImage(null);
    }

    public virtual OpenedConnection[] GetOpenedConnections(Process[]? processesCached = null)
    {
        return Array.Empty<OpenedConnection>();
    }

    public virtual string? GetPassword(Connection connection)
    {
        return null;
    }

    public Image GetSmallImage(string connectionSubType)
    {
        return DefaultSmallImage;
    }

    public string[] GetSubModes()
    {
        return ArrayUtils.Empty;
    }

    public virtual string? GetUserName(Connection connection)
    {
        return null;
    }

    public virtual bool IsConnectionSupported(Connection connection)
    {
        return true;
    }

    /// <summary>
    /// The application must match exactly. Subtypes match ignoring case, with null treated as
    /// empty, so SubType "" and a null argument match.
    /// </summary>
    public virtual bool IsOfType(VPNApplication connectionType, string? connectionSubType)
    {
        return Application == connectionType && StringUtils.NullToEmpty(SubType).Equals(StringUtils.NullToEmpty(connectionSubType), StringComparison.OrdinalIgnoreCase);
    }

    public bool IsOfType(object? connectionType, string? connectionSubType)
    {
        return IsOfType(ToVPNApplication(connectionType), connectionSubType);
    }

    /// <summary>
    /// The first call for a connection probes for its network interface and stores the result.
    /// Later calls within 100 ms of the last probe return the stored value, and older ones probe
    /// again. For example, a probe at 0 ms, a call at 50 ms gets the cached value, and a call at
    /// 150 ms probes again.
    /// </summary>
    public virtual bool IsOpened(Connection connection)
    {
        try
        {
            VPNIsOpened vpnIsOpened;

            if (!connections.TryGetValue(connection, out VPNIsOpened? found))
            {
                vpnIsOpened = new VPNIsOpened {IsOpened = VPNManager.FindNetworkInterface(connection.VPN) != null, LastQuery = DateTime.Now};
                found = vpnIsOpened;
                connections.Add(connection, found);
                return vpnIsOpened.IsOpened;
            }

            vpnIsOpened = found;

            if ((DateTime.Now - vpnIsOpened.LastQuery).TotalMilliseconds < 100)
            {
                return vpnIsOpened.IsOpened;
            }

            vpnIsOpened.IsOpened = VPNManager.FindNetworkInterface(connection.VPN) != null;
            vpnIsOpened.LastQuery = DateTime.Now;

            return vpnIsOpened.IsOpened;
        }
        catch
        {
            // Any exception, including one from the probe, is reported as not opened, and the
            // stored entry is left unchanged.
            return false;
        }
    }

    public virtual void SetDomain(Connection connection, string domain)
    {
    }

    /// <summary>
    /// Does nothing by default, which matches SupportDynamicPort defaulting to false.
    /// </summary>
    public virtual void SetDynamicPort(Connection vpn, int port)
    {
    }

    public virtual void SetHost(Connection connection, string host)
    {
    }

    public string ToCategoryText()
    {
        return LocalizationManager.GetEnumText(Category);
    }

    public override string ToString()
    {
        return Name;
    }

    public string TypeName(Connection connection)
    {
        return Name;
    }

    public abstract void SetPassword(Connection connection, string password);
    public abstract void SetUserName(Connection connection, string userName);

    /// <summary>
    /// Holds the result of the last probe and the time it ran, and the 100 ms window in IsOpened is
    /// measured from that time.
    /// </summary>
    private sealed class VPNIsOpened
    {
        internal bool IsOpened { get; set; }
        internal DateTime LastQuery { get; set; }
    }
}
