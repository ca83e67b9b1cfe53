/*
 * Presents a script dashboard connection to AppKit bindings on top of BaseConnectionModel. The
 * typed connection is kept in the base class's baseConnection and read back through a casting
 * property. Three vault-entry flags and a folder path pass straight through, with manual KVO and
 * PropertyChanged notification. Two script-mode keys translate between the connection's
 * ScriptDashboardScriptsMode values and EnumValueModel choices from a lazily built list, so a
 * popup can bind to availableScriptModes and select one. A third key keeps an array of script IDs
 * on the model only.
 */
using System;
using System.Linq;

using ObjCRuntime;
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    /// <summary>
    /// Adds script dashboard fields to BaseConnectionModel; the typed entity is stored in the base
    /// class's baseConnection.
    /// </summary>
    public class ScriptDashboardConnectionModel : BaseConnectionModel
    {
        #region Constructors

        // Called when created from unmanaged code
        public ScriptDashboardConnectionModel(NativeHandle handle) : base(handle)
        {
            // Assigning goes through the casting property, so the new connection is stored in
            // baseConnection.
            this.scriptDashboardConnection = new ScriptDashboardConnection();
        }

        protected ScriptDashboardConnection scriptDashboardConnection
        {
            // The cast throws if baseConnection holds some other connection type.
            get { return (ScriptDashboardConnection) this.baseConnection; }
            set { this.baseConnection = value; }
        }
        
        /// <summary>
        /// The connection is stored through the casting property as given. If it is null, getters
        /// return false or null and setters dereference it.
        /// </summary>
        public ScriptDashboardConnectionModel(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, ScriptDashboardConnection scriptDashboardConnection)
        {
            this.scriptDashboardConnection = scriptDashboardConnection;
            this.engine = engine;
        }
        
        #endregion
        protected ScriptDashboardConnectionModel() { }
        /// <summary>
        /// This key string, the Will/DidChangeValue calls and the case in the switch below must all
        /// match exactly.
        /// </summary>
        [Export("includeSharedVaultEntries")]
        public bool IncludeSharedVaultEntries
        {
            get
            {
                if (this.scriptDashboardConnection == null)
                {
                    return false;
                }

                return this.scriptDashboardConnection.IncludeSharedVaultEntries;
            }
            set
            {
                if (this.scriptDashboardConnection.IncludeSharedVaultEntries != value)
                {
                    this.WillChangeValue("includeSharedVaultEntries");
                    this.scriptDashboardConnection.IncludeSharedVaultEntries = value;
                    this.DidChangeValue("includeSharedVaultEntries");
                    this.OnPropertyChanged(nameof(this.IncludeSharedVaultEntries));
                }
            }
        }
        [Export("includeSystemVaultEntries")]
        public bool IncludeSystemVaultEntries
        {
            get
            {
                if (this.scriptDashboardConnection == null)
                {
                    return false;
                }

                return this.scriptDashboardConnection.IncludeSystemVaultEntries;
            }
            set
            {
                if (this.scriptDashboardConnection.IncludeSystemVaultEntries != value)
                {
                    this.WillChangeValue("includeSystemVaultEntries");
                    this.scriptDashboardConnection.IncludeSystemVaultEntries = value;
                    this.DidChangeValue("includeSystemVaultEntries");
                    this.OnPropertyChanged(nameof(this.IncludeSystemVaultEntries));
                }
            }
        }
        [Export("includeUserVaultEntries")]
        public bool IncludeUserVaultEntries
        {
            get
            {
                if (this.scriptDashboardConnection == null)
                {
                    return false;
                }

                return this.scriptDashboardConnection.IncludeUserVaultEntries;
            }
            set
            {
                if (this.scriptDashboardConnection.IncludeUserVaultEntries != value)
                {
                    this.WillChangeValue("includeUserVaultEntries");
                    this.scriptDashboardConnection.IncludeUserVaultEntries = value;
                    this.DidChangeValue("includeUserVaultEntries");
                    this.OnPropertyChanged(nameof(this.IncludeUserVaultEntries));
                }
            }
        }
        /// <summary>
        /// The key keeps the spelling locaFolder, so bindings must use it exactly as written.
        /// </summary>
        [Export("locaFolder")]
        public string LocaFolder
        {
            get
            {
                if (this.scriptDashboardConnection == null)
                {
                    return null;
                }

                return this.scriptDashboardConnection.LocaFolder ?? string.Empty;
            }
            set
            {
                if (this.scriptDashboardConnection.LocaFolder != value)
                {
                    this.WillChangeValue("locaFolder");
                    this.scriptDashboardConnection.LocaFolder = value;
                    this.DidChangeValue("locaFolder");
                    this.OnPropertyChanged(nameof(this.LocaFolder));
                }
            }
        }
        static readonly string[] KeysIgnoringAutoNotification = new string[]{};

        [Export("automaticallyNotifiesObserversForKey:")]
        public new static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // The base class rule is asked first so keys it handles by hand are not announced
            // twice.
            if (!NSObject.AutomaticallyNotifiesObserversForKey(key))
            {
                return false;
            }
            else if (KeysIgnoringAutoNotification != null
                && KeysIgnoringAutoNotification.Contains(key))
            {
                return false;
            }
            else
            {
                // Only the four pass-through keys are listed here; all other keys take the true
                // branch.
                switch (key)
                {
                    case "includeSharedVaultEntries":
                    case "includeSystemVaultEntries":
                    case "includeUserVaultEntries":
                    case "locaFolder":
                        return false;
                }
                return true;
            }
        }
        // ----- InternalMonoMac_AvailableScriptModes
        private NSArray availableScriptModes;

        /// <summary>
        /// One constant serves both the Export attribute and the Will/DidChangeValue calls, so the
        /// key strings cannot drift apart.
        /// </summary>
        private const string keyAvailableScriptModes = "availableScriptModes";

        /// <summary>
        /// Private in C#, but the Export attribute makes it reachable by key for bindings, for
        /// example as a popup's content.
        /// </summary>
        [Export(keyAvailableScriptModes)]
        private NSArray AvailableScriptModes
        {
            get
            {
                // Built lazily once and cached; later calls return the same array.
                if(this.availableScriptModes == null)
                {
                    // The excluded argument is a one-element array holding
                    // default(ScriptDashboardScriptsMode), the enum value 0.
                    this.availableScriptModes = UIHelper
                        .GetEnumValues(excluded:new ScriptDashboardScriptsMode[1]);
                }
                return availableScriptModes;
            }
        }
        // ----- InternalMonoMac_SharedScriptMode
        private const string keySharedScriptMode = "sharedScriptMode";

        /// <summary>
        /// Each read converts the cached NSArray into a new managed array and returns the first
        /// choice whose Value matches the stored mode. It returns null when no choice matches, and
        /// the bound control then shows no selection.
        /// </summary>
        [Export(keySharedScriptMode)]
        private EnumValueModel SharedScriptModeValue
        {
            // The choice of AvailableScriptModes that holds the stored mode.
            get { return AvailableScriptModes.ToManagedArray<EnumValueModel>().FirstOrDefault(IsCurrentSharedScriptMode); }
            // The KVO pair wraps the write, but no PropertyChanged event is raised for this key.
            set
            {
                this.WillChangeValue(keySharedScriptMode);
                // A null selection or a value outside the enum falls back to AllScripts, so the
                // stored mode is always a defined member.
                if(value == null || !Enum.IsDefined(typeof(ScriptDashboardScriptsMode), (int) value.Value))
                {
                    scriptDashboardConnection.SharedScriptsMode = (ScriptDashboardScriptsMode) ScriptDashboardScriptsMode.AllScripts;
                }
                else
                {
                    scriptDashboardConnection.SharedScriptsMode = (ScriptDashboardScriptsMode) (int) value.Value;
                }
                this.DidChangeValue(keySharedScriptMode);
            }
        }

        /// <summary>
        /// The comparison is done on ints, so a choice's Value must be the enum's numeric value for
        /// it to match.
        /// </summary>
        private bool IsCurrentSharedScriptMode(EnumValueModel val) => val.Value == (int) scriptDashboardConnection.SharedScriptsMode;  
        // ----- InternalMonoMac_SharedScriptIDs
        private string[] sharedScriptIDs;

        private const string keySharedScriptIDs = "sharedScriptIDs";

        [Export(keySharedScriptIDs)]
        private string[] SharedScriptsIDs
        {
            // Kept only on this model and never written to the connection.
            get { return sharedScriptIDs; }
            // The array is stored by reference, so later edits to its elements are not announced;
            // only replacing the whole array notifies observers.
            set
            {
                this.WillChangeValue(keySharedScriptIDs);
                sharedScriptIDs = value;
                this.DidChangeValue(keySharedScriptIDs);
            }
        }
        // ----- InternalMonoMac_SystemScriptMode
        private const string keySystemScriptMode = "systemScriptMode";

        /// <summary>
        /// Same lookup as the shared mode, but it reads and writes the connection's
        /// SystemScriptsMode.
        /// </summary>
        [Export(keySystemScriptMode)]
        private EnumValueModel SystemScriptModeValue
        {
            get { return AvailableScriptModes.ToManagedArray<EnumValueModel>().FirstOrDefault(IsCurrentSystemScriptMode); }
            set
            {
                this.WillChangeValue(keySystemScriptMode);
                // Same fallback as the shared mode: null or undefined becomes AllScripts.
                if(value == null || !Enum.IsDefined(typeof(ScriptDashboardScriptsMode), (int) value.Value))
                {
                    scriptDashboardConnection.SystemScriptsMode = (ScriptDashboardScriptsMode) ScriptDashboardScriptsMode.AllScripts;
                }
                else
                {
                    scriptDashboardConnection.SystemScriptsMode = (ScriptDashboardScriptsMode) (int) value.Value;
                }
                this.DidChangeValue(keySystemScriptMode);
            }
        }

        /// <summary>
        /// The same int comparison as IsCurrentSharedScriptMode, applied to the system mode.
        /// </summary>
        private bool IsCurrentSystemScriptMode(EnumValueModel val) => val.Value == (int) scriptDashboardConnection.SystemScriptsMode;  
        private readonly Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine;
    }
}
