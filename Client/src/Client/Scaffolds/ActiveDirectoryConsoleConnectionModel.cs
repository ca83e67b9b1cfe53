/*
 * Exposes an Active Directory console connection to Cocoa key-value coding and bindings by
 * wrapping the business connection object held in the base class's baseConnection. Each exported
 * property reads through to that connection. A missing connection reads as null, false or zero,
 * and a null string field reads as an empty string. Setters write straight to the connection and,
 * only when the value differs, post the will/did-change notifications by hand and then raise
 * OnPropertyChanged. AutomaticallyNotifiesObserversForKey turns off automatic KVO for these keys,
 * so each change is announced once, by its setter. The domain type binding pairs a lazily built
 * list of enum choices with the stored controller selection.
 */
using System;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds;

public class ActiveDirectoryConsoleConnectionModel : BaseConnectionModel
{
    /// <summary>
    /// Set only by the constructor that takes an existing connection; the other constructors leave
    /// it null.
    /// </summary>
    readonly Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine;

    /// <summary>
    /// Read only by AutomaticallyNotifiesObserversForKey, which treats a null array as holding no
    /// keys.
    /// </summary>
    static readonly string[] KeysIgnoringAutoNotification;

    /// <summary>
    /// Cache for AvailableDomainTypes, filled on its first read and reused afterwards.
    /// </summary>
    Foundation.NSArray availableDomainTypes;

    /// <summary>
    /// Runs when the Objective-C runtime creates the instance from a native handle; it gives the
    /// model a fresh, empty connection so the getters have an object to read, while engine stays
    /// null.
    /// </summary>
    public ActiveDirectoryConsoleConnectionModel(ObjCRuntime.NativeHandle handle) : base(handle)
    {
        activeDirectoryConsoleConnection = new Daldevel.RemoteDesktopManager.Business.ActiveDirectoryConsoleConnection();
    }

    /// <summary>
    /// Typed view over baseConnection, so this class and the base class always share one connection
    /// object. The explicit cast turns a null baseConnection into null, but it throws
    /// InvalidCastException if baseConnection holds another connection type.
    /// </summary>
    protected Daldevel.RemoteDesktopManager.Business.ActiveDirectoryConsoleConnection activeDirectoryConsoleConnection
    {
        get => (Daldevel.RemoteDesktopManager.Business.ActiveDirectoryConsoleConnection)this.baseConnection;
        set => this.baseConnection = value;
    }

    /// <summary>
    /// Wraps an existing connection. Assigning through the property stores it in baseConnection, so
    /// the base class sees the same object that the getters below read.
    /// </summary>
    public ActiveDirectoryConsoleConnectionModel(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.ActiveDirectoryConsoleConnection activeDirectoryConsoleConnection)
    {
        this.activeDirectoryConsoleConnection = activeDirectoryConsoleConnection;
        this.engine = engine;
    }

    /// <summary>
    /// Sets nothing of its own: engine stays null and baseConnection keeps whatever the base
    /// constructor leaves there.
    /// </summary>
    protected ActiveDirectoryConsoleConnectionModel()
    {

    }




    /// <summary>
    /// Pattern shared by every string property below: the getter maps a missing connection to null
    /// and a null field to an empty string, and the setter writes and notifies only on a real
    /// change.
    /// </summary>
    [Foundation.ExportAttribute("domain")]
    public string Domain
    {
        get
        {
            // With no connection the binding gets null, which lets the UI tell "no connection"
            // apart from "empty field".
            if (this.activeDirectoryConsoleConnection == null)
            {
                return null;
            }
            else if (this.activeDirectoryConsoleConnection.Domain == null)
            {
                // A connection with no domain yields an empty string, so a bound text field sees
                // empty text rather than nil while a connection exists.
                return string.Empty;
            }
            else return this.activeDirectoryConsoleConnection.Domain;
        }
        set
        {
            // String != compares values, so writing the same text posts nothing. Because the
            // getter shows null as an empty string, writing "" over a stored null still counts as
            // a change: it notifies and stores "" in place of null.
            if (this.activeDirectoryConsoleConnection.Domain != value)
            {
                // The will/did pair must bracket the write so KVO observers can read the old value
                // before it and the new value after it. The key must match the export name
                // exactly.
                this.WillChangeValue("domain");
                this.activeDirectoryConsoleConnection.Domain = value;
                this.DidChangeValue("domain");

                // Raised after DidChangeValue, with the C# property name rather than the KVO key,
                // for managed listeners of the base class.
                this.OnPropertyChanged(nameof(this.Domain));
            }
        }
    }


