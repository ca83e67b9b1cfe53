/*
 * Declares, on a SOAP HTTP client proxy class, a set of public events, one for each named remote
 * operation, each typed by its own completion handler delegate. Callers attach handlers with +=
 * and detach them with -=; these declarations add no other state to the class.
 */
namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class SSWinAuthWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// As a field-like event, it holds null until a handler is attached, and several handlers
        /// combine into one multicast delegate that calls them in the order they were added.
        /// </summary>
        public event GetSecretsByFieldValueCompletedEventHandler GetSecretsByFieldValueCompleted;
        
        public event SearchSecretsByFieldValueCompletedEventHandler SearchSecretsByFieldValueCompleted;
        
        public event SearchSecretsCompletedEventHandler SearchSecretsCompleted;
        
        /// <summary>
        /// Kept separate from SearchSecretsCompleted, so a handler attached to only one of the two
        /// is not called for the other.
        /// </summary>
        public event SearchSecretsLegacyCompletedEventHandler SearchSecretsLegacyCompleted;
        
        public event SearchSecretsByFolderCompletedEventHandler SearchSecretsByFolderCompleted;
        
        /// <summary>
        /// Likewise kept apart from SearchSecretsByFolderCompleted; code that uses both variants
        /// must subscribe to each.
        /// </summary>
        public event SearchSecretsByFolderLegacyCompletedEventHandler SearchSecretsByFolderLegacyCompleted;
        
        public event ExpireSecretCompletedEventHandler ExpireSecretCompleted;
        
        public event GetFavoritesCompletedEventHandler GetFavoritesCompleted;
        
        public event UpdateIsFavoriteCompletedEventHandler UpdateIsFavoriteCompleted;
        
        public event CheckInCompletedEventHandler CheckInCompleted;
        
        public event AddSecretCompletedEventHandler AddSecretCompleted;
        
        public event AddNewSecretCompletedEventHandler AddNewSecretCompleted;
        
        public event GetNewSecretCompletedEventHandler GetNewSecretCompleted;
        
        public event GetSecretTemplateFieldsCompletedEventHandler GetSecretTemplateFieldsCompleted;
        
        public event UpdateSecretCompletedEventHandler UpdateSecretCompleted;
        
        public event GetSecretTemplatesCompletedEventHandler GetSecretTemplatesCompleted;
        
        public event GeneratePasswordCompletedEventHandler GeneratePasswordCompleted;
        
        public event DeactivateSecretCompletedEventHandler DeactivateSecretCompleted;
        
        public event VersionGetCompletedEventHandler VersionGetCompleted;
        
        public event GetCheckOutStatusCompletedEventHandler GetCheckOutStatusCompleted;
        
        public event GetSecretAuditCompletedEventHandler GetSecretAuditCompleted;
        
        public event FolderGetCompletedEventHandler FolderGetCompleted;
    }
}
