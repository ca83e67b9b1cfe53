/*
 * Describes the standalone PAM entry type with the PAM icon. Like the certificate type, it reports
 * the VerifiedPlaying category instead of the default General.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region StandalonePamDescriptor

    public class StandalonePamDescriptor : PamTypeDescriptor
    {
        #region Constructors

        public StandalonePamDescriptor() : base(BusinessResources.PamCredentialType_Standalone, PamConnectionType.Standalone, SvgNames.PAM)
        {
        }

        #endregion
        #region Properties
        public override PamCategoryType PamCategoryType => PamCategoryType.VerifiedPlaying;

        #endregion
    }

    #endregion
}
