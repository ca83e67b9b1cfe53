/*
 * Exposes settings held by the object in c638285fe64dc17bf089f4eceb826d2cb to Cocoa key-value
 * coding, with one exported property per setting. Each property reads from and writes straight
 * through to that object and keeps no copy of its own. Getters tolerate a missing object: string
 * properties return null when it is absent and "" when the object holds null, while int and bool
 * properties fall back to 0 and false. Setters skip writes that would not change the value.
 * Otherwise they bracket the write with WillChangeValue and DidChangeValue for the exported key,
 * then raise OnPropertyChanged with the C# property name. Setters dereference
 * c638285fe64dc17bf089f4eceb826d2cb without checking it, so it must be assigned before any value
 * is written.
 */
using Foundation;

namespace Client.Scaffolds {
	public partial class DataSourceSettingsModel : NSObject {
        /// <summary>
        /// The Export string is the key that Cocoa bindings and key-value observing use. It differs
        /// from the C# name only by its lower-case first letter. The same string must be passed to
        /// WillChangeValue and DidChangeValue in the setter, or observers of this key are never
        /// told of changes.
        /// </summary>
        [Export("rDMInstallerPath")]
        public string RDMInstallerPath
        {
            get {
                // A null here means no settings object is attached yet. Returning null rather than
                // "" lets a bound control tell "nothing loaded" apart from "loaded but empty".
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                // Maps a stored null to "", so bound text fields always receive a string once an
                // object is attached. For example, a path that was never set reads back as ""
                // here.
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMInstallerPath == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RDMInstallerPath;
            }
            set {
                // String != compares contents, so assigning an equal string held in a different
                // instance writes nothing and raises no notifications. A consequence of the
                // getter's mapping: if the stored value is null and "" is assigned, "" != null is
                // true, so "" is stored and observers are notified, even though the getter
                // returned "" both before and after.
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMInstallerPath != value)
                {
                    // Foundation expects WillChangeValue before the write and DidChangeValue after
                    // it, paired and in that order. That lets observers capture the old value and
                    // then read the new one. Dropping or reordering either call leaves observers
                    // out of step with the stored value.
                    WillChangeValue("rDMInstallerPath");
        	        c638285fe64dc17bf089f4eceb826d2cb.RDMInstallerPath = value;
                    DidChangeValue("rDMInstallerPath");
                    // Raised after the key-value pair and with the C# name rather than the
                    // exported key, for listeners that subscribe through OnPropertyChanged instead
                    // of Cocoa observation.
                    OnPropertyChanged("RDMInstallerPath");
                }
            }
        }
        /// <summary>
        /// Same pass-through as RDMInstallerPath, but it reads and writes the RDMInstallerPathLinux
        /// member under its own exported key.
        /// </summary>
        [Export("rDMInstallerPathLinux")]
        public string RDMInstallerPathLinux
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMInstallerPathLinux == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RDMInstallerPathLinux;
            }
            set {
                // Compares against the member's current contents, so re-entering the same path in
                // a bound field causes no notification.
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMInstallerPathLinux != value)
                {
                    WillChangeValue("rDMInstallerPathLinux");
        	        c638285fe64dc17bf089f4eceb826d2cb.RDMInstallerPathLinux = value;
                    DidChangeValue("rDMInstallerPathLinux");
                    // Observers of rDMInstallerPathLinux are notified before this call runs, so by
                    // then they have already read the new value.
                    OnPropertyChanged("RDMInstallerPathLinux");
                }
            }
        }
        /// <summary>
        /// Third member of the installer-path group; it has the same null handling and notification
        /// order as the two properties above it.
        /// </summary>
        [Export("rDMInstallerPathMac")]
        public string RDMInstallerPathMac
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMInstallerPathMac == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RDMInstallerPathMac;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMInstallerPathMac != value)
                {
                    WillChangeValue("rDMInstallerPathMac");
        	        c638285fe64dc17bf089f4eceb826d2cb.RDMInstallerPathMac = value;
                    DidChangeValue("rDMInstallerPathMac");
                    OnPropertyChanged("RDMInstallerPathMac");
                }
            }
        }
        /// <summary>
        /// Stored and exposed as a string, so no version parsing or comparison happens here. Any
        /// text, including "" or a value that is not a version, is written through unchanged.
        /// </summary>
        [Export("rDMMaximalVersion")]
        public string RDMMaximalVersion
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMMaximalVersion == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RDMMaximalVersion;
            }
            set {
                // Assigning "" when the stored value is null counts as a change, as the first
                // setter shows, so clearing a field that was never set still notifies.
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMMaximalVersion != value)
                {
                    WillChangeValue("rDMMaximalVersion");
        	        c638285fe64dc17bf089f4eceb826d2cb.RDMMaximalVersion = value;
                    DidChangeValue("rDMMaximalVersion");
                    OnPropertyChanged("RDMMaximalVersion");
                }
            }
        }
        /// <summary>
        /// Follows the RDMMaximalVersion pattern against the RDMMaximalVersionLinux member.
        /// </summary>
        [Export("rDMMaximalVersionLinux")]
        public string RDMMaximalVersionLinux
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMMaximalVersionLinux == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RDMMaximalVersionLinux;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMMaximalVersionLinux != value)
                {
                    WillChangeValue("rDMMaximalVersionLinux");
        	        c638285fe64dc17bf089f4eceb826d2cb.RDMMaximalVersionLinux = value;
                    DidChangeValue("rDMMaximalVersionLinux");
                    OnPropertyChanged("RDMMaximalVersionLinux");
                }
            }
        }
        /// <summary>
        /// Follows the same pattern against RDMMaximalVersionMac. Nothing here checks it against
        /// the matching minimal version.
        /// </summary>
        [Export("rDMMaximalVersionMac")]
        public string RDMMaximalVersionMac
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMMaximalVersionMac == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RDMMaximalVersionMac;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMMaximalVersionMac != value)
                {
                    WillChangeValue("rDMMaximalVersionMac");
        	        c638285fe64dc17bf089f4eceb826d2cb.RDMMaximalVersionMac = value;
                    DidChangeValue("rDMMaximalVersionMac");
                    OnPropertyChanged("RDMMaximalVersionMac");
                }
            }
        }
        /// <summary>
        /// Minimal and maximal values are separate members with independent setters. Writing one
        /// never touches or re-validates the other, so a minimal value above the maximal one is
        /// stored as given.
        /// </summary>
        [Export("rDMMinimalVersion")]
        public string RDMMinimalVersion
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMMinimalVersion == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RDMMinimalVersion;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMMinimalVersion != value)
                {
                    WillChangeValue("rDMMinimalVersion");
        	        c638285fe64dc17bf089f4eceb826d2cb.RDMMinimalVersion = value;
                    DidChangeValue("rDMMinimalVersion");
                    OnPropertyChanged("RDMMinimalVersion");
                }
            }
        }
        /// <summary>
        /// Same pass-through against RDMMinimalVersionLinux, notified under rDMMinimalVersionLinux.
        /// </summary>
        [Export("rDMMinimalVersionLinux")]
        public string RDMMinimalVersionLinux
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMMinimalVersionLinux == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RDMMinimalVersionLinux;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMMinimalVersionLinux != value)
                {
                    WillChangeValue("rDMMinimalVersionLinux");
        	        c638285fe64dc17bf089f4eceb826d2cb.RDMMinimalVersionLinux = value;
                    DidChangeValue("rDMMinimalVersionLinux");
                    OnPropertyChanged("RDMMinimalVersionLinux");
                }
            }
        }
        /// <summary>
        /// Same pass-through against RDMMinimalVersionMac, the last of the per-platform version
        /// properties.
        /// </summary>
        [Export("rDMMinimalVersionMac")]
        public string RDMMinimalVersionMac
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMMinimalVersionMac == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RDMMinimalVersionMac;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.RDMMinimalVersionMac != value)
                {
                    WillChangeValue("rDMMinimalVersionMac");
        	        c638285fe64dc17bf089f4eceb826d2cb.RDMMinimalVersionMac = value;
                    DidChangeValue("rDMMinimalVersionMac");
                    OnPropertyChanged("RDMMinimalVersionMac");
                }
            }
        }
        /// <summary>
        /// The token text is handed to and from the attached object exactly as stored, apart from
        /// null being read back as "".
        /// </summary>
        [Export("recordingServerAuthenticationToken")]
        public string RecordingServerAuthenticationToken
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                // As with the other strings, a bound field shows "" rather than null once an
                // object is attached, even if no token was ever stored.
                if(c638285fe64dc17bf089f4eceb826d2cb.RecordingServerAuthenticationToken == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RecordingServerAuthenticationToken;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.RecordingServerAuthenticationToken != value)
                {
                    WillChangeValue("recordingServerAuthenticationToken");
        	        c638285fe64dc17bf089f4eceb826d2cb.RecordingServerAuthenticationToken = value;
                    DidChangeValue("recordingServerAuthenticationToken");
                    OnPropertyChanged("RecordingServerAuthenticationToken");
                }
            }
        }
        /// <summary>
        /// The first non-string property in this part. A value type has no null to map, so the
        /// getter returns the member directly.
        /// </summary>
        [Export("recordingServerCommunicationPort")]
        public int RecordingServerCommunicationPort
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    // With no object attached the port reads as 0. A bound numeric field therefore
                    // shows zero rather than empty, and 0 cannot be told apart from "no object"
                    // through this property.
                    return default(int);
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RecordingServerCommunicationPort;
            }
            set {
                // Integer comparison: writing 8080 over a stored 8080 does nothing. No range check
                // is made, so any int, including 0 or a negative number, is stored as given.
                if(c638285fe64dc17bf089f4eceb826d2cb.RecordingServerCommunicationPort != value)
                {
                    WillChangeValue("recordingServerCommunicationPort");
        	        c638285fe64dc17bf089f4eceb826d2cb.RecordingServerCommunicationPort = value;
                    DidChangeValue("recordingServerCommunicationPort");
                    OnPropertyChanged("RecordingServerCommunicationPort");
                }
            }
        }
        /// <summary>
        /// Boolean setting bound under recordingServerEnabled.
        /// </summary>
        [Export("recordingServerEnabled")]
        public bool RecordingServerEnabled
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    // False while no object is attached, so a checkbox bound here shows unchecked
                    // until one is assigned.
                    return default(bool);
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RecordingServerEnabled;
            }
            set {
                // Toggling sends exactly one change notification per actual flip. Setting true
                // over true sends none.
                if(c638285fe64dc17bf089f4eceb826d2cb.RecordingServerEnabled != value)
                {
                    WillChangeValue("recordingServerEnabled");
        	        c638285fe64dc17bf089f4eceb826d2cb.RecordingServerEnabled = value;
                    DidChangeValue("recordingServerEnabled");
                    OnPropertyChanged("RecordingServerEnabled");
                }
            }
        }
        /// <summary>
        /// String pass-through with the same null handling as the installer paths.
        /// </summary>
        [Export("recordingServerName")]
        public string RecordingServerName
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.RecordingServerName == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RecordingServerName;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.RecordingServerName != value)
                {
                    WillChangeValue("recordingServerName");
        	        c638285fe64dc17bf089f4eceb826d2cb.RecordingServerName = value;
                    DidChangeValue("recordingServerName");
                    OnPropertyChanged("RecordingServerName");
                }
            }
        }
        /// <summary>
        /// Path stored as text. The getter and setter do not check that it exists or is well
        /// formed.
        /// </summary>
        [Export("recordingStoragePath")]
        public string RecordingStoragePath
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.RecordingStoragePath == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.RecordingStoragePath;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.RecordingStoragePath != value)
                {
                    WillChangeValue("recordingStoragePath");
        	        c638285fe64dc17bf089f4eceb826d2cb.RecordingStoragePath = value;
                    DidChangeValue("recordingStoragePath");
                    OnPropertyChanged("RecordingStoragePath");
                }
            }
        }
        /// <summary>
        /// Boolean pass-through. It reads false when no object is attached.
        /// </summary>
        [Export("resolveCredentialsInOverview")]
        public bool ResolveCredentialsInOverview
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return default(bool);
                }
                return c638285fe64dc17bf089f4eceb826d2cb.ResolveCredentialsInOverview;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.ResolveCredentialsInOverview != value)
                {
                    WillChangeValue("resolveCredentialsInOverview");
        	        c638285fe64dc17bf089f4eceb826d2cb.ResolveCredentialsInOverview = value;
                    DidChangeValue("resolveCredentialsInOverview");
                    OnPropertyChanged("ResolveCredentialsInOverview");
                }
            }
        }
        /// <summary>
        /// String pass-through under the exported key safeLicenses. Its contents are neither
        /// interpreted nor validated here.
        /// </summary>
        [Export("safeLicenses")]
        public string SafeLicenses
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.SafeLicenses == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.SafeLicenses;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.SafeLicenses != value)
                {
                    WillChangeValue("safeLicenses");
        	        c638285fe64dc17bf089f4eceb826d2cb.SafeLicenses = value;
                    DidChangeValue("safeLicenses");
                    OnPropertyChanged("SafeLicenses");
                }
            }
        }
        /// <summary>
        /// The provider name and the provider settings below are independent properties. Changing
        /// one notifies only its own key, so observers that need both must observe both.
        /// </summary>
        [Export("securityProviderName")]
        public string SecurityProviderName
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.SecurityProviderName == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.SecurityProviderName;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.SecurityProviderName != value)
                {
                    WillChangeValue("securityProviderName");
        	        c638285fe64dc17bf089f4eceb826d2cb.SecurityProviderName = value;
                    DidChangeValue("securityProviderName");
                    OnPropertyChanged("SecurityProviderName");
                }
            }
        }
        /// <summary>
        /// The settings text is passed through verbatim. Nothing here parses it or ties it to the
        /// value of SecurityProviderName.
        /// </summary>
        [Export("securityProviderSettings")]
        public string SecurityProviderSettings
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.SecurityProviderSettings == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.SecurityProviderSettings;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.SecurityProviderSettings != value)
                {
                    WillChangeValue("securityProviderSettings");
        	        c638285fe64dc17bf089f4eceb826d2cb.SecurityProviderSettings = value;
                    DidChangeValue("securityProviderSettings");
                    OnPropertyChanged("SecurityProviderSettings");
                }
            }
        }
        /// <summary>
        /// Integer pass-through. The getter yields 0 with no object attached, and the setter stores
        /// any int without a range check.
        /// </summary>
        [Export("selectedDayOfWeek")]
        public int SelectedDayOfWeek
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return default(int);
                }
                return c638285fe64dc17bf089f4eceb826d2cb.SelectedDayOfWeek;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.SelectedDayOfWeek != value)
                {
                    WillChangeValue("selectedDayOfWeek");
        	        c638285fe64dc17bf089f4eceb826d2cb.SelectedDayOfWeek = value;
                    DidChangeValue("selectedDayOfWeek");
                    OnPropertyChanged("SelectedDayOfWeek");
                }
            }
        }
        /// <summary>
        /// The exported key and C# name end in "Id", but the member read and written is
        /// SelectedTimeZoneID. Renaming either side does not rename the other. The strings passed
        /// to WillChangeValue, DidChangeValue and OnPropertyChanged follow this property's names,
        /// not the member's.
        /// </summary>
        [Export("selectedTimeZoneId")]
        public string SelectedTimeZoneId
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.SelectedTimeZoneID == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.SelectedTimeZoneID;
            }
            set {
                // Contents comparison against SelectedTimeZoneID. An identical identifier string
                // triggers no write or notification.
                if(c638285fe64dc17bf089f4eceb826d2cb.SelectedTimeZoneID != value)
                {
                    WillChangeValue("selectedTimeZoneId");
        	        c638285fe64dc17bf089f4eceb826d2cb.SelectedTimeZoneID = value;
                    DidChangeValue("selectedTimeZoneId");
                    OnPropertyChanged("SelectedTimeZoneId");
                }
            }
        }
        /// <summary>
        /// String pass-through under the exported key serial, with the usual null-to-"" mapping
        /// once an object is attached.
        /// </summary>
        [Export("serial")]
        public string Serial
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.Serial == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.Serial;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.Serial != value)
                {
                    WillChangeValue("serial");
        	        c638285fe64dc17bf089f4eceb826d2cb.Serial = value;
                    DidChangeValue("serial");
                    OnPropertyChanged("Serial");
                }
            }
        }
        /// <summary>
        /// Read and written like the other strings. A stored null surfaces as "", so a bound label
        /// shows empty text rather than nothing.
        /// </summary>
        [Export("systemMessage")]
        public string SystemMessage
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.SystemMessage == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.SystemMessage;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.SystemMessage != value)
                {
                    WillChangeValue("systemMessage");
        	        c638285fe64dc17bf089f4eceb826d2cb.SystemMessage = value;
                    DidChangeValue("systemMessage");
                    OnPropertyChanged("SystemMessage");
                }
            }
        }
        /// <summary>
        /// The end time is kept as a string. It is not parsed or compared with
        /// TimeBasedUsageStartTime, so the two can be set in either order and an end earlier than
        /// the start is stored as given.
        /// </summary>
        [Export("timeBasedUsageEndTime")]
        public string TimeBasedUsageEndTime
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageEndTime == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageEndTime;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageEndTime != value)
                {
                    WillChangeValue("timeBasedUsageEndTime");
        	        c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageEndTime = value;
                    DidChangeValue("timeBasedUsageEndTime");
                    OnPropertyChanged("TimeBasedUsageEndTime");
                }
            }
        }
        /// <summary>
        /// Counterpart of TimeBasedUsageEndTime. Each notifies only its own key when changed.
        /// </summary>
        [Export("timeBasedUsageStartTime")]
        public string TimeBasedUsageStartTime
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return null;
                }
                if(c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageStartTime == null)
                {
                    return "";
                }
                return c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageStartTime;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageStartTime != value)
                {
                    WillChangeValue("timeBasedUsageStartTime");
        	        c638285fe64dc17bf089f4eceb826d2cb.TimeBasedUsageStartTime = value;
                    DidChangeValue("timeBasedUsageStartTime");
                    OnPropertyChanged("TimeBasedUsageStartTime");
                }
            }
        }
        /// <summary>
        /// Boolean pass-through under useLegacySecurity. It is stored independently of
        /// UseRoleSecurity below.
        /// </summary>
        [Export("useLegacySecurity")]
        public bool UseLegacySecurity
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return default(bool);
                }
                return c638285fe64dc17bf089f4eceb826d2cb.UseLegacySecurity;
            }
            set {
                // Only this flag is written. Setting it does not change UseRoleSecurity, so both
                // can be true or both false at once.
                if(c638285fe64dc17bf089f4eceb826d2cb.UseLegacySecurity != value)
                {
                    WillChangeValue("useLegacySecurity");
        	        c638285fe64dc17bf089f4eceb826d2cb.UseLegacySecurity = value;
                    DidChangeValue("useLegacySecurity");
                    OnPropertyChanged("UseLegacySecurity");
                }
            }
        }
        /// <summary>
        /// Last property in this part. Like the other bools, it returns false when no object is
        /// attached.
        /// </summary>
        [Export("useRoleSecurity")]
        public bool UseRoleSecurity
        {
            get {
                if(c638285fe64dc17bf089f4eceb826d2cb == null)
                {
                    return default(bool);
                }
                return c638285fe64dc17bf089f4eceb826d2cb.UseRoleSecurity;
            }
            set {
                if(c638285fe64dc17bf089f4eceb826d2cb.UseRoleSecurity != value)
                {
                    // The same bracketing as every setter here: the key-value pair wraps the
                    // write, and OnPropertyChanged follows with the C# name.
                    WillChangeValue("useRoleSecurity");
        	        c638285fe64dc17bf089f4eceb826d2cb.UseRoleSecurity = value;
                    DidChangeValue("useRoleSecurity");
                    OnPropertyChanged("UseRoleSecurity");
                }
            }
        }

    }
}
