/*
 * Presents an OpenVPNConnectConfiguration to Cocoa bindings. The minimized flag and the profile
 * strings are read and written by key, and each setter reports its change through manual key-value
 * notices and PropertyChanged; AutomaticallyNotifiesObserversForKey disables the automatic notices
 * for those keys. Launch mode and profile type are offered as lazily cached EnumValueModel arrays.
 * Choosing an entry through the write-only selection setters turns its integer Value into the
 * Minimized flag or the ProfileType. ToXml serializes the wrapped configuration through its base
 * add-on type.
 */
using System;
using System.Linq;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
    public class OpenVPNConnectConfigurationModel : NSObject
    {
        private readonly ConnectionEngine engine;
        private static readonly string[] KeysIgnoringAutoNotification;
        /// <summary>
        /// Both arrays are filled on first access and kept for the model's lifetime.
        /// </summary>
        private NSArray openVPNConnectlaunchMode;
        private NSArray openVPNConnectProfileType;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Runtime-created peers start with a new, empty configuration, so getters and setters have
        /// an object to work with.
        /// </summary>
        public OpenVPNConnectConfigurationModel(NativeHandle handle): base(handle) {
            openVPNConnectConfiguration = new OpenVPNConnectConfiguration();
        }

        protected OpenVPNConnectConfiguration openVPNConnectConfiguration { get; set; }

        
        /// <summary>
        /// Keeps the caller's configuration by reference, so edits here change it directly, and
        /// Configuration returns that same object.
        /// </summary>
        public OpenVPNConnectConfigurationModel(ConnectionEngine engine, OpenVPNConnectConfiguration openVPNConnectConfiguration)
        {
            this.openVPNConnectConfiguration = openVPNConnectConfiguration;
            this.engine = engine;
        }
        
        protected OpenVPNConnectConfigurationModel()
        {
        }

        
        [Export("minimized")]
        public bool Minimized
        {
            get
            {
                // With no configuration wrapped, the flag reads as false.
                if (openVPNConnectConfiguration == null)
                {
                    return false;
                }

                return openVPNConnectConfiguration.Minimized;
            }

            set
            {
                // An unchanged value posts nothing, so a binding that writes back the same flag
                // does not cause a loop of notifications.
                if (openVPNConnectConfiguration.Minimized != value)
                {
                    WillChangeValue("minimized");
                    openVPNConnectConfiguration.Minimized = value;
                    DidChangeValue("minimized");
                    OnPropertyChanged(nameof(this.Minimized));
                }
            }
        }

        [Export("profileData")]
        public string ProfileData
        {
            // Null when nothing is wrapped; a configuration whose ProfileData is null reads as an
            // empty string.
            get => openVPNConnectConfiguration == null ? null : openVPNConnectConfiguration.ProfileData ?? string.Empty;
            set
            {
                if (openVPNConnectConfiguration.ProfileData != value)
                {
                    WillChangeValue("profileData");
                    openVPNConnectConfiguration.ProfileData = value;
                    DidChangeValue("profileData");
                    OnPropertyChanged(nameof(this.ProfileData));
                }
            }
        }

        [Export("profileName")]
        public string ProfileName
        {
            get => openVPNConnectConfiguration == null ? null : openVPNConnectConfiguration.ProfileName ?? string.Empty;
            set
            {
                if (openVPNConnectConfiguration.ProfileName != value)
                {
                    WillChangeValue("profileName");
                    openVPNConnectConfiguration.ProfileName = value;
                    DidChangeValue("profileName");
                    OnPropertyChanged(nameof(this.ProfileName));
                }
            }
        }

        [Export("profilePath")]
        public string ProfilePath
        {
            get => openVPNConnectConfiguration == null ? null : openVPNConnectConfiguration.ProfilePath ?? string.Empty;
            set
            {
                if (openVPNConnectConfiguration.ProfilePath != value)
                {
                    WillChangeValue("profilePath");
                    openVPNConnectConfiguration.ProfilePath = value;
                    DidChangeValue("profilePath");
                    OnPropertyChanged(nameof(this.ProfilePath));
                }
            }
        }

        [Export("safeProfileData")]
        public string SafeProfileData
        {
            get => openVPNConnectConfiguration == null ? null : openVPNConnectConfiguration.SafeProfileData ?? string.Empty;
            set
            {
                if (openVPNConnectConfiguration.SafeProfileData != value)
                {
                    WillChangeValue("safeProfileData");
                    openVPNConnectConfiguration.SafeProfileData = value;
                    DidChangeValue("safeProfileData");
                    OnPropertyChanged(nameof(this.SafeProfileData));
                }
            }
        }

        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // A key listed in KeysIgnoringAutoNotification is answered false. Otherwise the five
            // keys whose setters post manual notices opt out, which keeps KVO from adding a
            // duplicate automatic notice; any other key keeps automatic notification.
            return KeysIgnoringAutoNotification?.Contains(key) != true && key switch
            {
                "minimized" or "profileData" or "profileName" or "profilePath" or "safeProfileData" => false,
                _ => true,
            };
        }

        
        [Export("openVPNConnectAvailableProfileType")]
        public NSArray AvailableProfileType
        {
            get
            {
                if (openVPNConnectProfileType == null) {
                   openVPNConnectProfileType = UIHelper.GetEnumValues<OpenVPNConnectProfileType>();
                }
                return openVPNConnectProfileType;
            }
        }
        
        
        public OpenVPNConnectConfiguration Configuration
        {
            get { return openVPNConnectConfiguration;}
        }
        

        [Export("openVPNConnectAvailableLaunchMode")]
        public NSArray OpenVPNConnectAvailableLaunchMode
        {
            get
            {
                if (openVPNConnectlaunchMode == null) {
                   openVPNConnectlaunchMode = UIHelper.GetEnumValues<OpenVPNConnectLaunchMode>();
                }
                
                return openVPNConnectlaunchMode;
            }
        }
        
        [Export("openVPNConnectSelectedLaunchMode")]
        public EnumValueModel OpenVPNConnectSelectedLaunchMode
        {
            // Only a setter is exported. Picking the entry whose Value is 1 sets Minimized to
            // true, and any other Value sets it to false. The notice is sent under the minimized
            // key, so observers of Minimized refresh; no PropertyChanged is raised.
            set
            {
                WillChangeValue("minimized");
                openVPNConnectConfiguration.Minimized = value.Value == 1;
                
                DidChangeValue("minimized");
            }
        }
        
        [Export("openVPNConnectSelectedProfileType")]
        public EnumValueModel OpenVPNConnectSelectedProfileType
        {
            set
            {
                WillChangeValue("profileType");
                // An entry whose Value is 1 selects Path and every other Value selects Data; for
                // example, Value 0 gives Data.
                openVPNConnectConfiguration.ProfileType = value.Value == 1 ? OpenVPNConnectProfileType.Path : OpenVPNConnectProfileType.Data;
                DidChangeValue("profileType");
            }
        }

        public string ToXml()
        {
            // The cast makes the call bind to the ToXml that BaseAddOnConfiguration declares, or
            // to its override.
            return ((BaseAddOnConfiguration)openVPNConnectConfiguration).ToXml();
        }

        private bool IsSelectedProfileType(EnumValueModel mode)
        {
            return mode.Value == (Int32)openVPNConnectConfiguration.ProfileType;
        }
    }
}
