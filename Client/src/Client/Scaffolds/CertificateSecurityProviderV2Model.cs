/*
 * Binds a CertificateSecurityProviderV2 record to the security provider model, storing it in the
 * base class's record and reading it back through a cast.
 */
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
    public class CertificateSecurityProviderV2Model : BaseSecurityProviderModel
    {
        public CertificateSecurityProviderV2Model(ObjCRuntime.NativeHandle handle) : base(handle)
        {
            // A wrapper made from a native handle starts with a new default record, assigned
            // through the typed setter into the base field.
            certificateSecurityProviderV2 = new CertificateSecurityProviderV2();
        }

        protected CertificateSecurityProviderV2 certificateSecurityProviderV2
        {
            get => (CertificateSecurityProviderV2)baseSecurityProvider;
            set => baseSecurityProvider = value;
        }

        private readonly ConnectionEngine engine;

        public CertificateSecurityProviderV2Model(ConnectionEngine engine, CertificateSecurityProviderV2 certificateSecurityProviderV2) {
            this.certificateSecurityProviderV2 = certificateSecurityProviderV2;
            this.engine = engine;
        }

        protected CertificateSecurityProviderV2Model() {
        }
    }
}
