using System;
using System.Diagnostics;
using System.Web.Services;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.SSWebService90
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class RequestApprovalResult : GenericResult
    {
        private ApprovalInfo approvalInfoField;

        public RequestApprovalResult()
        {
        }

        public ApprovalInfo ApprovalInfo
        {
            get
            {
                return approvalInfoField;
            }
            set
            {
                approvalInfoField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class ApprovalInfo
    {
        private SecretAccessRequestStatus statusField;

        private string responderField;

        private System.DateTime responseDateField;

        private string responseCommentField;

        private System.Nullable<System.DateTime> expirationDateField;

        public ApprovalInfo()
        {
        }

        public SecretAccessRequestStatus Status
        {
            get
            {
                return statusField;
            }
            set
            {
                statusField = value;
            }
        }

        public string Responder
        {
            get
            {
                return responderField;
            }
            set
            {
                responderField = value;
            }
        }

        public System.DateTime ResponseDate
        {
            get
            {
                return responseDateField;
            }
            set
            {
                responseDateField = value;
            }
        }

        public string ResponseComment
        {
            get
            {
                return responseCommentField;
            }
            set
            {
                responseCommentField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<System.DateTime> ExpirationDate
        {
            get
            {
                return expirationDateField;
            }
            set
            {
                expirationDateField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class SecretItemHistoryWebServiceResult
    {
        private int secretItemHistoryIdField;

        private int userIdField;

        private int secretItemIdField;

        private int secretIdField;

        private System.DateTime dateField;

        private string itemValueNewField;

        private string itemValueNew2Field;

        public SecretItemHistoryWebServiceResult()
        {
        }

        public int SecretItemHistoryId
        {
            get
            {
                return secretItemHistoryIdField;
            }
            set
            {
                secretItemHistoryIdField = value;
            }
        }

        public int UserId
        {
            get
            {
                return userIdField;
            }
            set
            {
                userIdField = value;
            }
        }

        public int SecretItemId
        {
            get
            {
                return secretItemIdField;
            }
            set
            {
                secretItemIdField = value;
            }
        }

        public int SecretId
        {
            get
            {
                return secretIdField;
            }
            set
            {
                secretIdField = value;
            }
        }

        public System.DateTime Date
        {
            get
            {
                return dateField;
            }
            set
            {
                dateField = value;
            }
        }

        public string ItemValueNew
        {
            get
            {
                return itemValueNewField;
            }
            set
            {
                itemValueNewField = value;
            }
        }

        public string ItemValueNew2
        {
            get
            {
                return itemValueNew2Field;
            }
            set
            {
                itemValueNew2Field = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class SecretItemHistoryResult
    {
        private string[] errorsField;

        private bool successField;

        private SecretItemHistoryWebServiceResult[] secretItemHistoriesField;

        public SecretItemHistoryResult()
        {
        }

        public string[] Errors
        {
            get
            {
                return errorsField;
            }
            set
            {
                errorsField = value;
            }
        }

        public bool Success
        {
            get
            {
                return successField;
            }
            set
            {
                successField = value;
            }
        }

        public SecretItemHistoryWebServiceResult[] SecretItemHistories
        {
            get
            {
                return secretItemHistoriesField;
            }
            set
            {
                secretItemHistoriesField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class UpdateUserResult
    {
        private User userField;

        private string[] errorsField;

        public UpdateUserResult()
        {
        }

        public User User
        {
            get
            {
                return userField;
            }
            set
            {
                userField = value;
            }
        }

        public string[] Errors
        {
            get
            {
                return errorsField;
            }
            set
            {
                errorsField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class User
    {
        private System.Nullable<int> idField;

        private string userNameField;

        private string displayNameField;

        private System.Nullable<int> domainIdField;

        private bool isApplicationAccountField;

        private bool radiusTwoFactorField;

        private bool emailTwoFactorField;

        private string radiusUserNameField;

        private string emailAddressField;

        private string passwordField;

        private bool enabledField;

        private bool duoTwoFactorField;

        private bool oATHTwoFactorField;

        public User()
        {
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<int> Id
        {
            get
            {
                return idField;
            }
            set
            {
                idField = value;
            }
        }

        public string UserName
        {
            get
            {
                return userNameField;
            }
            set
            {
                userNameField = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return displayNameField;
            }
            set
            {
                displayNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<int> DomainId
        {
            get
            {
                return domainIdField;
            }
            set
            {
                domainIdField = value;
            }
        }

        public bool IsApplicationAccount
        {
            get
            {
                return isApplicationAccountField;
            }
            set
            {
                isApplicationAccountField = value;
            }
        }

        public bool RadiusTwoFactor
        {
            get
            {
                return radiusTwoFactorField;
            }
            set
            {
                radiusTwoFactorField = value;
            }
        }

        public bool EmailTwoFactor
        {
            get
            {
                return emailTwoFactorField;
            }
            set
            {
                emailTwoFactorField = value;
            }
        }

        public string RadiusUserName
        {
            get
            {
                return radiusUserNameField;
            }
            set
            {
                radiusUserNameField = value;
            }
        }

        public string EmailAddress
        {
            get
            {
                return emailAddressField;
            }
            set
            {
                emailAddressField = value;
            }
        }

        public string Password
        {
            get
            {
                return passwordField;
            }
            set
            {
                passwordField = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return enabledField;
            }
            set
            {
                enabledField = value;
            }
        }

        public bool DuoTwoFactor
        {
            get
            {
                return duoTwoFactorField;
            }
            set
            {
                duoTwoFactorField = value;
            }
        }

        public bool OATHTwoFactor
        {
            get
            {
                return oATHTwoFactorField;
            }
            set
            {
                oATHTwoFactorField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class GetUserResult
    {
        private User userField;

        private string[] errorsField;

        public GetUserResult()
        {
        }

        public User User
        {
            get
            {
                return userField;
            }
            set
            {
                userField = value;
            }
        }

        public string[] Errors
        {
            get
            {
                return errorsField;
            }
            set
            {
                errorsField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class GetUsersResult
    {
        private User[] usersField;

        private string[] errorsField;

        public GetUsersResult()
        {
        }

        public User[] Users
        {
            get
            {
                return usersField;
            }
            set
            {
                usersField = value;
            }
        }

        public string[] Errors
        {
            get
            {
                return errorsField;
            }
            set
            {
                errorsField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class Group
    {
        private int idField;

        private string nameField;

        private int domainIdField;

        private string domainNameField;

        public Group()
        {
        }

        public int Id
        {
            get
            {
                return idField;
            }
            set
            {
                idField = value;
            }
        }

        public string Name
        {
            get
            {
                return nameField;
            }
            set
            {
                nameField = value;
            }
        }

        public int DomainId
        {
            get
            {
                return domainIdField;
            }
            set
            {
                domainIdField = value;
            }
        }

        public string DomainName
        {
            get
            {
                return domainNameField;
            }
            set
            {
                domainNameField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class GetAllGroupsResult
    {
        private string[] errorsField;

        private Group[] groupsField;

        public GetAllGroupsResult()
        {
        }

        public string[] Errors
        {
            get
            {
                return errorsField;
            }
            set
            {
                errorsField = value;
            }
        }

        public Group[] Groups
        {
            get
            {
                return groupsField;
            }
            set
            {
                groupsField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class UserInfoResult
    {
        private string[] errorsField;

        private string displayNameField;

        private string userNameField;

        private string knownAsField;

        private int userIdField;

        private int domainIdField;

        private string domainNameField;

        public UserInfoResult()
        {
        }

        public string[] Errors
        {
            get
            {
                return errorsField;
            }
            set
            {
                errorsField = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return displayNameField;
            }
            set
            {
                displayNameField = value;
            }
        }

        public string UserName
        {
            get
            {
                return userNameField;
            }
            set
            {
                userNameField = value;
            }
        }

        public string KnownAs
        {
            get
            {
                return knownAsField;
            }
            set
            {
                knownAsField = value;
            }
        }

        public int UserId
        {
            get
            {
                return userIdField;
            }
            set
            {
                userIdField = value;
            }
        }

        public int DomainId
        {
            get
            {
                return domainIdField;
            }
            set
            {
                domainIdField = value;
            }
        }

        public string DomainName
        {
            get
            {
                return domainNameField;
            }
            set
            {
                domainNameField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class RemoteAgent
    {
        private int idField;

        private string displayNameField;

        private string nameField;

        public RemoteAgent()
        {
        }

        public int Id
        {
            get
            {
                return idField;
            }
            set
            {
                idField = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return displayNameField;
            }
            set
            {
                displayNameField = value;
            }
        }

        public string Name
        {
            get
            {
                return nameField;
            }
            set
            {
                nameField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class GetAgentsResult
    {
        private RemoteAgent[] remoteAgentsField;

        private string[] errorsField;

        private bool successField;

        public GetAgentsResult()
        {
        }

        public RemoteAgent[] RemoteAgents
        {
            get
            {
                return remoteAgentsField;
            }
            set
            {
                remoteAgentsField = value;
            }
        }

        public string[] Errors
        {
            get
            {
                return errorsField;
            }
            set
            {
                errorsField = value;
            }
        }

        public bool Success
        {
            get
            {
                return successField;
            }
            set
            {
                successField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class GetDependenciesResult
    {
        private Dependency[] dependenciesField;

        private string[] errorsField;

        private bool successField;

        public GetDependenciesResult()
        {
        }

        public Dependency[] Dependencies
        {
            get
            {
                return dependenciesField;
            }
            set
            {
                dependenciesField = value;
            }
        }

        public string[] Errors
        {
            get
            {
                return errorsField;
            }
            set
            {
                errorsField = value;
            }
        }

        public bool Success
        {
            get
            {
                return successField;
            }
            set
            {
                successField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class Dependency
    {
        private int secretIdField;

        private int secretDependencyTypeIdField;

        private string machineNameField;

        private string serviceNameField;

        private int privilegedAccountSecretIdField;

        private bool activeField;

        private bool restartOnPasswordChangeField;

        private int waitBeforeSecondsField;

        private AdditionalDependencyInfoJson additionalInfoField;

        private string descriptionField;

        private int scriptIdField;

        private int secretDependencyIdField;

        public Dependency()
        {
        }

        public int SecretId
        {
            get
            {
                return secretIdField;
            }
            set
            {
                secretIdField = value;
            }
        }

        public int SecretDependencyTypeId
        {
            get
            {
                return secretDependencyTypeIdField;
            }
            set
            {
                secretDependencyTypeIdField = value;
            }
        }

        public string MachineName
        {
            get
            {
                return machineNameField;
            }
            set
            {
                machineNameField = value;
            }
        }

        public string ServiceName
        {
            get
            {
                return serviceNameField;
            }
            set
            {
                serviceNameField = value;
            }
        }

        public int PrivilegedAccountSecretId
        {
            get
            {
                return privilegedAccountSecretIdField;
            }
            set
            {
                privilegedAccountSecretIdField = value;
            }
        }

        public bool Active
        {
            get
            {
                return activeField;
            }
            set
            {
                activeField = value;
            }
        }

        public bool RestartOnPasswordChange
        {
            get
            {
                return restartOnPasswordChangeField;
            }
            set
            {
                restartOnPasswordChangeField = value;
            }
        }

        public int WaitBeforeSeconds
        {
            get
            {
                return waitBeforeSecondsField;
            }
            set
            {
                waitBeforeSecondsField = value;
            }
        }

        public AdditionalDependencyInfoJson AdditionalInfo
        {
            get
            {
                return additionalInfoField;
            }
            set
            {
                additionalInfoField = value;
            }
        }

        public string Description
        {
            get
            {
                return descriptionField;
            }
            set
            {
                descriptionField = value;
            }
        }

        public int ScriptId
        {
            get
            {
                return scriptIdField;
            }
            set
            {
                scriptIdField = value;
            }
        }

        public int SecretDependencyId
        {
            get
            {
                return secretDependencyIdField;
            }
            set
            {
                secretDependencyIdField = value;
            }
        }
    }

    /// <summary>
    /// Base of the results that carry only the server's error messages.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RequestApprovalResult))]
    public partial class GenericResult
    {
        public string[] Errors { get; set; }
    }

    /// <summary>
    /// A dependency's extra settings as the server sends them; nothing reads its content.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public partial class AdditionalDependencyInfoJson
    {
    }
}
