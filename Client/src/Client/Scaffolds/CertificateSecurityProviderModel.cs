/*
 * Binds a CertificateSecurityProvider record to the security provider model. The typed property
 * casts the record stored by the base class, so both levels share one object, and a record of
 * another type fails the cast.
 */
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
    public class CertificateSecurityProviderModel : BaseSecurityProviderModel
    {
        public CertificateSecurityProviderModel(ObjCRuntime.NativeHandle handle) : base(handle)
        {
            certificateSecurityProvider = new CertificateSecurityProvider();
        }

        protected CertificateSecurityProvider certificateSecurityProvider
        {
            get => (CertificateSecurityProvider)baseSecurityProvider;
            set => baseSecurityProvider = value;
        }

        private readonly ConnectionEngine engine;

        /// <summary>
        /// The engine is kept in this class's own field, which is set only here.
        /// </summary>
        public CertificateSecurityProviderModel(ConnectionEngine engine, CertificateSecurityProvider certificateSecurityProvider) {
            this.certificateSecurityProvider = certificateSecurityProvider;
            this.engine = engine;
        }

        protected CertificateSecurityProviderModel() {
        }
    }
}
