#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager.SSWebService101 {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;


    public partial class SSWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public event ImpersonateUserCompletedEventHandler ImpersonateUserCompleted;
        
        /// <remarks/>
        public event AuthenticateRADIUSCompletedEventHandler AuthenticateRADIUSCompleted;
        
        /// <remarks/>
        public event GetTokenIsValidCompletedEventHandler GetTokenIsValidCompleted;
        
        /// <remarks/>
        public event GetSecretLegacyCompletedEventHandler GetSecretLegacyCompleted;

        /// <remarks/>
        public event GetSecretCompletedEventHandler GetSecretCompleted;

        /// <remarks/>
        public event GetCheckOutStatusCompletedEventHandler GetCheckOutStatusCompleted;

        /// <remarks/>
        public event ChangePasswordCompletedEventHandler ChangePasswordCompleted;
        
        /// <remarks/>
        public event GetSecretsByFieldValueCompletedEventHandler GetSecretsByFieldValueCompleted;

        /// <remarks/>
        public event SearchSecretsByFieldValueCompletedEventHandler SearchSecretsByFieldValueCompleted;
        
        /// <remarks/>
        public event GetSecretsByExposedFieldValueCompletedEventHandler GetSecretsByExposedFieldValueCompleted;

        /// <remarks/>
        public event SearchSecretsByExposedFieldValueCompletedEventHandler SearchSecretsByExposedFieldValueCompleted;

        /// <remarks/>
        public event SearchSecretsByExposedValuesCompletedEventHandler SearchSecretsByExposedValuesCompleted;

        /// <remarks/>
        public event AddUserCompletedEventHandler AddUserCompleted;

        /// <remarks/>
        public event SearchSecretsCompletedEventHandler SearchSecretsCompleted;
        
        /// <remarks/>
        public event SearchSecretsLegacyCompletedEventHandler SearchSecretsLegacyCompleted;
        
        /// <remarks/>
        public event SearchSecretsByFolderCompletedEventHandler SearchSecretsByFolderCompleted;
        
        /// <remarks/>
        public event SearchSecretsByFolderLegacyCompletedEventHandler SearchSecretsByFolderLegacyCompleted;

        /// <remarks/>
        public event GetFavoritesCompletedEventHandler GetFavoritesCompleted;

        /// <remarks/>
        public event UpdateIsFavoriteCompletedEventHandler UpdateIsFavoriteCompleted;
        
        /// <remarks/>
        public event AddSecretCompletedEventHandler AddSecretCompleted;
        
        /// <remarks/>
        public event AddNewSecretCompletedEventHandler AddNewSecretCompleted;
    }
}

#pragma warning restore 1591
