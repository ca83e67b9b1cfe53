/*
 * Puts a web sign-in flow behind IWebAuthenticationProvider. Init must run first: it copies the
 * login parameters into an authentication context and builds the WebAuthentication object from
 * that context. Until then, Authenticate and GetAccessToken log an error and return nulls.
 * Authenticate fills the context's browser dialog with the default user and returns the email and
 * refresh token. GetAccessToken trades a refresh token for a LoginToken.
 */
using System.Linq;
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.WaykDen.Credentials;

namespace Daldevel.RemoteDesktopManager.Business.WaykDen
{
    public class WebAuthenticationProvider : IWebAuthenticationProvider
    {
        #region Variables
        
        private DaldevelAuthenticationContext _authContext;

        #endregion
        
        #region Properties

        public DaldevelAuthenticationContext AuthContext
        {
            get
            {
                return _authContext;
            }
            private set
            {
                _authContext = value;
            }
        }

        #endregion
        
        #region Constructors

        public WebAuthenticationProvider()
        {

        }

        #endregion

        #region Properties
        
        private Daldevel.RemoteDesktopManager.Business.WebAuthentication.WebAuthentication WebAuthentication { get; set; } = null;

        #endregion
        
        #region Methods

        public (string email, string refreshToken) Authenticate(string defaultUser)
        {
            if (WebAuthentication == null)
            {
                LogManager.LogError(ErrorMessage.WebAuthenticationObjectIsNull);
                return (email: null, refreshToken: null);
            }

            // Init sets AuthContext together with WebAuthentication, so the null check above also
            // covers this access. Only a browser that is an authentication dialog is filled in,
            // and its Source is reset to null.
            if (AuthContext.Browser is Daldevel.Cloud.ApiWrapper.IAuthenticationDialog dialog)
            {
                dialog.UserName = defaultUser;
                dialog.Source = null;
            }


            var result = WebAuthentication.Authenticate(defaultUser, false);
            // A null result gives a tuple of two nulls instead of an exception.
            return (email: result?.Email, refreshToken: result?.RefreshToken);
        }

        public Daldevel.WaykDen.Credentials.IToken GetAccessToken(string refreshToken)
        {
            if (WebAuthentication == null)
            {
                LogManager.LogError(ErrorMessage.WebAuthenticationObjectIsNull);
                return null;
            }
            
            var (accessToken, newRefreshToken, expiresIn) = WebAuthentication.RefreshToken(refreshToken);
            // The token keeps the refresh token returned by the refresh, not the one passed in.
            return new LoginToken(newRefreshToken, accessToken, expiresIn);
        }

        public void Init(LoginAuthenticationParameters parameters)
        {
            // ToArray copies Scope, so later changes to the parameters' scope collection do not
            // reach this array.
            var auth = new DaldevelLoginAuthenticationParameters()
            {
                Authority = parameters.Authority,
                RedirectUri = parameters.RedirectUri,
                ClientID = parameters.ClientId,
                Scope = parameters.Scope.ToArray()
            };
            
            AuthContext = AuthenticationHelper.GetAuthContext(auth);
            WebAuthentication = new Daldevel.RemoteDesktopManager.Business.WebAuthentication.WebAuthentication(AuthContext);
        }

        #endregion
    }
}
