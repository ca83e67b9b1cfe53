/*
 * Adapts a KeyfileSecurityProvider to the shared BaseSecurityProviderModel. The provider is stored
 * in the base class's baseSecurityProvider field and read back through a typed property.
 */
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;


namespace Client.Scaffolds
{
    public class KeyfileSecurityProviderModel: BaseSecurityProviderModel
    {
        private readonly ConnectionEngine engine;

        public KeyfileSecurityProviderModel(NativeHandle handle): base(handle) {
            keyfileSecurityProvider = new KeyfileSecurityProvider();
        }

        /// <summary>
        /// The getter casts baseSecurityProvider back to KeyfileSecurityProvider; both constructors
        /// that assign the field store that type.
        /// </summary>
        protected KeyfileSecurityProvider keyfileSecurityProvider { get => (KeyfileSecurityProvider)this.baseSecurityProvider; set => this.baseSecurityProvider = value; }

        
        public KeyfileSecurityProviderModel(ConnectionEngine engine, KeyfileSecurityProvider keyfileSecurityProvider)
        {
            this.keyfileSecurityProvider = keyfileSecurityProvider;
            this.engine = engine;
        }
        
        protected KeyfileSecurityProviderModel()
        {
        }

    }
}
