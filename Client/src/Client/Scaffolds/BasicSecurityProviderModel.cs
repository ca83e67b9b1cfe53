/*
 * Binds a BasicSecurityProvider record to the security provider model. The typed property reads
 * and writes the base class's record through a cast, so both levels share one object.
 */
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
    public class BasicSecurityProviderModel : BaseSecurityProviderModel
    {
        public BasicSecurityProviderModel(NativeHandle handle) : base(handle)
        {
            // A runtime-created wrapper gets a new BasicSecurityProvider, written into the base
            // record through the typed setter.
            basicSecurityProvider = new BasicSecurityProvider();
        }

        protected BasicSecurityProvider basicSecurityProvider
        {
            get => (BasicSecurityProvider)baseSecurityProvider;
            set => baseSecurityProvider = value;
        }

        private readonly ConnectionEngine engine;

        public BasicSecurityProviderModel(ConnectionEngine engine, BasicSecurityProvider basicSecurityProvider) {
            this.basicSecurityProvider = basicSecurityProvider;
            this.engine = engine;
        }

        protected BasicSecurityProviderModel() {
        }
    }
}
