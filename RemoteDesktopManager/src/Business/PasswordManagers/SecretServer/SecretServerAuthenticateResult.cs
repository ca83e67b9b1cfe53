/*
 * Copies the errors and token out of a Secret Server web service AuthenticateResult into plain
 * settable properties. The token starts as an empty string and the errors as an empty array, so a
 * null result or null fields leave those defaults instead of nulls.
 */
using Daldevel.RemoteDesktopManager.SSWebService101;

namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    public class SecretServerAuthenticateResult
    {
        #region Constructors

        public SecretServerAuthenticateResult(AuthenticateResult authenticate)
        {
            Token = string.Empty;
            Errors = new string[] {};

            if (authenticate == null)
                return;

            if (authenticate.Errors != null)
            {
                // Cloning the array means later changes to the service object's array do not show
                // up here.
                Errors = (string[])authenticate.Errors.Clone();
            }

            if (authenticate.Token != null)
            {
                Token = (string)authenticate.Token.Clone();
            }
        }

        #endregion

        #region Properties

        public string[] Errors { get; set; }
        public string Token { get; set; }

        #endregion
    }
}
