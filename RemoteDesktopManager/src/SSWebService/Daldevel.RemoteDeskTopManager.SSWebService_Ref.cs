namespace Daldevel.RemoteDesktopManager.SSWebService {
    public partial class SSWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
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
        
        /// <remarks/>
        public event GetNewSecretCompletedEventHandler GetNewSecretCompleted;
        
        /// <remarks/>
        public event GetSecretTemplateFieldsCompletedEventHandler GetSecretTemplateFieldsCompleted;
        
        /// <remarks/>
        public event UpdateSecretCompletedEventHandler UpdateSecretCompleted;
        
        /// <remarks/>
        public event GetSecretTemplatesCompletedEventHandler GetSecretTemplatesCompleted;
        
        /// <remarks/>
        public event GeneratePasswordCompletedEventHandler GeneratePasswordCompleted;
        
        /// <remarks/>
        public event DeactivateSecretCompletedEventHandler DeactivateSecretCompleted;
        
        /// <remarks/>
        public event VersionGetCompletedEventHandler VersionGetCompleted;
    }
}
