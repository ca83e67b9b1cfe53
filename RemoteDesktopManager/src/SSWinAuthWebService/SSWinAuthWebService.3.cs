using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService
{
    using System.Xml.Serialization;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.79.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlInclude(typeof(SqlScriptArgument[]))]
    [System.Xml.Serialization.XmlInclude(typeof(Dependency[]))]
    [System.Xml.Serialization.XmlInclude(typeof(GenericResult))]
    [System.Web.Services.WebServiceBindingAttribute(Name = "SSWinAuthWebServiceSoap", Namespace = "urn:thesecretserver.com")]
    public partial class SSWinAuthWebService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {

        public event FolderUpdateCompletedEventHandler FolderUpdateCompleted;

        public event FolderGetAllChildrenCompletedEventHandler FolderGetAllChildrenCompleted;

        public event SearchFoldersCompletedEventHandler SearchFoldersCompleted;

        public event RemoveDependencyCompletedEventHandler RemoveDependencyCompleted;

        public event GetDependenciesCompletedEventHandler GetDependenciesCompleted;

        public event AddDependencyCompletedEventHandler AddDependencyCompleted;

        public event DownloadFileAttachmentCompletedEventHandler DownloadFileAttachmentCompleted;

        public event DownloadFileAttachmentByItemIdCompletedEventHandler DownloadFileAttachmentByItemIdCompleted;

        public event UploadFileAttachmentCompletedEventHandler UploadFileAttachmentCompleted;

        public event UploadFileAttachmentByItemIdCompletedEventHandler UploadFileAttachmentByItemIdCompleted;

        public event ImportXMLCompletedEventHandler ImportXMLCompleted;

        public event SetCheckOutEnabledCompletedEventHandler SetCheckOutEnabledCompleted;

        public event GetAgentsCompletedEventHandler GetAgentsCompleted;

        public event AssignAgentCompletedEventHandler AssignAgentCompleted;

        public event AddSecretCustomAuditCompletedEventHandler AddSecretCustomAuditCompleted;

        public event UpdateSecretPermissionCompletedEventHandler UpdateSecretPermissionCompleted;

        public event CheckInByKeyCompletedEventHandler CheckInByKeyCompleted;

        public event WhoAmICompletedEventHandler WhoAmICompleted;

        public event GetAllGroupsCompletedEventHandler GetAllGroupsCompleted;

        public event AssignUserToGroupCompletedEventHandler AssignUserToGroupCompleted;

        public event GetSSHLoginCredentialsCompletedEventHandler GetSSHLoginCredentialsCompleted;

        public event GetSSHLoginCredentialsWithMachineCompletedEventHandler GetSSHLoginCredentialsWithMachineCompleted;
    }
}
