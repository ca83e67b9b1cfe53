/*
 * Describes the Azure AD user PAM entry type, shown with the Office icon in the inherited General
 * category. Setting up a connection marks its PAM settings as Azure AD user and clears the
 * sub-type.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region AzureADUserPamDescriptor

    public class AzureADUserPamDescriptor : PamTypeDescriptor
    {
        #region Constructors

        public AzureADUserPamDescriptor() : base(BusinessResources.PamCredentialType_AzureADUser, PamConnectionType.AzureADUser, SvgNames.Office)
        {
        }

        #endregion

        #region Methods

        #region Public methods

        public override void InitializeConnection(Connection connection)
        {
            connection.PAM.PamType = PamConnectionType.AzureADUser;
            // Without this, a sub-type set earlier on the connection would remain alongside the
            // Azure AD user type.
            connection.PAM.ConnectionSubType = null;
        }

        #endregion

        #endregion
    }

    #endregion
}
