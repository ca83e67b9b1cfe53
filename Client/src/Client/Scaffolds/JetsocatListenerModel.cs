/*
 * Wraps a JetsocatListener so Cocoa bindings can read and edit it by key-value coding through the
 * exported keys. Each string setter compares against the wrapped object, brackets the write with
 * WillChangeValue/DidChangeValue, then raises PropertyChanged. The static
 * AutomaticallyNotifiesObserversForKey turns off Cocoa's automatic notices for those same keys, so
 * each change is reported once. Mode selection goes through a lazily cached array of
 * EnumValueModel entries, matched against the listener's Mode by integer value.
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
    public class JetsocatListenerModel: NSObject
    {
        /// <summary>
        /// Set by the wrapping constructor; the other constructors leave it null.
        /// </summary>
        private readonly ConnectionEngine engine;
        private static readonly string[] KeysIgnoringAutoNotification;
        /// <summary>
        /// Built on the first read of AvailableJetsocatListenerMode and reused afterwards, so
        /// bindings get the same EnumValueModel instances on every read.
        /// </summary>
        private NSArray availableJetsocatListenerMode = null;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Used when the Objective-C runtime creates the managed peer; it starts with an empty
        /// JetsocatListener so the exported getters have an object to read from.
        /// </summary>
        public JetsocatListenerModel(NativeHandle handle): base(handle) {
            jetsocatListener = new JetsocatListener();
        }

        protected JetsocatListener jetsocatListener { get; set; }

        
        /// <summary>
        /// Wraps an existing listener by reference; setters write straight into that object, so the
        /// caller sees every edit without copying anything back.
        /// </summary>
        public JetsocatListenerModel(ConnectionEngine engine, JetsocatListener jetsocatListener)
        {
            this.jetsocatListener = jetsocatListener;
            this.engine = engine;
        }
        
        protected JetsocatListenerModel()
        {
        }

        [Export("bindAddr")]
        public string BindAddr
        {
            // Returns null only when no listener is wrapped; a listener whose BindAddr is null
            // yields an empty string instead.
            get => jetsocatListener == null ? null : jetsocatListener.BindAddr ?? string.Empty;
            set
            {
                // Equal values skip all notifications, so writing back the current text does not
                // re-trigger observers.
                if (jetsocatListener.BindAddr != value)
                {
                    WillChangeValue("bindAddr");
                    jetsocatListener.BindAddr = value;
                    DidChangeValue("bindAddr");
                    OnPropertyChanged(nameof(this.BindAddr));
                }
            }
        }

        [Export("bindAddrHost")]
        public string BindAddrHost => jetsocatListener == null ? null : jetsocatListener.BindAddrHost ?? string.Empty;

        [Export("bindAddrPort")]
        public int BindAddrPort => jetsocatListener?.BindAddrPort ?? 0;

        [Export("description")]
        public string JetsocatListenerDescription
        {
            get => jetsocatListener == null ? null : jetsocatListener.Description ?? string.Empty;
            set
            {
                if (jetsocatListener.Description != value)
                {
                    WillChangeValue("description");
                    jetsocatListener.Description = value;
                    DidChangeValue("description");
                    OnPropertyChanged(nameof(this.JetsocatListenerDescription));
                }
            }
        }

        [Export("target")]
        public string Target
        {
            get => jetsocatListener == null ? null : jetsocatListener.Target ?? string.Empty;
            set
            {
                if (jetsocatListener.Target != value)
                {
                    WillChangeValue("target");
                    jetsocatListener.Target = value;
                    DidChangeValue("target");
                    OnPropertyChanged(nameof(this.Target));
                }
            }
        }

        /// <summary>
        /// Returning false for the three keys whose setters post WillChangeValue/DidChangeValue
        /// themselves stops KVO from sending a second, automatic notice. A key listed in
        /// KeysIgnoringAutoNotification is also answered false; when that array is null, only the
        /// switch decides.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            return KeysIgnoringAutoNotification?.Contains(key) != true && key switch
            {
                "bindAddr" or "description" or "target" => false,
                _ => true,
            };
        }

        
        [Export("availableJetsocatListenerMode")]
        public NSArray AvailableJetsocatListenerMode
        {
            get
            {
                if (availableJetsocatListenerMode == null) {
                   availableJetsocatListenerMode = UIHelper.GetEnumValues<JetsocatListenerMode>();
                }

               return availableJetsocatListenerMode;
            }
        }
        
        public JetsocatListener Listener
        {
            get { return jetsocatListener;}
        }
        
        [Export("selectedJetsocatListenerMode")]
        public EnumValueModel SelectedJetsocatListenerMode
        {
            // Scans the cached entries for the one whose Value equals the listener's Mode as an
            // integer, and returns null if none matches.
            get
            {
                var modes = AvailableJetsocatListenerMode;
                for (nuint i = 0; i < modes.Count; i++)
                {
                    var mode = modes.GetItem<EnumValueModel>(i);
                    if (mode != null && IsSelectedMode(mode))
                        return mode;
                }
                return null;
            }
            set
            {
                WillChangeValue("selectedJetsocatListenerMode");
               
                // A null selection, or a Value that no JetsocatListenerMode member has, falls back
                // to Listen; only the key-value notice is sent here, and PropertyChanged is not
                // raised.
                if (value == null || !Enum.IsDefined(typeof(JetsocatListenerMode), value.Value))
                {
                   jetsocatListener.Mode = JetsocatListenerMode.Listen;
                }
                else
                {
                   jetsocatListener.Mode = (JetsocatListenerMode)value.Value;
                }
               
                DidChangeValue("selectedJetsocatListenerMode");
            }
        }
        
        [Export("selectedJetsocatListenerModeText")]
        public string SelectedJetsocatListenerModeText
        {
            get
            {
                return jetsocatListener.Mode.ToString();
            }
        }
        
      
        private bool IsSelectedMode(EnumValueModel level)
        {
            return level.Value == (Int32)jetsocatListener.Mode;
        }

    }
}
