/*
 * Gives typed access to a SharedPasswordSecurityProviderV3 kept in BaseSecurityProviderModel's
 * baseSecurityProvider, through a property that casts on read and assigns on write. The
 * native-handle constructor fills it with a new empty provider. The engine constructor stores the
 * given provider and the engine. The class adds no exported keys of its own.
 */
using System.Linq;

using ObjCRuntime;
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Client.Views.Security;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers.Entities;
using static Daldevel.RemoteDesktopManager.Business.DataSource;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
    /// <summary>
    /// Adds only typed access to the V3 provider kept in the base class; the cast throws for any
    /// other type.
    /// </summary>
    public class SharedPasswordSecurityProviderV3Model : BaseSecurityProviderModel
    {
        #region Constructors

        // Called when created from unmanaged code
        public SharedPasswordSecurityProviderV3Model(NativeHandle handle) : base(handle)
        {
            this.sharedPasswordSecurityProviderV3 = new SharedPasswordSecurityProviderV3();
        }

        protected SharedPasswordSecurityProviderV3 sharedPasswordSecurityProviderV3
        {
            get { return (SharedPasswordSecurityProviderV3) this.baseSecurityProvider; }
            set { this.baseSecurityProvider = value; }
        }
        
        /// <summary>
        /// The provider goes through the setter into the base class's field, so base-class members
        /// work with this same object.
        /// </summary>
        public SharedPasswordSecurityProviderV3Model(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, SharedPasswordSecurityProviderV3 sharedPasswordSecurityProviderV3)
        {
            this.sharedPasswordSecurityProviderV3 = sharedPasswordSecurityProviderV3;
            this.engine = engine;
        }
        
        #endregion
        protected SharedPasswordSecurityProviderV3Model() { }
        private readonly Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine;
    }
}
