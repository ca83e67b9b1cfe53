/*
 * Describes the certificate PAM entry type with the certificate icon. It differs from the base
 * only in its name, type and icon, and in reporting VerifiedPlaying instead of General.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region CertificatePamDescriptor

    public class CertificatePamDescriptor : PamTypeDescriptor
    {
        #region Constructors

        public CertificatePamDescriptor() : base(BusinessResources.PamCredentialType_Certificate, PamConnectionType.Certificate, SvgNames.Certificate)
        {
        }

        #endregion

        #region Properties
        public override PamCategoryType PamCategoryType => PamCategoryType.VerifiedPlaying;

        #endregion
    }

    #endregion
}
