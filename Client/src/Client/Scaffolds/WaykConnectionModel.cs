/*
 * Wraps a WaykConnection business object in an NSObject so that Cocoa bindings can read and edit
 * it through exported key-value coding keys. Each plain property reads through to the wrapped
 * connection and falls back to false, 0, null or an empty string. Its setter posts will/did change
 * notifications around the write and then raises the .NET PropertyChanged event. Automatic KVO
 * notification is switched off for every exported key that has a setter, so the manual calls in
 * the setters are what observers receive. Enum choices and Wayk Den sources are offered as lazily
 * cached NSArrays. The selected item is found on each read by matching the connection's stored
 * value against the matching array.
 */
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using WaykAuthType = Daldevel.Hub.Interoperability.Common.WaykAuthType;
using WaykQualityMode = Daldevel.Hub.Interoperability.Common.WaykQualityMode;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Client.Scaffolds
{
    /// <summary>
    /// Most values live in the wrapped connection, and the setters write to that object. Only the
    /// cached arrays and the two standalone enum fields are held by the model itself.
    /// </summary>
    public class WaykConnectionModel : NSObject
    {
        /// <summary>
        /// Keys in this array lose automatic KVO before the switch below is consulted. A null array
        /// is treated as empty, so in that case only the switch decides.
        /// </summary>
        private static readonly string[] ExcludedObserversKeys;

        /// <summary>
        /// Backs every plain property, every selection getter and setter, and every compare helper.
        /// The getters guard against null, but the setters and compare helpers read it without a
        /// check, so they need a connection to be present.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.WaykConnection waykConnection;

        /// <summary>
        /// Filled on the first read of denSources and never rebuilt. Connections added to or
        /// removed from the manager later do not show up in this model.
        /// </summary>
        private NSArray availableDenSources;

        /// <summary>
        /// Like the den-source list, the three enum lists are built on first access and then
        /// reused. The selection getters search them again on every read.
        /// </summary>
        private NSArray availableQualityModes;

        private NSArray availablePreferredAuthTypes;

        private NSArray availableUseOpenGL;

        /// <summary>
        /// Backing store for the exported preferredAuthType key only. It is separate from the
        /// connection's PreferredAuthType, which the authType selection reads and writes.
        /// </summary>
        private WaykAuthType preferredAuthType;

        /// <summary>
        /// Backing store for the qualityMode key only. The quality selection uses the connection's
        /// QualityMode instead.
        /// </summary>
        private WaykQualityMode qualityMode;

        /// <summary>
        /// Used when the native side creates the object from a handle. A fresh WaykConnection is
        /// made so that the getters and setters have an object to work on.
        /// </summary>
        public WaykConnectionModel(IntPtr handle) : base(handle)
        {
            this.waykConnection = new Daldevel.RemoteDesktopManager.Business.WaykConnection();
        }

        /// <summary>
        /// Keeps the caller's connection, so edits made through this model change that same object.
        /// </summary>
        public WaykConnectionModel(Daldevel.RemoteDesktopManager.Business.WaykConnection waykConnection)
        {
            this.waykConnection = waykConnection;
        }

        /// <summary>
        /// Raised by the plain setters after the did-change call. It carries the C# property name,
        /// such as "AuthTimeout", rather than the KVC key "authTimeout". The selection and enum
        /// setters further down do not raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The handler is read once into a local, so the null check and the call use the same
            // delegate.
            var handler = this.PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// This is the pattern shared by every plain property. The getter returns 0 when no
        /// connection is held. The setter compares first, so writing the current value sends
        /// neither KVO nor PropertyChanged. The will and did calls bracket the write, so KVO can
        /// capture the old value before it changes and the new value after.
        /// </summary>
        [Export("authTimeout")]
        public int AuthTimeout
        {
            get
            {
                return this.waykConnection?.AuthTimeout ?? 0;
            }
            set
            {
                if (this.waykConnection.AuthTimeout != value)
                {
                    this.WillChangeValue("authTimeout");
                    this.waykConnection.AuthTimeout = value;
                    this.DidChangeValue("authTimeout");
                    this.OnPropertyChanged("AuthTimeout");
                }
            }
        }

        [Export("connected")]
        public bool Connected
        {
            get
            {
                return this.waykConnection?.Connected ?? false;
            }
            set
            {
                if (this.waykConnection.Connected != value)
                {
                    this.WillChangeValue("connected");
                    this.waykConnection.Connected = value;
                    this.DidChangeValue("connected");
                    this.OnPropertyChanged("Connected");
                }
            }
        }

        /// <summary>
        /// String properties turn a stored null into an empty string on read, but the setter
        /// compares against the raw stored value. Example: with DenAddress null, the getter shows
        /// "". A binding that writes "" then finds null != "", so will/did and PropertyChanged fire
        /// and "" is stored. With no connection, the getter returns null rather than "".
        /// </summary>
        [Export("denAddress")]
        public string DenAddress
        {
            get
            {
                return this.waykConnection == null ? null : this.waykConnection.DenAddress ?? string.Empty;
            }
            set
            {
                if (this.waykConnection.DenAddress != value)
                {
                    this.WillChangeValue("denAddress");
                    this.waykConnection.DenAddress = value;
                    this.DidChangeValue("denAddress");
                    this.OnPropertyChanged("DenAddress");
                }
            }
        }

        [Export("disableFullWindowDrag")]
        public bool DisableFullWindowDrag
        {
            get
            {
                return this.waykConnection?.DisableFullWindowDrag ?? false;
            }
            set
            {
                if (this.waykConnection.DisableFullWindowDrag != value)
                {
                    this.WillChangeValue("disableFullWindowDrag");
                    this.waykConnection.DisableFullWindowDrag = value;
                    this.DidChangeValue("disableFullWindowDrag");
                    this.OnPropertyChanged("DisableFullWindowDrag");
                }
            }
        }

        [Export("disableMenuAnimation")]
        public bool DisableMenuAnimation
        {
            get
            {
                return this.waykConnection?.DisableMenuAnimation ?? false;
            }
            set
            {
                if (this.waykConnection.DisableMenuAnimation != value)
                {
                    this.WillChangeValue("disableMenuAnimation");
                    this.waykConnection.DisableMenuAnimation = value;
                    this.DidChangeValue("disableMenuAnimation");
                    this.OnPropertyChanged("DisableMenuAnimation");
                }
            }
        }

        [Export("disableWallpaper")]
        public bool DisableWallpaper
        {
            get
            {
                return this.waykConnection?.DisableWallpaper ?? false;
            }
            set
            {
                if (this.waykConnection.DisableWallpaper != value)
                {
                    this.WillChangeValue("disableWallpaper");
                    this.waykConnection.DisableWallpaper = value;
                    this.DidChangeValue("disableWallpaper");
                    this.OnPropertyChanged("DisableWallpaper");
                }
            }
        }

        [Export("domain")]
        public string Domain
        {
            get
            {
                return this.waykConnection == null ? null : this.waykConnection.Domain ?? string.Empty;
            }
            set
            {
                if (this.waykConnection.Domain != value)
                {
                    this.WillChangeValue("domain");
                    this.waykConnection.Domain = value;
                    this.DidChangeValue("domain");
                    this.OnPropertyChanged("Domain");
                }
            }
        }

        [Export("host")]
        public string Host
        {
            get
            {
                return this.waykConnection == null ? null : this.waykConnection.Host ?? string.Empty;
            }
            set
            {
                if (this.waykConnection.Host != value)
                {
                    this.WillChangeValue("host");
                    this.waykConnection.Host = value;
                    this.DidChangeValue("host");
                    this.OnPropertyChanged("Host");
                }
            }
        }

        [Export("logPath")]
        public string LogPath
        {
            get
            {
                return this.waykConnection == null ? null : this.waykConnection.LogPath ?? string.Empty;
            }
            set
            {
                if (this.waykConnection.LogPath != value)
                {
                    this.WillChangeValue("logPath");
                    this.waykConnection.LogPath = value;
                    this.DidChangeValue("logPath");
                    this.OnPropertyChanged("LogPath");
                }
            }
        }

        [Export("password")]
        public string Password
        {
            get
            {
                return this.waykConnection == null ? null : this.waykConnection.Password ?? string.Empty;
            }
            set
            {
                if (this.waykConnection.Password != value)
                {
                    this.WillChangeValue("password");
                    this.waykConnection.Password = value;
                    this.DidChangeValue("password");
                    this.OnPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// Any int is passed through without a range check here. The getter also returns 0 when
        /// there is no connection, so a 0 does not tell which case applies.
        /// </summary>
        [Export("port")]
        public int Port
        {
            get
            {
                return this.waykConnection?.Port ?? 0;
            }
            set
            {
                if (this.waykConnection.Port != value)
                {
                    this.WillChangeValue("port");
                    this.waykConnection.Port = value;
                    this.DidChangeValue("port");
                    this.OnPropertyChanged("Port");
                }
            }
        }

        [Export("registered")]
        public bool Registered
        {
            get
            {
                return this.waykConnection?.Registered ?? false;
            }
            set
            {
                if (this.waykConnection.Registered != value)
                {
                    this.WillChangeValue("registered");
                    this.waykConnection.Registered = value;
                    this.DidChangeValue("registered");
                    this.OnPropertyChanged("Registered");
                }
            }
        }

        [Export("safePassword")]
        public string SafePassword
        {
            get
            {
                return this.waykConnection == null ? null : this.waykConnection.SafePassword ?? string.Empty;
            }
            set
            {
                if (this.waykConnection.SafePassword != value)
                {
                    this.WillChangeValue("safePassword");
                    this.waykConnection.SafePassword = value;
                    this.DidChangeValue("safePassword");
                    this.OnPropertyChanged("SafePassword");
                }
            }
        }

        [Export("scaled")]
        public bool Scaled
        {
            get
            {
                return this.waykConnection?.Scaled ?? false;
            }
            set
            {
                if (this.waykConnection.Scaled != value)
                {
                    this.WillChangeValue("scaled");
                    this.waykConnection.Scaled = value;
                    this.DidChangeValue("scaled");
                    this.OnPropertyChanged("Scaled");
                }
            }
        }

        [Export("srdID")]
        public string SrdID
        {
            get
            {
                return this.waykConnection == null ? null : this.waykConnection.SrdID ?? string.Empty;
            }
            set
            {
                if (this.waykConnection.SrdID != value)
                {
                    this.WillChangeValue("srdID");
                    this.waykConnection.SrdID = value;
                    this.DidChangeValue("srdID");
                    this.OnPropertyChanged("SrdID");
                }
            }
        }

        [Export("standalone")]
        public bool Standalone
        {
            get
            {
                return this.waykConnection?.Standalone ?? false;
            }
            set
            {
                if (this.waykConnection.Standalone != value)
                {
                    this.WillChangeValue("standalone");
                    this.waykConnection.Standalone = value;
                    this.DidChangeValue("standalone");
                    this.OnPropertyChanged("Standalone");
                }
            }
        }

        [Export("uniqueID")]
        public string UniqueID
        {
            get
            {
                return this.waykConnection == null ? null : this.waykConnection.UniqueID ?? string.Empty;
            }
            set
            {
                if (this.waykConnection.UniqueID != value)
                {
                    this.WillChangeValue("uniqueID");
                    this.waykConnection.UniqueID = value;
                    this.DidChangeValue("uniqueID");
                    this.OnPropertyChanged("UniqueID");
                }
            }
        }

        [Export("username")]
        public string Username
        {
            get
            {
                return this.waykConnection == null ? null : this.waykConnection.Username ?? string.Empty;
            }
            set
            {
                if (this.waykConnection.Username != value)
                {
                    this.WillChangeValue("username");
                    this.waykConnection.Username = value;
                    this.DidChangeValue("username");
                    this.OnPropertyChanged("Username");
                }
            }
        }

        [Export("useSrdAuthentication")]
        public bool UseSrdAuthentication
        {
            get
            {
                return this.waykConnection?.UseSrdAuthentication ?? false;
            }
            set
            {
                if (this.waykConnection.UseSrdAuthentication != value)
                {
                    this.WillChangeValue("useSrdAuthentication");
                    this.waykConnection.UseSrdAuthentication = value;
                    this.DidChangeValue("useSrdAuthentication");
                    this.OnPropertyChanged("UseSrdAuthentication");
                }
            }
        }

        [Export("useWaykDen")]
        public bool UseWaykDen
        {
            get
            {
                return this.waykConnection?.UseWaykDen ?? false;
            }
            set
            {
                if (this.waykConnection.UseWaykDen != value)
                {
                    this.WillChangeValue("useWaykDen");
                    this.waykConnection.UseWaykDen = value;
                    this.DidChangeValue("useWaykDen");
                    this.OnPropertyChanged("UseWaykDen");
                }
            }
        }
        
        /// <summary>
        /// This stored value is what denSource matches against and what the denSource setter
        /// overwrites. Writing it here notifies only this key and WaykDenConnectionId. A later read
        /// of denSource still returns the entry that matches the new value.
        /// </summary>
        [Export("waykDenConnectionId")]
        public string WaykDenConnectionId
        {
            get
            {
                return this.waykConnection == null ? null : this.waykConnection.WaykDenConnectionId ?? string.Empty;
            }
            set
            {
                if (this.waykConnection.WaykDenConnectionId != value)
                {
                    this.WillChangeValue("waykDenConnectionId");
                    this.waykConnection.WaykDenConnectionId = value;
                    this.DidChangeValue("waykDenConnectionId");
                    this.OnPropertyChanged("WaykDenConnectionId");
                }
            }
        }

        [Export("waykNowVersion")]
        public int WaykNowVersion
        {
            get
            {
                return this.waykConnection?.WaykNowVersion ?? 0;
            }
            set
            {
                if (this.waykConnection.WaykNowVersion != value)
                {
                    this.WillChangeValue("waykNowVersion");
                    this.waykConnection.WaykNowVersion = value;
                    this.DidChangeValue("waykNowVersion");
                    this.OnPropertyChanged("WaykNowVersion");
                }
            }
        }

        /// <summary>
        /// Cocoa calls this class method to ask whether it should post KVO notifications for a key
        /// by itself. Each key with a setter answers false because its setter posts the
        /// notifications by hand. Leaving automatic notification on would add Cocoa's own
        /// notifications to the manual ones. Example: "host" returns false, while
        /// "availableQualityModes" or any key not listed reaches the default and returns true.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            var excluded = ExcludedObserversKeys ?? new string[] { };

            if (excluded.Contains(key))
            {
                return false;
            }

            // The cases cover the 22 plain properties and the six selection and enum keys. The
            // read-only list keys such as denSources are absent, so they keep automatic
            // notification.
            switch (key)
            {
                case "authTimeout":
                case "connected":
                case "denAddress":
                case "disableFullWindowDrag":
                case "disableMenuAnimation":
                case "disableWallpaper":
                case "domain":
                case "host":
                case "logPath":
                case "password":
                case "port":
                case "registered":
                case "safePassword":
                case "scaled":
                case "srdID":
                case "standalone":
                case "uniqueID":
                case "username":
                case "useSrdAuthentication":
                case "useWaykDen":
                case "waykDenConnectionId":
                case "waykNowVersion":
                case "useOpenGL":
                case "authType":
                case "quality":
                case "denSource":
                case "preferredAuthType":
                case "qualityMode":
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Feeds the authType selection. That getter turns this array back into EnumValueModel
        /// items and picks the one whose Value equals the connection's PreferredAuthType as an int.
        /// </summary>
        [Export("availablePreferredAuthTypes")]
        public NSArray AvailablePreferredAuthTypes
        {
            get
            {
                // The list is built once per model and cached.
                if (this.availablePreferredAuthTypes == null)
                {
                    // This version's WaykAuthType has no System value to hide from new choices, so
                    // every type is offered.
                    var excludedAuthTypes = new WaykAuthType[0];

                    this.availablePreferredAuthTypes = UIHelper.GetEnumValues(excludedAuthTypes);
                }

                return this.availablePreferredAuthTypes;
            }
        }

        /// <summary>
        /// Source list for the quality selection. The match against the stored mode is made by
        /// compareQualityMode.
        /// </summary>
        [Export("availableQualityModes")]
        public NSArray AvailableQualityModes
        {
            get
            {
                if (this.availableQualityModes == null)
                {
                    this.availableQualityModes = UIHelper.GetEnumValues<WaykQualityMode>();
                }

                return this.availableQualityModes;
            }
        }

        /// <summary>
        /// The choices come from DefaultBoolean, the type that the connection's MacUseOpenGL holds.
        /// </summary>
        [Export("availableUseOpenGL")]
        public NSArray AvailableUseOpenGL
        {
            get
            {
                if (this.availableUseOpenGL == null)
                {
                    this.availableUseOpenGL = UIHelper.GetEnumValues<DefaultBoolean>();
                }

                return this.availableUseOpenGL;
            }
        }

        /// <summary>
        /// The getter returns null when no list item's Value equals the stored MacUseOpenGL. The
        /// setter posts will/did on every call, even when the value is unchanged, and it does not
        /// raise PropertyChanged.
        /// </summary>
        [Export("useOpenGL")]
        public EnumValueModel UseOpenGL
        {
            get
            {
                return NSArray.FromArray<EnumValueModel>(this.AvailableUseOpenGL).FirstOrDefault(this.compareUseOpenGL);
            }
            set
            {
                this.WillChangeValue("useOpenGL");

                // A null selection, or a Value that is not a defined DefaultBoolean member, falls
                // back to default(DefaultBoolean), whose numeric value is 0. Example: a Value of
                // 42 that the enum does not declare stores that default instead of 42.
                if (value != null && Enum.IsDefined(typeof(DefaultBoolean), value.Value))
                {
                    this.waykConnection.MacUseOpenGL = (DefaultBoolean)value.Value;
                }
                else
                {
                    this.waykConnection.MacUseOpenGL = default(DefaultBoolean);
                }

                this.DidChangeValue("useOpenGL");
            }
        }

        /// <summary>
        /// Reads and writes the connection's PreferredAuthType, not the model's preferredAuthType
        /// field. Observers of the preferredAuthType key are therefore not told when this selection
        /// changes.
        /// </summary>
        [Export("authType")]
        public EnumValueModel AuthType
        {
            get
            {
                return NSArray.FromArray<EnumValueModel>(this.AvailablePreferredAuthTypes).FirstOrDefault(this.compareAuthType);
            }
            set
            {
                this.WillChangeValue("authType");

                // Uses the same fallback as useOpenGL: a null or undefined value becomes
                // default(WaykAuthType).
                if (value != null && Enum.IsDefined(typeof(WaykAuthType), value.Value))
                {
                    this.waykConnection.PreferredAuthType = (WaykAuthType)value.Value;
                }
                else
                {
                    this.waykConnection.PreferredAuthType = default(WaykAuthType);
                }

                this.DidChangeValue("authType");
            }
        }

        /// <summary>
        /// Stores into the connection's QualityMode. The separate qualityMode key reads the model's
        /// own field instead.
        /// </summary>
        [Export("quality")]
        public EnumValueModel Quality
        {
            get
            {
                return NSArray.FromArray<EnumValueModel>(this.AvailableQualityModes).FirstOrDefault(this.compareQualityMode);
            }
            set
            {
                this.WillChangeValue("quality");

                if (value != null && Enum.IsDefined(typeof(WaykQualityMode), value.Value))
                {
                    this.waykConnection.QualityMode = (WaykQualityMode)value.Value;
                }
                else
                {
                    this.waykConnection.QualityMode = default(WaykQualityMode);
                }

                this.DidChangeValue("quality");
            }
        }

        /// <summary>
        /// Exported under "denSources", so bindings must use that key rather than the C# property
        /// name.
        /// </summary>
        [Export("denSources")]
        public NSArray AvailableDenSources
        {
            get
            {
                if (this.availableDenSources == null)
                {
                    var availableDenSources = new List<ConnectionModel>();

                    // The first entry is a placeholder labelled with the default-label resource
                    // and built around a Connection whose ID is Guid.Empty. Because of it, the
                    // list has one entry even when no Wayk Den connections exist.
                    availableDenSources.Add(new ConnectionModel(new Connection { ID = Guid.Empty }) { Name = UIResources.lblDefault });

                    // Only connections of type WaykDen are added, in the order the manager
                    // enumerates them at the moment of first access.
                    foreach (var connection in Daldevel.RemoteDesktopManager.Managers.ConnectionManager.Connections)
                    {
                        if (connection.ConnectionType == ConnectionType.WaykDen)
                        {
                            availableDenSources.Add(new ConnectionModel(connection));
                        }
                    }

                    this.availableDenSources = NSArray.FromObjects(availableDenSources.ToArray());
                }

                return this.availableDenSources;
            }
        }

        /// <summary>
        /// The getter returns the first list entry whose ID equals WaykDenConnectionId, or null
        /// when none does. That happens, for instance, when the stored id belongs to a connection
        /// that is not in the cached list.
        /// </summary>
        [Export("denSource")]
        public ConnectionModel DenSource
        {
            get
            {
                return NSArray.FromArray<ConnectionModel>(this.AvailableDenSources).FirstOrDefault(this.compareDenSourceId);
            }
            set
            {
                this.WillChangeValue("denSource");
                // Writes straight to the connection, bypassing the WaykDenConnectionId setter, so
                // only denSource observers are notified and PropertyChanged is not raised. A null
                // value throws at value.ID.
                this.waykConnection.WaykDenConnectionId = value.ID;
                this.DidChangeValue("denSource");
            }
        }

        /// <summary>
        /// Holds only the model field. The setter posts will/did on every write, even when the
        /// value is unchanged.
        /// </summary>
        [Export("preferredAuthType")]
        public WaykAuthType PreferredAuthType
        {
            get
            {
                return this.preferredAuthType;
            }
            set
            {
                this.WillChangeValue("preferredAuthType");
                this.preferredAuthType = value;
                this.DidChangeValue("preferredAuthType");
            }
        }

        /// <summary>
        /// Like preferredAuthType, this writes only the model field and notifies on every write,
        /// whether or not the value changed.
        /// </summary>
        [Export("qualityMode")]
        public WaykQualityMode QualityMode
        {
            get
            {
                return this.qualityMode;
            }
            set
            {
                this.WillChangeValue("qualityMode");
                this.qualityMode = value;
                this.DidChangeValue("qualityMode");
            }
        }

        /// <summary>
        /// Predicate for FirstOrDefault. It compares each item's Value with the stored enum cast to
        /// int, so the list items and the enum must share numeric values. Example: if MacUseOpenGL
        /// holds the member numbered 1, the item whose Value is 1 is selected.
        /// </summary>
        private bool compareUseOpenGL(EnumValueModel model)
        {
            return model.Value == (int)this.waykConnection.MacUseOpenGL;
        }

        /// <summary>
        /// Same integer match as the OpenGL predicate, applied to the connection's
        /// PreferredAuthType.
        /// </summary>
        private bool compareAuthType(EnumValueModel model)
        {
            return model.Value == (int)this.waykConnection.PreferredAuthType;
        }

        /// <summary>
        /// Same integer match, applied to the connection's QualityMode.
        /// </summary>
        private bool compareQualityMode(EnumValueModel model)
        {
            return model.Value == (int)this.waykConnection.QualityMode;
        }

        /// <summary>
        /// FirstOrDefault calls this for each entry in list order until one matches. If two entries
        /// share an ID, the earlier one is returned, and the placeholder comes first.
        /// </summary>
        private bool compareDenSourceId(ConnectionModel model)
        {
            return model.ID == this.waykConnection.WaykDenConnectionId;
        }
    }
}
