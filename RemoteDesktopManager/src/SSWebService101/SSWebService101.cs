namespace Daldevel.RemoteDesktopManager.SSWebService101 {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UserScript[]))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FolderExtendedResultBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SqlScriptArgument2[]))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GenericResult))]
    public partial class SSWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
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
        
        /// <remarks/>
        public event FolderGetCompletedEventHandler FolderGetCompleted;
        
        /// <remarks/>
        public event FolderUpdateCompletedEventHandler FolderUpdateCompleted;

        /// <remarks/>
        public event FolderGetAllChildrenCompletedEventHandler FolderGetAllChildrenCompleted;
        
        /// <remarks/>
        public event FolderCreateCompletedEventHandler FolderCreateCompleted;
        
        /// <remarks/>
        public event FolderExtendedCreateCompletedEventHandler FolderExtendedCreateCompleted;

        /// <remarks/>
        public event FolderExtendedGetCompletedEventHandler FolderExtendedGetCompleted;
        
        /// <remarks/>
        public event FolderExtendedUpdateCompletedEventHandler FolderExtendedUpdateCompleted;

        /// <remarks/>
        public event FolderExtendedGetNewCompletedEventHandler FolderExtendedGetNewCompleted;

        /// <remarks/>
        public event SearchFoldersCompletedEventHandler SearchFoldersCompleted;
        
        /// <remarks/>
        public event DownloadFileAttachmentCompletedEventHandler DownloadFileAttachmentCompleted;

        /// <remarks/>
        public event DownloadFileAttachmentByItemIdCompletedEventHandler DownloadFileAttachmentByItemIdCompleted;

        /// <remarks/>
        public event UploadFileAttachmentCompletedEventHandler UploadFileAttachmentCompleted;

        /// <remarks/>
        public event UploadFileAttachmentByItemIdCompletedEventHandler UploadFileAttachmentByItemIdCompleted;
        
        /// <remarks/>
        public event ExpireSecretCompletedEventHandler ExpireSecretCompleted;
    }
}
