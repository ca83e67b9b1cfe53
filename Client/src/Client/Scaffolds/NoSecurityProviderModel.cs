using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;


namespace Client.Scaffolds
{
    /// <summary>
    /// Binds the no-security provider through the base model's baseSecurityProvider field.
    /// </summary>
    public class NoSecurityProviderModel: BaseSecurityProviderModel
    {
        private readonly ConnectionEngine engine;

        public NoSecurityProviderModel(NativeHandle handle): base(handle) {
            noSecurityProvider = new NoSecurityProvider();
        }

        protected NoSecurityProvider noSecurityProvider { get => (NoSecurityProvider)this.baseSecurityProvider; set => this.baseSecurityProvider = value; }

        
        public NoSecurityProviderModel(ConnectionEngine engine, NoSecurityProvider noSecurityProvider)
        {
            this.noSecurityProvider = noSecurityProvider;
            this.engine = engine;
        }
        
        protected NoSecurityProviderModel()
        {
        }

    }
}
