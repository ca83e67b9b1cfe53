/*
 * Wraps a shared-password security provider for the macOS model layer and exposes its source name
 * to Cocoa bindings under the key sourceName. The provider is kept in the inherited
 * baseSecurityProvider slot behind a typed property. The setter raises sourceName change
 * notifications by hand, so the automatic-notification override turns them off for that key to
 * avoid sending them twice.
 */
using System;
using System.Linq;

using ObjCRuntime;
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers.Entities;
using static Daldevel.RemoteDesktopManager.Business.DataSource;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
    public class SharedPasswordSecurityProviderModel : BaseSecurityProviderModel
    {
        #region Constructors

        // Called when created from unmanaged code
        public SharedPasswordSecurityProviderModel(NativeHandle handle) : base(handle)
        {
            // No provider is passed in from native code, so a new one is created here, and engine
            // stays unset on this path.
            this.sharedPasswordSecurityProvider = new SharedPasswordSecurityProvider();
        }

        protected SharedPasswordSecurityProvider sharedPasswordSecurityProvider
        {
            get { return (SharedPasswordSecurityProvider) this.baseSecurityProvider; }
            set { this.baseSecurityProvider = value; }
        }
        
        public SharedPasswordSecurityProviderModel(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, SharedPasswordSecurityProvider sharedPasswordSecurityProvider)
        {
            this.sharedPasswordSecurityProvider = sharedPasswordSecurityProvider;
            this.engine = engine;
        }
        
        #endregion
        protected SharedPasswordSecurityProviderModel() { }
        [Export("sourceName")]
        public string SourceName
        {
            get
            {
                // This returns null when no provider is attached, but an empty string when a
                // provider exists and has no source name.
                if (sharedPasswordSecurityProvider == null)
                {
                    return null;
                }

                return this.sharedPasswordSecurityProvider.SourceName ?? string.Empty;
            }
            set
            {
                // Only a value that differs raises the KVO will/did pair and the .NET
                // property-changed event, so assigning the same name notifies no one.
                if (this.sharedPasswordSecurityProvider.SourceName != value)
                {
                    this.WillChangeValue("sourceName");
                    this.sharedPasswordSecurityProvider.SourceName = value;
                    this.DidChangeValue("sourceName");
                    this.OnPropertyChanged(nameof(this.SourceName));
                }
            }
        }
        /// <summary>
        /// The array is empty, so the Contains check below never rejects a key, and only the switch
        /// turns off sourceName.
        /// </summary>
        static readonly string[] KeysIgnoringAutoNotification = new string[]{};

        [Export("automaticallyNotifiesObserversForKey:")]
        public new static bool AutomaticallyNotifiesObserversForKey(string key)
        {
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
                // For example, the key sourceName passes the base check and the empty list, then
                // returns false here, while any other key returns true.
                switch (key)
                {
                    case "sourceName":
                        return false;
                }
                return true;
            }
        }
        private readonly Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine;
    }
}
