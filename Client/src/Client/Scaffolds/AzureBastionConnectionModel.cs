/*
 * Lets Cocoa key-value bindings edit one cloud-bastion connection entry in place, through
 * Objective-C-visible properties that read and write the entry held in the base connection slot.
 * Each plain setter compares the new value with the stored one, wraps the write in will-change and
 * did-change calls, then raises the .NET property-changed event. Three enum choices are offered as
 * lists of EnumValueModel items that are built lazily and cached. The selection properties turn an
 * item back into the stored enum by its integer value, and fall back to a default when the item is
 * null or undefined. The static automaticallyNotifiesObserversForKey: override turns off automatic
 * observation for each key that is notified by hand, so that key list and the setters must be
 * changed together.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds;

/// <summary>
/// Editing model that exposes one cloud-bastion entry to Cocoa bindings. It uses the same
/// null-to-empty getters, change-only setters and manual notification as the directory-console
/// model.
/// </summary>
public class AzureBastionConnectionModel : BaseConnectionModel
{
    /// <summary>
    /// Set only by the wrapping constructor. The native-handle and protected constructors leave it
    /// null, so code that reads it must handle a model built either of those ways.
    /// </summary>
    readonly Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine;

    /// <summary>
    /// Extra keys that must never be notified automatically. It is consulted only when it is not
    /// null.
    /// </summary>
    static readonly string[] KeysIgnoringAutoNotification;

    /// <summary>
    /// Backing store for AvailableAzureCloud. It stays null until the first read of that property
    /// and is never reset afterwards.
    /// </summary>
    Foundation.NSArray availableAzureCloud;

    /// <summary>
    /// Backing store for AvailableConnectionMode, filled on the first read and then reused by
    /// SelectedConnectionMode on every lookup.
    /// </summary>
    Foundation.NSArray availableConnectionMode;

    /// <summary>
    /// Backing store for AvailableProxyType, filled on the first read and then reused by
    /// SelectedProxyType on every lookup.
    /// </summary>
    Foundation.NSArray availableProxyType;

    /// <summary>
    /// Native-handle constructor. It attaches a new empty entry so the bindings can read fields
    /// before a real entry is assigned.
    /// </summary>
    public AzureBastionConnectionModel(ObjCRuntime.NativeHandle handle) : base(handle)
    {
        // The base handle constructor runs first. This assignment then goes through the protected
        // setter into the base slot, so the typed getter casts it back without error.
        azureBastionConnection = new Daldevel.RemoteDesktopManager.Business.AzureBastionConnection();
    }

    /// <summary>
    /// Typed view over the base connection slot. The cast throws if the slot holds another
    /// connection type.
    /// </summary>
    protected Daldevel.RemoteDesktopManager.Business.AzureBastionConnection azureBastionConnection
    {
        // Casting a null slot yields null rather than throwing, and each getter's null check
        // depends on that. A slot holding any other connection type throws on every property read.
        get => (Daldevel.RemoteDesktopManager.Business.AzureBastionConnection)this.baseConnection;
        set => this.baseConnection = value;
    }

    /// <summary>
    /// Wraps an existing entry, which the form then edits in place.
    /// </summary>
    public AzureBastionConnectionModel(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.AzureBastionConnection azureBastionConnection)
    {
        // The entry goes into the shared base slot, not into a field of this class. If the caller
        // passes null, the getters return their defaults, but every setter dereferences the entry
        // and throws.
        this.azureBastionConnection = azureBastionConnection;
        this.engine = engine;
    }

    /// <summary>
    /// Attaches no entry and sets no engine. A subclass that uses it has to assign
    /// azureBastionConnection before any setter or selection lookup runs, since those dereference
    /// the entry without checking it.
    /// </summary>
    protected AzureBastionConnectionModel()
    {

    }




    [Foundation.ExportAttribute("azCliAuthentication")]
    public bool AzCliAuthentication
    {
        // Returns false when no entry is attached, so a bound checkbox shows unchecked instead of
        // receiving nil.
        get
        {
            if (this.azureBastionConnection == null)
            {
                return false;
            }
            else return this.azureBastionConnection.AzCliAuthentication;
        }
        set
        {
            // Writing back the current value does nothing at all, so no notifications are sent and
            // no event is raised.
            if (this.azureBastionConnection.AzCliAuthentication != value)
            {
                // The will-change call has to come before the write and the did-change call after
                // it, so that observers can compare the old value with the new one.
                this.WillChangeValue("azCliAuthentication");
                this.azureBastionConnection.AzCliAuthentication = value;
                this.DidChangeValue("azCliAuthentication");

                // Raised only after the Cocoa notification has finished, so a .NET listener that
                // reads the property sees the stored value.
                this.OnPropertyChanged(nameof(this.AzCliAuthentication));
            }
        }
    }


    /// <summary>
    /// Empty string rather than null when the stored ID is missing, so bound text fields always get
    /// a string. The setter assumes an entry is attached.
    /// </summary>
    [Foundation.ExportAttribute("credentialConnectionID")]
    public string CredentialConnectionID
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return null;
            }
            else if (this.azureBastionConnection.CredentialConnectionID == null)
            {
                return string.Empty;
            }
            else return this.azureBastionConnection.CredentialConnectionID;
        }
        set
        {
            // The comparison uses string value equality, and null counts as different from an
            // empty string. For example, when the stored ID is null the getter shows an empty
            // string, yet a binding that writes that empty string back still passes this test,
            // notifies observers and stores the empty string.
            if (this.azureBastionConnection.CredentialConnectionID != value)
            {
                this.WillChangeValue("credentialConnectionID");
                this.azureBastionConnection.CredentialConnectionID = value;
                this.DidChangeValue("credentialConnectionID");

                this.OnPropertyChanged(nameof(this.CredentialConnectionID));
            }
        }
    }


    [Foundation.ExportAttribute("credentialRepositoryID")]
    public string CredentialRepositoryID
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return null;
            }
            else if (this.azureBastionConnection.CredentialRepositoryID == null)
            {
                return string.Empty;
            }
            else return this.azureBastionConnection.CredentialRepositoryID;
        }
        set
        {
            // Same rule as the connection ID: null and the empty string are distinct values here,
            // so the first write-back of an empty field replaces a stored null.
            if (this.azureBastionConnection.CredentialRepositoryID != value)
            {
                this.WillChangeValue("credentialRepositoryID");
                this.azureBastionConnection.CredentialRepositoryID = value;
                this.DidChangeValue("credentialRepositoryID");

                this.OnPropertyChanged(nameof(this.CredentialRepositoryID));
            }
        }
    }


    [Foundation.ExportAttribute("host")]
    public string Host
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return null;
            }
            else if (this.azureBastionConnection.Host == null)
            {
                return string.Empty;
            }
            else return this.azureBastionConnection.Host;
        }
        set
        {
            // The value is stored exactly as received, with no trimming or format check, so
            // whitespace typed in the field stays in the entry.
            if (this.azureBastionConnection.Host != value)
            {
                this.WillChangeValue("host");
                this.azureBastionConnection.Host = value;
                this.DidChangeValue("host");

                this.OnPropertyChanged(nameof(this.Host));
            }
        }
    }


    [Foundation.ExportAttribute("interactiveAuthentication")]
    public bool InteractiveAuthentication
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return false;
            }
            else return this.azureBastionConnection.InteractiveAuthentication;
        }
        set
        {
            // Each authentication flag is a separate field and key. Setting one here neither
            // clears the others nor notifies their keys.
            if (this.azureBastionConnection.InteractiveAuthentication != value)
            {
                this.WillChangeValue("interactiveAuthentication");
                this.azureBastionConnection.InteractiveAuthentication = value;
                this.DidChangeValue("interactiveAuthentication");

                this.OnPropertyChanged(nameof(this.InteractiveAuthentication));
            }
        }
    }


    [Foundation.ExportAttribute("loginHint")]
    public string LoginHint
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return null;
            }
            else if (this.azureBastionConnection.LoginHint == null)
            {
                return string.Empty;
            }
            else return this.azureBastionConnection.LoginHint;
        }
        set
        {
            // Follows the same compare, notify, then raise pattern as Host. The stored value can
            // become null only when a binding writes nil.
            if (this.azureBastionConnection.LoginHint != value)
            {
                this.WillChangeValue("loginHint");
                this.azureBastionConnection.LoginHint = value;
                this.DidChangeValue("loginHint");

                this.OnPropertyChanged(nameof(this.LoginHint));
            }
        }
    }


    [Foundation.ExportAttribute("powerShellAuthentication")]
    public bool PowerShellAuthentication
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return false;
            }
            else return this.azureBastionConnection.PowerShellAuthentication;
        }
        set
        {
            // Toggling this flag changes only its own field. Any exclusivity between the
            // authentication options would have to come from elsewhere, because this setter does
            // not enforce it.
            if (this.azureBastionConnection.PowerShellAuthentication != value)
            {
                this.WillChangeValue("powerShellAuthentication");
                this.azureBastionConnection.PowerShellAuthentication = value;
                this.DidChangeValue("powerShellAuthentication");

                this.OnPropertyChanged(nameof(this.PowerShellAuthentication));
            }
        }
    }


    [Foundation.ExportAttribute("proxyCredentialConnectionID")]
    public string ProxyCredentialConnectionID
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return null;
            }
            else if (this.azureBastionConnection.ProxyCredentialConnectionID == null)
            {
                return string.Empty;
            }
            else return this.azureBastionConnection.ProxyCredentialConnectionID;
        }
        set
        {
            // An ID that is absent stays null in the entry, and the getter shows it as an empty
            // string.
            if (this.azureBastionConnection.ProxyCredentialConnectionID != value)
            {
                this.WillChangeValue("proxyCredentialConnectionID");
                this.azureBastionConnection.ProxyCredentialConnectionID = value;
                this.DidChangeValue("proxyCredentialConnectionID");

                this.OnPropertyChanged(nameof(this.ProxyCredentialConnectionID));
            }
        }
    }


    [Foundation.ExportAttribute("proxyHost")]
    public string ProxyHost
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return null;
            }
            else if (this.azureBastionConnection.ProxyHost == null)
            {
                return string.Empty;
            }
            else return this.azureBastionConnection.ProxyHost;
        }
        set
        {
            // A change of host does not touch the port, and no notification is sent for
            // proxyHostPort.
            if (this.azureBastionConnection.ProxyHost != value)
            {
                this.WillChangeValue("proxyHost");
                this.azureBastionConnection.ProxyHost = value;
                this.DidChangeValue("proxyHost");

                this.OnPropertyChanged(nameof(this.ProxyHost));
            }
        }
    }


    /// <summary>
    /// Zero is returned when no entry is attached.
    /// </summary>
    [Foundation.ExportAttribute("proxyHostPort")]
    public int ProxyHostPort
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return default(int);
            }
            else return this.azureBastionConnection.ProxyHostPort;
        }
        set
        {
            // No range check is applied. Any int, including zero, a negative value or one above
            // 65535, is stored as received.
            if (this.azureBastionConnection.ProxyHostPort != value)
            {
                this.WillChangeValue("proxyHostPort");
                this.azureBastionConnection.ProxyHostPort = value;
                this.DidChangeValue("proxyHostPort");

                this.OnPropertyChanged(nameof(this.ProxyHostPort));
            }
        }
    }


    [Foundation.ExportAttribute("proxyPassword")]
    public string ProxyPassword
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return null;
            }
            else if (this.azureBastionConnection.ProxyPassword == null)
            {
                return string.Empty;
            }
            else return this.azureBastionConnection.ProxyPassword;
        }
        set
        {
            // This field is separate from SafeProxyPassword. Writing one does not change the other
            // or notify the other's key.
            if (this.azureBastionConnection.ProxyPassword != value)
            {
                this.WillChangeValue("proxyPassword");
                this.azureBastionConnection.ProxyPassword = value;
                this.DidChangeValue("proxyPassword");

                this.OnPropertyChanged(nameof(this.ProxyPassword));
            }
        }
    }


    [Foundation.ExportAttribute("proxyUseCredentialRepository")]
    public bool ProxyUseCredentialRepository
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return false;
            }
            else return this.azureBastionConnection.ProxyUseCredentialRepository;
        }
        set
        {
            // Only the flag is stored. The credential ID fields are neither cleared nor notified
            // when it changes.
            if (this.azureBastionConnection.ProxyUseCredentialRepository != value)
            {
                this.WillChangeValue("proxyUseCredentialRepository");
                this.azureBastionConnection.ProxyUseCredentialRepository = value;
                this.DidChangeValue("proxyUseCredentialRepository");

                this.OnPropertyChanged(nameof(this.ProxyUseCredentialRepository));
            }
        }
    }


    [Foundation.ExportAttribute("proxyUsername")]
    public string ProxyUsername
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return null;
            }
            else if (this.azureBastionConnection.ProxyUsername == null)
            {
                return string.Empty;
            }
            else return this.azureBastionConnection.ProxyUsername;
        }
        set
        {
            // Uses the same null-to-empty getter as the other text fields, so an empty text box
            // and a missing user name look the same in the form.
            if (this.azureBastionConnection.ProxyUsername != value)
            {
                this.WillChangeValue("proxyUsername");
                this.azureBastionConnection.ProxyUsername = value;
                this.DidChangeValue("proxyUsername");

                this.OnPropertyChanged(nameof(this.ProxyUsername));
            }
        }
    }


    [Foundation.ExportAttribute("resourceGroup")]
    public string ResourceGroup
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return null;
            }
            else if (this.azureBastionConnection.ResourceGroup == null)
            {
                return string.Empty;
            }
            else return this.azureBastionConnection.ResourceGroup;
        }
        set
        {
            // Stored exactly as written, so a stored value that differs only in letter case still
            // counts as a change.
            if (this.azureBastionConnection.ResourceGroup != value)
            {
                this.WillChangeValue("resourceGroup");
                this.azureBastionConnection.ResourceGroup = value;
                this.DidChangeValue("resourceGroup");

                this.OnPropertyChanged(nameof(this.ResourceGroup));
            }
        }
    }


    [Foundation.ExportAttribute("safeProxyPassword")]
    public string SafeProxyPassword
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return null;
            }
            else if (this.azureBastionConnection.SafeProxyPassword == null)
            {
                return string.Empty;
            }
            else return this.azureBastionConnection.SafeProxyPassword;
        }
        set
        {
            // Its notification key is independent of proxyPassword, so observers of each field are
            // told only about their own field.
            if (this.azureBastionConnection.SafeProxyPassword != value)
            {
                this.WillChangeValue("safeProxyPassword");
                this.azureBastionConnection.SafeProxyPassword = value;
                this.DidChangeValue("safeProxyPassword");

                this.OnPropertyChanged(nameof(this.SafeProxyPassword));
            }
        }
    }


    [Foundation.ExportAttribute("subscriptionID")]
    public string SubscriptionID
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return null;
            }
            else if (this.azureBastionConnection.SubscriptionID == null)
            {
                return string.Empty;
            }
            else return this.azureBastionConnection.SubscriptionID;
        }
        set
        {
            // Like the other IDs, the value is kept as plain text with no validation at this
            // layer.
            if (this.azureBastionConnection.SubscriptionID != value)
            {
                this.WillChangeValue("subscriptionID");
                this.azureBastionConnection.SubscriptionID = value;
                this.DidChangeValue("subscriptionID");

                this.OnPropertyChanged(nameof(this.SubscriptionID));
            }
        }
    }


    [Foundation.ExportAttribute("tenantID")]
    public string TenantID
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return null;
            }
            else if (this.azureBastionConnection.TenantID == null)
            {
                return string.Empty;
            }
            else return this.azureBastionConnection.TenantID;
        }
        set
        {
            // Whenever the value changes, both the Cocoa observers and the .NET listeners are
            // notified, in that order.
            if (this.azureBastionConnection.TenantID != value)
            {
                this.WillChangeValue("tenantID");
                this.azureBastionConnection.TenantID = value;
                this.DidChangeValue("tenantID");

                this.OnPropertyChanged(nameof(this.TenantID));
            }
        }
    }


    [Foundation.ExportAttribute("useMyAccountSettings")]
    public bool UseMyAccountSettings
    {
        get
        {
            if (this.azureBastionConnection == null)
            {
                return false;
            }
            else return this.azureBastionConnection.UseMyAccountSettings;
        }
        set
        {
            if (this.azureBastionConnection.UseMyAccountSettings != value)
            {
                // Only this flag is stored. Fields that the flag might make irrelevant keep their
                // values.
                this.WillChangeValue("useMyAccountSettings");
                this.azureBastionConnection.UseMyAccountSettings = value;
                this.DidChangeValue("useMyAccountSettings");

                this.OnPropertyChanged(nameof(this.UseMyAccountSettings));
            }
        }
    }



    /// <summary>
    /// Each key listed here has a setter that calls WillChangeValue and DidChangeValue itself.
    /// Removing a key from the list makes notifications double; adding a key without manual calls
    /// silences it. The selected* keys are listed too, since their setters also notify by hand.
    /// </summary>
    [Foundation.ExportAttribute("automaticallyNotifiesObserversForKey:")]
    public new static bool AutomaticallyNotifiesObserversForKey(string key)
    {
        // The base NSObject answer is checked first, so a key the base already excludes stays
        // excluded no matter what this list says.
        if (!Foundation.NSObject.AutomaticallyNotifiesObserversForKey(key))
        {
            return false;
        }
        else if (KeysIgnoringAutoNotification != null && KeysIgnoringAutoNotification.Contains(key))
        {
            return false;
        }
        else
        {
            switch (key)
            {
                case "azCliAuthentication":
                case "credentialConnectionID":
                case "credentialRepositoryID":
                case "host":
                case "interactiveAuthentication":
                case "loginHint":
                case "powerShellAuthentication":
                case "proxyCredentialConnectionID":
                case "proxyHost":
                case "proxyHostPort":
                case "proxyPassword":
                case "proxyUseCredentialRepository":
                case "proxyUsername":
                case "resourceGroup":
                case "safeProxyPassword":
                case "subscriptionID":
                case "tenantID":
                case "useMyAccountSettings":
                case "selectedAzureCloud":
                case "selectedConnectionMode":
                case "selectedProxyType":
                return false;
            }
            // Any key not listed keeps automatic observation. For example, the three available*
            // list keys fall through to here and return true.
            return true;
        }
    }

    /// <summary>
    /// The three choice lists are built once on first access and then cached, so the drop-down
    /// bindings keep seeing the same array instance.
    /// </summary>
    [Foundation.ExportAttribute("availableAzureCloud")]
    public Foundation.NSArray AvailableAzureCloud
    {
        get {
            // The null argument is passed to the helper unchanged. The list it returns is stored,
            // so later reads skip the helper.
            if (this.availableAzureCloud == null)
            {
                this.availableAzureCloud = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.AzureCloud>(null);
            }
            return this.availableAzureCloud;
        }
    }

    [Foundation.ExportAttribute("availableConnectionMode")]
    public Foundation.NSArray AvailableConnectionMode
    {
        get {
            // Cached on the first read. Every later read, including each SelectedConnectionMode
            // lookup, returns this same array instance.
            if (this.availableConnectionMode == null)
            {
                this.availableConnectionMode = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.AzureBastionVPNMode>(null);
            }
            return this.availableConnectionMode;
        }
    }

    [Foundation.ExportAttribute("availableProxyType")]
    public Foundation.NSArray AvailableProxyType
    {
        get {
            // Built once from the proxy-type enum. Later reads, including each SelectedProxyType
            // lookup, reuse the cached array.
            if (this.availableProxyType == null)
            {
                this.availableProxyType = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.AzureBastionProxyType>(null);
            }
            return this.availableProxyType;
        }
    }

    /// <summary>
    /// Write-only selection setters. A null or undefined value falls back to a fixed default:
    /// Global for the cloud, Elevated for the connection mode and None for the proxy type. The
    /// stored enum therefore always holds a defined member.
    /// </summary>
    [Foundation.ExportAttribute("selectedAzureCloud")]
    public EnumValueModel SelectedAzureCloud
    {
        set
        {
            // Notifies observers on every write, including writes of an unchanged value, unlike
            // the field setters above.
            this.WillChangeValue("selectedAzureCloud");

            // A null item, or an item whose Value names no member of the enum, takes the first
            // branch. Only a defined value reaches the entry directly.
            if (value is null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.AzureCloud), value.Value))
            {
                this.azureBastionConnection.AzureCloud = (Daldevel.RemoteDesktopManager.AzureCloud)AzureCloud.Global;
            }
            else
            {
                this.azureBastionConnection.AzureCloud = (Daldevel.RemoteDesktopManager.AzureCloud)value.Value;
            }

            // Called after the stored value has changed, so observers that re-read the key see the
            // new cloud. These selection setters raise no .NET property-changed event.
            this.DidChangeValue("selectedAzureCloud");
        }
    }

    [Foundation.ExportAttribute("selectedConnectionMode")]
    public EnumValueModel SelectedConnectionMode
    {
        // Converts the cached array to a managed array on each read and returns the first item
        // whose Value equals the stored mode. It returns null if no item matches.
        get => AvailableConnectionMode.ToManagedArray<EnumValueModel>().FirstOrDefault(IsSelectedConnectionMode);

        set
        {
            this.WillChangeValue("selectedConnectionMode");

            // Any null or undefined input makes the entry store Elevated, so the getter always
            // finds a matching item when the list contains Elevated.
            if (value is null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.AzureBastionVPNMode), value.Value))
            {
                this.azureBastionConnection.VPNMode = (Daldevel.RemoteDesktopManager.AzureBastionVPNMode)AzureBastionVPNMode.Elevated;
            }
            else
            {
                this.azureBastionConnection.VPNMode = (Daldevel.RemoteDesktopManager.AzureBastionVPNMode)value.Value;
            }

            this.DidChangeValue("selectedConnectionMode");
        }
    }

    [Foundation.ExportAttribute("selectedProxyType")]
    public EnumValueModel SelectedProxyType
    {
        // The lookup runs against the current proxy type on every read, so the selection reflects
        // the entry even after it is changed outside the model.
        get => AvailableProxyType.ToManagedArray<EnumValueModel>().FirstOrDefault(IsSelectedProxyType);

        set
        {
            this.WillChangeValue("selectedProxyType");

            // When the input is null or undefined, the stored type becomes None.
            if (value is null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.AzureBastionProxyType), value.Value))
            {
                this.azureBastionConnection.ProxyType = (Daldevel.RemoteDesktopManager.AzureBastionProxyType)AzureBastionProxyType.None;
            }
            else
            {
                this.azureBastionConnection.ProxyType = (Daldevel.RemoteDesktopManager.AzureBastionProxyType)value.Value;
            }

            // As with the other selections, the did-change call comes after the store, and
            // observers are notified even when the type is unchanged.
            this.DidChangeValue("selectedProxyType");
        }
    }

    /// <summary>
    /// Drop-down items match the stored enum by integer value, so the item order in the available
    /// lists does not matter.
    /// </summary>
    bool IsSelectedAzureCloud(EnumValueModel v) => v.Value == (int)this.azureBastionConnection.AzureCloud;

    /// <summary>
    /// Used by the SelectedConnectionMode getter. The cast turns the stored mode into the integer
    /// it compares against each item's Value.
    /// </summary>
    bool IsSelectedConnectionMode(EnumValueModel v) => v.Value == (int)this.azureBastionConnection.VPNMode;

    /// <summary>
    /// Used by the SelectedProxyType getter. An item matches only when its Value equals the stored
    /// type's integer value.
    /// </summary>
    bool IsSelectedProxyType(EnumValueModel v) => v.Value == (int)this.azureBastionConnection.ProxyType;
}
