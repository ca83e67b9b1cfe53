/*
 * Wraps a DataSourceSettings object so that Cocoa bindings and .NET listeners can read and toggle
 * its boolean permission flags. Each exported property reads straight through to the wrapped
 * object. On a real change, the setter writes to that object between a
 * WillChangeValue/DidChangeValue pair and then raises PropertyChanged, so both key-value observers
 * and event subscribers learn of the edit. The wrapped object is the only state the properties
 * share. It comes either from the caller or, when the runtime builds this object from a native
 * handle, from a fresh default instance.
 */
using System;
using System.ComponentModel;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public partial class DataSourceSettingsModel : NSObject
    {
        /// <summary>
        /// Raised after each effective setter change. It carries the PascalCase C# property name,
        /// which is separate from the camelCase key used for key-value observing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name, and the null check makes it a no-op when
        /// there are no subscribers. Callers pass the C# property name by hand, so a typo here
        /// reaches listeners under the wrong name.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        
        #region Members

        /// <summary>
        /// The single backing store for every exported property below. Setters change this object
        /// itself, so whoever handed it in sees the edits. Getters tolerate it being null by
        /// reporting false, while setters read it unguarded and so need it set.
        /// </summary>
        private DataSourceSettings dataSourceSettings;
        private static readonly string[] nameList;
        private NSArray arrayCache1;
        private NSArray arrayCache2;
        private NSArray arrayCache3;
        private NSArray arrayCache4;
        private NSArray arrayCache5;
        private NSArray arrayCache6;
        private NSArray arrayCache7;
        private NSArray arrayCache8;
        private NSArray arrayCache9;
        private PasswordConfigurationModel[] passwordConfigurations;
        private NSArray arrayCache10;
        private NSArray arrayCache11;
        private NSArray arrayCache12;
        private TimeZoneInfoModel[] timeZones;
        private NSArray arrayCache13;
        private NSArray arrayCache14;
        private NSArray arrayCache15;
        private UserInfoTemplate userInfoTemplate;

        #endregion

        #region Constructors

        /// <summary>
        /// Used when the Objective-C runtime creates the managed peer from a native handle. No
        /// caller-supplied settings exist on this path, so a default settings object is created to
        /// give the properties a non-null target.
        /// </summary>
        public DataSourceSettingsModel(IntPtr handle) : base(handle)
        {
            dataSourceSettings = new DataSourceSettings(); // Default constructor
        }

        /// <summary>
        /// Stores the caller's reference, so toggles made through bindings land directly in that
        /// settings object. Passing null leaves the getters returning false but makes any setter
        /// throw.
        /// </summary>
        public DataSourceSettingsModel(DataSourceSettings dataSourceSettings)
        {
            this.dataSourceSettings = dataSourceSettings;
        }

        #endregion

        /// <summary>
        /// The Export name is the key that Cocoa bindings and key-value observing use. It must
        /// match the strings passed to WillChangeValue and DidChangeValue in the setter, or
        /// observers bound to this key miss the change.
        /// </summary>
        [Export("allowAccessAndroidRDM")]
        public bool AllowAccessAndroidRDM
        {
            // With no wrapped settings the getter yields false instead of throwing, so a null
            // dataSourceSettings makes this read false.
            get { return dataSourceSettings?.AllowAccessAndroidRDM ?? false; }
            set
            {
                // Only a real change goes further: setting true when the flag is already true
                // sends no notifications at all, so redundant sets produce no observer traffic.
                if (dataSourceSettings.AllowAccessAndroidRDM != value)
                { 
                    // WillChangeValue must come before the assignment so that observers asking for
                    // the old value still see it; DidChangeValue after the assignment publishes
                    // the new one.
                    this.WillChangeValue("allowAccessAndroidRDM");
                    dataSourceSettings.AllowAccessAndroidRDM = value;
                    this.DidChangeValue("allowAccessAndroidRDM");    
                    // The .NET notification follows the Cocoa pair, so by the time PropertyChanged
                    // fires, the wrapped object and the key-value observers already reflect the
                    // new value.
                    this.OnPropertyChanged("AllowAccessAndroidRDM");
                }
            }
        }

        /// <summary>
        /// Same pattern as above: the key-value key is the property name with a lowercase first
        /// letter, a pairing that every property in this class keeps.
        /// </summary>
        [Export("allowAccessCliDPS")]
        public bool AllowAccessCliDPS
        {
            get { return dataSourceSettings?.AllowAccessCliDPS ?? false; }
            set
            {
                // Example: the flag is false and value is true, so the comparison differs.
                // Observers get will-change, the flag becomes true, then did-change and
                // PropertyChanged("AllowAccessCliDPS") follow. A second set to true stops at this
                // test.
                if (dataSourceSettings.AllowAccessCliDPS != value)
                {                    
                    this.WillChangeValue("allowAccessCliDPS");
                    dataSourceSettings.AllowAccessCliDPS = value;
                    this.DidChangeValue("allowAccessCliDPS");    
                    this.OnPropertyChanged("AllowAccessCliDPS");
                }
            }
        }

        [Export("allowAccessDWL")]
        public bool AllowAccessDWL
        {
            get { return dataSourceSettings?.AllowAccessDWL ?? false; }
            set
            {
                // The comparison reads the wrapped object's current flag, so a change made to the
                // same settings object elsewhere becomes the baseline here. Writing back that same
                // value then emits nothing.
                if (dataSourceSettings.AllowAccessDWL != value)
                { 
                    this.WillChangeValue("allowAccessDWL");
                    dataSourceSettings.AllowAccessDWL = value;
                    this.DidChangeValue("allowAccessDWL");    
                    this.OnPropertyChanged("AllowAccessDWL");
                }
            }
        }

        [Export("allowAccessIOSRDM")]
        public bool AllowAccessIOSRDM
        {
            get { return dataSourceSettings?.AllowAccessIOSRDM ?? false; }
            set
            {
                if (dataSourceSettings.AllowAccessIOSRDM != value)
                { 
                    this.WillChangeValue("allowAccessIOSRDM");
                    dataSourceSettings.AllowAccessIOSRDM = value;
                    this.DidChangeValue("allowAccessIOSRDM");    
                    this.OnPropertyChanged("AllowAccessIOSRDM");
                }
            }
        }

        [Export("allowAccessLauncher")]
        public bool AllowAccessLauncher
        {
            get { return dataSourceSettings?.AllowAccessLauncher ?? false; }
            set
            {
                // Both notification mechanisms run synchronously, so observer and event handlers
                // execute inside this setter before it returns.
                if (dataSourceSettings.AllowAccessLauncher != value)
                { 
                    this.WillChangeValue("allowAccessLauncher");
                    dataSourceSettings.AllowAccessLauncher = value;
                    this.DidChangeValue("allowAccessLauncher");    
                    this.OnPropertyChanged("AllowAccessLauncher");
                }
            }
        }
        
        [Export("allowAccessLinuxRDM")]
        public bool AllowAccessLinuxRDM
        {
            get { return dataSourceSettings?.AllowAccessLinuxRDM ?? false; }
            set
            {
                // A listener that sets this property again from its handler re-enters the setter.
                // The equality test ends that recursion once the value it writes matches the
                // stored one.
                if (dataSourceSettings.AllowAccessLinuxRDM != value)
                { 
                    this.WillChangeValue("allowAccessLinuxRDM");
                    dataSourceSettings.AllowAccessLinuxRDM = value;
                    this.DidChangeValue("allowAccessLinuxRDM");    
                    this.OnPropertyChanged("AllowAccessLinuxRDM");
                }
            }
        }
        
        [Export("allowAccessMacRDM")]
        public bool AllowAccessMacRDM
        {
            get { return dataSourceSettings?.AllowAccessMacRDM ?? false; }
            set
            {
                // The will/did calls must stay balanced with identical keys. A mismatch between
                // these two strings would leave key-value observing with an unfinished change.
                if (dataSourceSettings.AllowAccessMacRDM != value)
                { 
                    this.WillChangeValue("allowAccessMacRDM");
                    dataSourceSettings.AllowAccessMacRDM = value;
                    this.DidChangeValue("allowAccessMacRDM");    
                    this.OnPropertyChanged("AllowAccessMacRDM");
                }
            }
        }

        [Export("allowAccessWebDPS")]
        public bool AllowAccessWebDPS
        {
            get { return dataSourceSettings?.AllowAccessWebDPS ?? false; }
            set
            {
                // Renaming this property means updating four strings together: the Export
                // attribute, both key-value calls and the OnPropertyChanged argument.
                if (dataSourceSettings.AllowAccessWebDPS != value)
                { 
                    this.WillChangeValue("allowAccessWebDPS");
                    dataSourceSettings.AllowAccessWebDPS = value;
                    this.DidChangeValue("allowAccessWebDPS");    
                    this.OnPropertyChanged("AllowAccessWebDPS");
                }
            }
        }

        [Export("allowAccessWindowsRDM")]
        public bool AllowAccessWindowsRDM
        {
            get { return dataSourceSettings?.AllowAccessWindowsRDM ?? false; }
            set
            {
                if (dataSourceSettings.AllowAccessWindowsRDM != value)
                { 
                    this.WillChangeValue("allowAccessWindowsRDM");
                    dataSourceSettings.AllowAccessWindowsRDM = value;
                    this.DidChangeValue("allowAccessWindowsRDM");    
                    this.OnPropertyChanged("AllowAccessWindowsRDM");
                }
            }
        }

        [Export("allowAttachments")]
        public bool AllowAttachments
        {
            // A false here means either that the flag is off or that no settings object is
            // wrapped; the getter cannot tell the two apart.
            get { return dataSourceSettings?.AllowAttachments ?? false; }
            set
            {
                if (dataSourceSettings.AllowAttachments != value)
                { 
                    this.WillChangeValue("allowAttachments");
                    dataSourceSettings.AllowAttachments = value;
                    this.DidChangeValue("allowAttachments");    
                    this.OnPropertyChanged("AllowAttachments");
                }
            }
        }

        [Export("allowClipboardPassword")]
        public bool AllowClipboardPassword
        {
            get { return dataSourceSettings?.AllowClipboardPassword ?? false; }
            set
            {
                // The test dereferences dataSourceSettings directly, so with a null wrapped object
                // this line throws NullReferenceException before any notification goes out.
                if (dataSourceSettings.AllowClipboardPassword != value)
                { 
                    this.WillChangeValue("allowClipboardPassword");
                    dataSourceSettings.AllowClipboardPassword = value;
                    this.DidChangeValue("allowClipboardPassword");    
                    this.OnPropertyChanged("AllowClipboardPassword");
                }
            }
        }

        [Export("allowConnectionLogs")]
        public bool AllowConnectionLogs
        {
            get { return dataSourceSettings?.AllowConnectionLogs ?? false; }
            set
            {
                if (dataSourceSettings.AllowConnectionLogs != value)
                { 
                    this.WillChangeValue("allowConnectionLogs");
                    dataSourceSettings.AllowConnectionLogs = value;
                    this.DidChangeValue("allowConnectionLogs");    
                    this.OnPropertyChanged("AllowConnectionLogs");
                }
            }
        }

        [Export("allowConnectionStates")]
        public bool AllowConnectionStates
        {
            get { return dataSourceSettings?.AllowConnectionStates ?? false; }
            set
            {
                if (dataSourceSettings.AllowConnectionStates != value)
                { 
                    // Observers registered for allowConnectionStates receive the notifications
                    // from this pair, even though the flag itself lives on the wrapped settings
                    // object and not on this NSObject.
                    this.WillChangeValue("allowConnectionStates");
                    dataSourceSettings.AllowConnectionStates = value;
                    this.DidChangeValue("allowConnectionStates");    
                    this.OnPropertyChanged("AllowConnectionStates");
                }
            }
        }

        [Export("allowCredentialRepositoryInPrivateVault")]
        public bool AllowCredentialRepositoryInPrivateVault
        {
            get { return dataSourceSettings?.AllowCredentialRepositoryInPrivateVault ?? false; }
            set
            {
                if (dataSourceSettings.AllowCredentialRepositoryInPrivateVault != value)
                { 
                    this.WillChangeValue("allowCredentialRepositoryInPrivateVault");
                    dataSourceSettings.AllowCredentialRepositoryInPrivateVault = value;
                    this.DidChangeValue("allowCredentialRepositoryInPrivateVault");    
                    this.OnPropertyChanged("AllowCredentialRepositoryInPrivateVault");
                }
            }
        }

        [Export("allowDatabaseCleanUp")]
        public bool AllowDatabaseCleanUp
        {
            get { return dataSourceSettings?.AllowDatabaseCleanUp ?? false; }
            set
            {
                if (dataSourceSettings.AllowDatabaseCleanUp != value)
                { 
                    this.WillChangeValue("allowDatabaseCleanUp");
                    dataSourceSettings.AllowDatabaseCleanUp = value;
                    this.DidChangeValue("allowDatabaseCleanUp");   
                    this.OnPropertyChanged("AllowDatabaseCleanUp");
                }
            }
        }

        [Export("allowDatasourceDomainVariable")]
        public bool AllowDatasourceDomainVariable
        {
            get { return dataSourceSettings?.AllowDatasourceDomainVariable ?? false; }
            set
            {
                // Each setter here announces only its own key and notifies no dependent keys, so a
                // binding that derives a value from several flags must observe each of them.
                if (dataSourceSettings.AllowDatasourceDomainVariable != value)
                { 
                    this.WillChangeValue("allowDatasourceDomainVariable");
                    dataSourceSettings.AllowDatasourceDomainVariable = value;
                    this.DidChangeValue("allowDatasourceDomainVariable");    
                    this.OnPropertyChanged("AllowDatasourceDomainVariable");
                }
            }
        }

        [Export("allowDatasourcePasswordVariable")]
        public bool AllowDatasourcePasswordVariable
        {
            get { return dataSourceSettings?.AllowDatasourcePasswordVariable ?? false; }
            set
            {
                if (dataSourceSettings.AllowDatasourcePasswordVariable != value)
                { 
                    this.WillChangeValue("allowDatasourcePasswordVariable");
                    dataSourceSettings.AllowDatasourcePasswordVariable = value;
                    this.DidChangeValue("allowDatasourcePasswordVariable");    
                    this.OnPropertyChanged("AllowDatasourcePasswordVariable");
                }
            }
        }

        [Export("allowDatasourceUsernameVariable")]
        public bool AllowDatasourceUsernameVariable
        {
            get { return dataSourceSettings?.AllowDatasourceUsernameVariable ?? false; }
            set
            {
                if (dataSourceSettings.AllowDatasourceUsernameVariable != value)
                { 
                    this.WillChangeValue("allowDatasourceUsernameVariable");
                    dataSourceSettings.AllowDatasourceUsernameVariable = value;
                    this.DidChangeValue("allowDatasourceUsernameVariable");   
                    this.OnPropertyChanged("AllowDatasourceUsernameVariable");
                }
            }
        }

        [Export("allowEmbeddedCredentialSourceMode")]
        public bool AllowEmbeddedCredentialSourceMode
        {
            get { return dataSourceSettings?.AllowEmbeddedCredentialSourceMode ?? false; }
            set
            {
                // Example: the wrapped flag is true and value is false. Observers see the
                // will-change for allowEmbeddedCredentialSourceMode, the flag drops to false, then
                // did-change and the PascalCase event follow.
                if (dataSourceSettings.AllowEmbeddedCredentialSourceMode != value)
                { 
                    this.WillChangeValue("allowEmbeddedCredentialSourceMode");
                    dataSourceSettings.AllowEmbeddedCredentialSourceMode = value;
                    this.DidChangeValue("allowEmbeddedCredentialSourceMode");    
                    this.OnPropertyChanged("AllowEmbeddedCredentialSourceMode");
                }
            }
        }

        [Export("allowLocalPasswordTemplates")]
        public bool AllowLocalPasswordTemplates
        {
            get { return dataSourceSettings?.AllowLocalPasswordTemplates ?? false; }
            set
            {
                if (dataSourceSettings.AllowLocalPasswordTemplates != value)
                { 
                    this.WillChangeValue("allowLocalPasswordTemplates");
                    dataSourceSettings.AllowLocalPasswordTemplates = value;
                    this.DidChangeValue("allowLocalPasswordTemplates");    
                    this.OnPropertyChanged("AllowLocalPasswordTemplates");
                }
            }
        }

        [Export("allowLocalSpecificSettings")]
        public bool AllowLocalSpecificSettings
        {
            get { return dataSourceSettings?.AllowLocalSpecificSettings ?? false; }
            set
            {
                if (dataSourceSettings.AllowLocalSpecificSettings != value)
                { 
                    this.WillChangeValue("allowLocalSpecificSettings");
                    dataSourceSettings.AllowLocalSpecificSettings = value;
                    this.DidChangeValue("allowLocalSpecificSettings");    
                    this.OnPropertyChanged("AllowLocalSpecificSettings");
                }
            }
        }

        [Export("allowLocalTemplates")]
        public bool AllowLocalTemplates
        {
            get { return dataSourceSettings?.AllowLocalTemplates ?? false; }
            set
            {
                if (dataSourceSettings.AllowLocalTemplates != value)
                { 
                    this.WillChangeValue("allowLocalTemplates");
                    dataSourceSettings.AllowLocalTemplates = value;
                    this.DidChangeValue("allowLocalTemplates");    
                    this.OnPropertyChanged("AllowLocalTemplates");
                }
            }
        }

        [Export("allowLogCommentsEditing")]
        public bool AllowLogCommentsEditing
        {
            get { return dataSourceSettings?.AllowLogCommentsEditing ?? false; }
            set
            {
                // A change made from a Cocoa binding also raises PropertyChanged here, so a .NET
                // subscriber hears about edits made through the Cocoa side as well.
                if (dataSourceSettings.AllowLogCommentsEditing != value)
                { 
                    this.WillChangeValue("allowLogCommentsEditing");
                    dataSourceSettings.AllowLogCommentsEditing = value;
                    this.DidChangeValue("allowLogCommentsEditing");    
                    this.OnPropertyChanged("AllowLogCommentsEditing");
                }
            }
        }

        [Export("allowMacroScriptToolUsageFromPrivateVault")]
        public bool AllowMacroScriptToolUsageFromPrivateVault
        {
            get { return dataSourceSettings?.AllowMacroScriptToolUsageFromPrivateVault ?? false; }
            set
            {
                // Key-value observing matches this long key character for character, so it must
                // equal the Export name exactly.
                if (dataSourceSettings.AllowMacroScriptToolUsageFromPrivateVault != value)
                { 
                    this.WillChangeValue("allowMacroScriptToolUsageFromPrivateVault");
                    dataSourceSettings.AllowMacroScriptToolUsageFromPrivateVault = value;
                    this.DidChangeValue("allowMacroScriptToolUsageFromPrivateVault");
                    this.OnPropertyChanged("AllowMacroScriptToolUsageFromPrivateVault");
                }
            }
        }

        [Export("allowOfflineCaching")]
        public bool AllowOfflineCaching
        {
            get { return dataSourceSettings?.AllowOfflineCaching ?? false; }
            set
            {
                // The equality test is the only check, so any bool is accepted and written
                // straight through to the wrapped settings.
                if (dataSourceSettings.AllowOfflineCaching != value)
                {
                    this.WillChangeValue("allowOfflineCaching");
                    dataSourceSettings.AllowOfflineCaching = value;
                    this.DidChangeValue("allowOfflineCaching");
                    this.OnPropertyChanged("AllowOfflineCaching");
                }
            }
        }

        [Export("allowOfflineEdit")]
        public bool AllowOfflineEdit
        {
            // As with every getter here, null wrapped settings read as false rather than failing.
            get { return dataSourceSettings?.AllowOfflineEdit ?? false; }
            set
            {
                if (dataSourceSettings.AllowOfflineEdit != value)
                {
                    // This setter keeps the same order as every other: will-change, assign,
                    // did-change, then PropertyChanged. Changing the order here alone would make
                    // this flag notify differently from the rest.
                    this.WillChangeValue("allowOfflineEdit");
                    dataSourceSettings.AllowOfflineEdit = value;
                    this.DidChangeValue("allowOfflineEdit");
                    this.OnPropertyChanged("AllowOfflineEdit");
                }
            }
        }
    }
}
