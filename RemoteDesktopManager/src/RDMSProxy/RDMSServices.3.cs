/*
 * Declares public events on the SOAP client proxy, each typed by its own completion handler
 * delegate and named after a service operation, so callers can subscribe to the result of a
 * matching call. The class derives from SoapHttpClientProtocol, so these members join the other
 * parts of the partial class to form a single HTTP SOAP client. Warning 1591, for public members
 * without XML doc comments, is turned off here and restored after the class.
 */
#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager.RDMSProxy {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    
    public partial class RDMSServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// These are field-like events, so each one stays null until a handler is added with +=,
        /// and any code that raises one has to allow for that null case.
        /// </summary>
        public event GetPersonalConnectionCacheIDCompletedEventHandler GetPersonalConnectionCacheIDCompleted;
        
        public event GetPersonalConnectionsCompletedEventHandler GetPersonalConnectionsCompleted;
        
        public event GetRoleInfosCompletedEventHandler GetRoleInfosCompleted;
        
        public event GetRolesCompletedEventHandler GetRolesCompleted;
        
        public event GetSubscriptionsCompletedEventHandler GetSubscriptionsCompleted;
        
        public event GetSupportedRemoteCommandsCompletedEventHandler GetSupportedRemoteCommandsCompleted;
        
        public event GetTodoDataCompletedEventHandler GetTodoDataCompleted;
        
        public event GetTwoFactorAvailableCompletedEventHandler GetTwoFactorAvailableCompleted;
        
        public event GetTwoFactorEmailIntervalCompletedEventHandler GetTwoFactorEmailIntervalCompleted;
        
        public event GetTwoFactorInfoCompletedEventHandler GetTwoFactorInfoCompleted;
        
        public event GetTwoFactorInfoByUserNameCompletedEventHandler GetTwoFactorInfoByUserNameCompleted;
        
        public event GetTwoFactorServerTypeCompletedEventHandler GetTwoFactorServerTypeCompleted;
        
        public event GetTwoFactorSupportedTypeCompletedEventHandler GetTwoFactorSupportedTypeCompleted;
        
        public event GetUserCompletedEventHandler GetUserCompleted;
        
        public event GetUserGroupInfosCompletedEventHandler GetUserGroupInfosCompleted;
        
        public event GetUserInfosCompletedEventHandler GetUserInfosCompleted;
        
        public event GetUserNamesCompletedEventHandler GetUserNamesCompleted;
        
        public event GetUsersCompletedEventHandler GetUsersCompleted;
        
        public event GetUsersLockedCompletedEventHandler GetUsersLockedCompleted;
        
        public event IsRemoteCommandSupportedCompletedEventHandler IsRemoteCommandSupportedCompleted;
        
        public event IsRepositoryEmptyCompletedEventHandler IsRepositoryEmptyCompleted;
        
        public event KeepAliveCompletedEventHandler KeepAliveCompleted;
        
        /// <summary>
        /// Login and Login2 have separate events, so a handler added to LoginCompleted receives
        /// nothing from a Login2 call, and the reverse holds too.
        /// </summary>
        public event LoginCompletedEventHandler LoginCompleted;
        
        public event Login2CompletedEventHandler Login2Completed;
        
        public event LogOutCompletedEventHandler LogOutCompleted;
        
        public event NoSessionNoAuthCompletedEventHandler NoSessionNoAuthCompleted;
        
        public event ResetPasswordCompletedEventHandler ResetPasswordCompleted;
        
        /// <summary>
        /// Every event here has its own delegate type, so a handler must match the signature of the
        /// event it is added to.
        /// </summary>
        public event SafeNetValidationCompletedEventHandler SafeNetValidationCompleted;
    }
}

#pragma warning restore 1591
