/*
 * Adapts a legacy shared-password security provider for the macOS model layer by keeping it in the
 * inherited baseSecurityProvider slot and exposing it through a typed property. One constructor
 * builds a fresh provider when created from native code; the other wraps a supplied provider
 * together with a connection engine.
 */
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
    public class SharedPasswordSecurityProviderLegacyModel : BaseSecurityProviderModel
    {
        #region Constructors

        // Called when created from unmanaged code
        public SharedPasswordSecurityProviderLegacyModel(NativeHandle handle) : base(handle)
        {
            // No provider is passed in from native code, so an empty one is created here, and
            // engine is left unset on this path.
            this.sharedPasswordSecurityProviderLegacy = new SharedPasswordSecurityProviderLegacy();
        }

        protected SharedPasswordSecurityProviderLegacy sharedPasswordSecurityProviderLegacy
        {
            // The cast expects the base slot to hold the legacy provider type, which both public
            // constructors store through this property.
            get { return (SharedPasswordSecurityProviderLegacy) this.baseSecurityProvider; }
            set { this.baseSecurityProvider = value; }
        }
        
        public SharedPasswordSecurityProviderLegacyModel(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, SharedPasswordSecurityProviderLegacy sharedPasswordSecurityProviderLegacy)
        {
            this.sharedPasswordSecurityProviderLegacy = sharedPasswordSecurityProviderLegacy;
            this.engine = engine;
        }
        
        #endregion
        protected SharedPasswordSecurityProviderLegacyModel() { }
        private readonly Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine;
    }
}
