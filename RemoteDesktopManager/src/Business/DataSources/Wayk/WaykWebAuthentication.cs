/*
 * Signs a user in to a Wayk host through a web authentication provider and records the outcome on
 * the owning connection data source. The constructor builds one Credential backed by a token store
 * keyed by the data source ID. Login reuses that credential, and Logoff passes the same ID to a
 * helper.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.WaykDen;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.WaykDen.Credentials;

namespace Daldevel.RemoteDesktopManager.Business.DataSources.Wayk
{
    public class WaykWebAuthentication
    {
        private readonly WaykConnectionDataSource _dataSource;
        private Credential _credential;
        private readonly WebAuthenticationProvider _webAuthenticationProvider = new WebAuthenticationProvider();

        public WaykWebAuthentication(WaykConnectionDataSource dataSource)
        {
            _dataSource = dataSource;
            Credential = new Credential(_webAuthenticationProvider, new TokenStore(_dataSource.ID));
        }

        public Credential Credential
        {
            get { return _credential; }
            private set { _credential = value; }
        }

        public void Login()
        {
            // An already logged source returns at once, so repeated calls do no further work and
            // keep the existing session.
            if (_dataSource.IsLogged)
            {
                return;
            }
            
            Credential.ForcePrompt = _dataSource.AlwaysAskForPassword;

            try
            {
                Credential.Init(new Uri(_dataSource.WaykHost), _dataSource.UserName);

                // A credential still unauthenticated after Init is handled exactly like a user
                // cancel.
                if (!Credential.IsAuthenticated)
                {
                    throw new UserCancelConnectionException();
                }

                if (WaykBusinessHelper.ValidateLogin(_dataSource))
                {
                    _dataSource.IsLogged = true;
                }
                else
                {
                    throw new UserCancelConnectionException();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the cancel exceptions above, is logged, clears IsLogged
                // and is rethrown unchanged to the caller.
                var handle = LogManager.LogSilentError(ex, true);

                _dataSource.IsLogged = false;
                throw;
            }
        }

        public void Logoff()
        {
            WaykBusinessHelper.LogoffWaykDen(_dataSource.ID);
        }
    }
}