    /// <summary>
    /// Same read and write pattern as Domain, applied to the host field.
    /// </summary>
    [Foundation.ExportAttribute("host")]
    public string Host
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return null;
            }
            else if (this.activeDirectoryConsoleConnection.Host == null)
            {
                return string.Empty;
            }
            else return this.activeDirectoryConsoleConnection.Host;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.Host != value)
            {
                this.WillChangeValue("host");
                this.activeDirectoryConsoleConnection.Host = value;
                this.DidChangeValue("host");

                this.OnPropertyChanged(nameof(this.Host));
            }
        }
    }


    /// <summary>
    /// Bool properties read as false when no connection exists, so an unchecked box cannot tell
    /// "false" apart from "no connection".
    /// </summary>
    [Foundation.ExportAttribute("isLDAPS")]
    public bool IsLDAPS
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return false;
            }
            else return this.activeDirectoryConsoleConnection.IsLDAPS;
        }
        set
        {
            // A bool compare, so toggling to the value already stored posts no notification.
            if (this.activeDirectoryConsoleConnection.IsLDAPS != value)
            {
                this.WillChangeValue("isLDAPS");
                this.activeDirectoryConsoleConnection.IsLDAPS = value;
                this.DidChangeValue("isLDAPS");

                this.OnPropertyChanged(nameof(this.IsLDAPS));
            }
        }
    }


    /// <summary>
    /// Reads as 0 when no connection exists. The setter stores any int as given; no port range is
    /// checked here.
    /// </summary>
    [Foundation.ExportAttribute("lDAPSCustomPort")]
    public int LDAPSCustomPort
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return default(int);
            }
            else return this.activeDirectoryConsoleConnection.LDAPSCustomPort;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.LDAPSCustomPort != value)
            {
                // The key's odd lower-case first letter must stay identical in the export
                // attribute, in this will/did pair and in the switch below. If they differ,
                // observers of the exported key get no notification, or get two.
                this.WillChangeValue("lDAPSCustomPort");
                this.activeDirectoryConsoleConnection.LDAPSCustomPort = value;
                this.DidChangeValue("lDAPSCustomPort");

                this.OnPropertyChanged(nameof(this.LDAPSCustomPort));
            }
        }
    }


    /// <summary>
    /// Same string pattern as Domain; a null stored unit reads back as an empty string.
    /// </summary>
    [Foundation.ExportAttribute("organisationalUnit")]
    public string OrganisationalUnit
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return null;
            }
            else if (this.activeDirectoryConsoleConnection.OrganisationalUnit == null)
            {
                return string.Empty;
            }
            else return this.activeDirectoryConsoleConnection.OrganisationalUnit;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.OrganisationalUnit != value)
            {
                this.WillChangeValue("organisationalUnit");
                this.activeDirectoryConsoleConnection.OrganisationalUnit = value;
                this.DidChangeValue("organisationalUnit");

                this.OnPropertyChanged(nameof(this.OrganisationalUnit));
            }
        }
    }


    /// <summary>
    /// Each of the four filter strings follows the Domain pattern independently; changing one
    /// notifies only its own key.
    /// </summary>
    [Foundation.ExportAttribute("otherFilterComputer")]
    public string OtherFilterComputer
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return null;
            }
            else if (this.activeDirectoryConsoleConnection.OtherFilterComputer == null)
            {
                return string.Empty;
            }
            else return this.activeDirectoryConsoleConnection.OtherFilterComputer;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.OtherFilterComputer != value)
            {
                this.WillChangeValue("otherFilterComputer");
                this.activeDirectoryConsoleConnection.OtherFilterComputer = value;
                this.DidChangeValue("otherFilterComputer");

                this.OnPropertyChanged(nameof(this.OtherFilterComputer));
            }
        }
    }


    [Foundation.ExportAttribute("otherFilterGroup")]
    public string OtherFilterGroup
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return null;
            }
            else if (this.activeDirectoryConsoleConnection.OtherFilterGroup == null)
            {
                return string.Empty;
            }
            else return this.activeDirectoryConsoleConnection.OtherFilterGroup;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.OtherFilterGroup != value)
            {
                this.WillChangeValue("otherFilterGroup");
                this.activeDirectoryConsoleConnection.OtherFilterGroup = value;
                this.DidChangeValue("otherFilterGroup");

                this.OnPropertyChanged(nameof(this.OtherFilterGroup));
            }
        }
    }


    [Foundation.ExportAttribute("otherFilterPrinter")]
    public string OtherFilterPrinter
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return null;
            }
            else if (this.activeDirectoryConsoleConnection.OtherFilterPrinter == null)
            {
                return string.Empty;
            }
            else return this.activeDirectoryConsoleConnection.OtherFilterPrinter;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.OtherFilterPrinter != value)
            {
                this.WillChangeValue("otherFilterPrinter");
                this.activeDirectoryConsoleConnection.OtherFilterPrinter = value;
                this.DidChangeValue("otherFilterPrinter");

                this.OnPropertyChanged(nameof(this.OtherFilterPrinter));
            }
        }
    }


    [Foundation.ExportAttribute("otherFilterUser")]
    public string OtherFilterUser
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return null;
            }
            else if (this.activeDirectoryConsoleConnection.OtherFilterUser == null)
            {
                return string.Empty;
            }
            else return this.activeDirectoryConsoleConnection.OtherFilterUser;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.OtherFilterUser != value)
            {
                this.WillChangeValue("otherFilterUser");
                this.activeDirectoryConsoleConnection.OtherFilterUser = value;
                this.DidChangeValue("otherFilterUser");

                this.OnPropertyChanged(nameof(this.OtherFilterUser));
            }
        }
    }


    /// <summary>
    /// The text is passed through to the connection as an ordinary string, with the same
    /// empty-string mapping as the other text fields.
    /// </summary>
    [Foundation.ExportAttribute("password")]
    public string Password
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return null;
            }
            else if (this.activeDirectoryConsoleConnection.Password == null)
            {
                return string.Empty;
            }
            else return this.activeDirectoryConsoleConnection.Password;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.Password != value)
            {
                this.WillChangeValue("password");
                this.activeDirectoryConsoleConnection.Password = value;
                this.DidChangeValue("password");

                this.OnPropertyChanged(nameof(this.Password));
            }
        }
    }


    [Foundation.ExportAttribute("resolveIPAddress")]
    public bool ResolveIPAddress
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return false;
            }
            else return this.activeDirectoryConsoleConnection.ResolveIPAddress;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.ResolveIPAddress != value)
            {
                this.WillChangeValue("resolveIPAddress");
                this.activeDirectoryConsoleConnection.ResolveIPAddress = value;
                this.DidChangeValue("resolveIPAddress");

                this.OnPropertyChanged(nameof(this.ResolveIPAddress));
            }
        }
    }


    /// <summary>
    /// Kept apart from Password: writing one neither changes nor notifies the other in this class.
    /// </summary>
    [Foundation.ExportAttribute("safePassword")]
    public string SafePassword
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return null;
            }
            else if (this.activeDirectoryConsoleConnection.SafePassword == null)
            {
                return string.Empty;
            }
            else return this.activeDirectoryConsoleConnection.SafePassword;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.SafePassword != value)
            {
                this.WillChangeValue("safePassword");
                this.activeDirectoryConsoleConnection.SafePassword = value;
                this.DidChangeValue("safePassword");

                this.OnPropertyChanged(nameof(this.SafePassword));
            }
        }
    }


    /// <summary>
    /// Each of the four dashboard flags below follows the IsLDAPS pattern and reads false without a
    /// connection.
    /// </summary>
    [Foundation.ExportAttribute("showComputersOnDashboard")]
    public bool ShowComputersOnDashboard
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return false;
            }
            else return this.activeDirectoryConsoleConnection.ShowComputersOnDashboard;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.ShowComputersOnDashboard != value)
            {
                this.WillChangeValue("showComputersOnDashboard");
                this.activeDirectoryConsoleConnection.ShowComputersOnDashboard = value;
                this.DidChangeValue("showComputersOnDashboard");

                this.OnPropertyChanged(nameof(this.ShowComputersOnDashboard));
            }
        }
    }


    [Foundation.ExportAttribute("showGroupsOnDashboard")]
    public bool ShowGroupsOnDashboard
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return false;
            }
            else return this.activeDirectoryConsoleConnection.ShowGroupsOnDashboard;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.ShowGroupsOnDashboard != value)
            {
                this.WillChangeValue("showGroupsOnDashboard");
                this.activeDirectoryConsoleConnection.ShowGroupsOnDashboard = value;
                this.DidChangeValue("showGroupsOnDashboard");

                this.OnPropertyChanged(nameof(this.ShowGroupsOnDashboard));
            }
        }
    }


    [Foundation.ExportAttribute("showPrintersOnDashboard")]
    public bool ShowPrintersOnDashboard
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return false;
            }
            else return this.activeDirectoryConsoleConnection.ShowPrintersOnDashboard;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.ShowPrintersOnDashboard != value)
            {
                this.WillChangeValue("showPrintersOnDashboard");
                this.activeDirectoryConsoleConnection.ShowPrintersOnDashboard = value;
                this.DidChangeValue("showPrintersOnDashboard");

                this.OnPropertyChanged(nameof(this.ShowPrintersOnDashboard));
            }
        }
    }


    [Foundation.ExportAttribute("showUsersOnDashboard")]
    public bool ShowUsersOnDashboard
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return false;
            }
            else return this.activeDirectoryConsoleConnection.ShowUsersOnDashboard;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.ShowUsersOnDashboard != value)
            {
                this.WillChangeValue("showUsersOnDashboard");
                this.activeDirectoryConsoleConnection.ShowUsersOnDashboard = value;
                this.DidChangeValue("showUsersOnDashboard");

                this.OnPropertyChanged(nameof(this.ShowUsersOnDashboard));
            }
        }
    }


    /// <summary>
    /// Same string pattern as Domain; a new, empty connection reads back as an empty user name.
    /// </summary>
    [Foundation.ExportAttribute("userName")]
    public string UserName
    {
        get
        {
            if (this.activeDirectoryConsoleConnection == null)
            {
                return null;
            }
            else if (this.activeDirectoryConsoleConnection.UserName == null)
            {
                return string.Empty;
            }
            else return this.activeDirectoryConsoleConnection.UserName;
        }
        set
        {
            if (this.activeDirectoryConsoleConnection.UserName != value)
            {
                this.WillChangeValue("userName");
                this.activeDirectoryConsoleConnection.UserName = value;
                this.DidChangeValue("userName");

                this.OnPropertyChanged(nameof(this.UserName));
            }
        }
    }



    /// <summary>
    /// KVO asks this per key. Returning false for keys whose setters call
    /// WillChangeValue/DidChangeValue themselves stops observers from getting a second, automatic
    /// notification for the same write, and from getting one for writes that change nothing.
    /// </summary>
    [Foundation.ExportAttribute("automaticallyNotifiesObserversForKey:")]
    public new static bool AutomaticallyNotifiesObserversForKey(string key)
    {
        // If the NSObject default already declines automatic notification for a key, that answer
        // is kept.
        if (!Foundation.NSObject.AutomaticallyNotifiesObserversForKey(key))
        {
            return false;
        }
        else if (KeysIgnoringAutoNotification != null && KeysIgnoringAutoNotification.Contains(key))
        {
            // Keys in the optional extra list are also excluded before the fixed list below is
            // checked.
            return false;
        }
        else
        {
            // The cases are the seventeen keys with hand-written notifying setters, plus
            // domainType.
            switch (key)
            {
                case "domain":
                case "host":
                case "isLDAPS":
                case "lDAPSCustomPort":
                case "organisationalUnit":
                case "otherFilterComputer":
                case "otherFilterGroup":
                case "otherFilterPrinter":
                case "otherFilterUser":
                case "password":
                case "resolveIPAddress":
                case "safePassword":
                case "showComputersOnDashboard":
                case "showGroupsOnDashboard":
                case "showPrintersOnDashboard":
                case "showUsersOnDashboard":
                case "userName":
                // domainType is listed because its setter also posts will/did-change by hand, on
                // every write.
                case "domainType":
                return false;
            }
            // Any other key, such as the read-only availableDomainTypes, keeps automatic
            // notification.
            return true;
        }
    }

    /// <summary>
    /// Choice list for the domain type binding. It is built once, so every read returns the same
    /// NSArray instance.
    /// </summary>
    [Foundation.ExportAttribute("availableDomainTypes")]
    public Foundation.NSArray AvailableDomainTypes
    {
        get {
            if (this.availableDomainTypes == null)
            {
                // Built by UIHelper.GetEnumValues from the domain type enum; null is passed as its
                // only argument.
                this.availableDomainTypes = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.ActiveDirectoryDomainType>(null);
            }
            return this.availableDomainTypes;
        }
    }

    /// <summary>
    /// Binding for the selected domain type: reads the choice of AvailableDomainTypes that holds the
    /// stored selection. A null selection, or a value outside the
    /// enum, falls back to Auto, so the entry never stores an undefined controller selection.
    /// Observers are notified on every write, even when the value does not change.
    /// </summary>
    [Foundation.ExportAttribute("domainType")]
    public EnumValueModel DomainTypeValue
    {
        // Converts the cached NSArray to a managed array on every read and returns the first entry
        // whose Value equals the stored selection. If no entry matches, it returns null, and the
        // bound control shows no selection.
        get => this.AvailableDomainTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(this.IsSelectedDomainType);
        set
        {
            // Posted before any check, so observers hear about the write even when it ends up
            // storing Auto or the value already stored.
            this.WillChangeValue("domainType");

            // Enum.IsDefined checks value.Value against the domain type enum's defined members. A
            // model whose Value matches no member is treated like null.
            if (value is null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.ActiveDirectoryDomainType), value.Value))
            {
                this.activeDirectoryConsoleConnection.DomainControllerSelection = (Daldevel.RemoteDesktopManager.ActiveDirectoryDomainType)ActiveDirectoryDomainType.Auto;
            }
            else
            {
                // A defined value is cast back to the enum and stored as the controller selection.
                this.activeDirectoryConsoleConnection.DomainControllerSelection = (Daldevel.RemoteDesktopManager.ActiveDirectoryDomainType)value.Value;
            }

            // Only KVO observers are told about this change; no OnPropertyChanged is raised here.
            this.DidChangeValue("domainType");
        }
    }

    /// <summary>
    /// Predicate for the getter. It compares the entry's integer Value with the stored selection
    /// cast to int, so a match depends only on the numeric value and never on the entry's label.
    /// </summary>
    bool IsSelectedDomainType(EnumValueModel val) => val.Value == (int)this.activeDirectoryConsoleConnection.DomainControllerSelection;
}
