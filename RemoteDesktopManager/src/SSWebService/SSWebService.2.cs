using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.SSWebService
{
	/// <remarks/>
	public partial class SSWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
		
		/// <remarks/>
		public event FolderGetCompletedEventHandler FolderGetCompleted;
		
		/// <remarks/>
		public event FolderUpdateCompletedEventHandler FolderUpdateCompleted;

		/// <remarks/>
		public event FolderGetAllChildrenCompletedEventHandler FolderGetAllChildrenCompleted;

		/// <remarks/>
		public event FolderCreateCompletedEventHandler FolderCreateCompleted;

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
		
		/// <remarks/>
		public event SetCheckOutEnabledCompletedEventHandler SetCheckOutEnabledCompleted;
		
		/// <remarks/>
		public event ImportXMLCompletedEventHandler ImportXMLCompleted;
		
		/// <remarks/>
		public event GetSecretAuditCompletedEventHandler GetSecretAuditCompleted;
		
		/// <remarks/>
		public event AddDependencyCompletedEventHandler AddDependencyCompleted;

		/// <remarks/>
		public event RemoveDependencyCompletedEventHandler RemoveDependencyCompleted;

		/// <remarks/>
		public event GetDependenciesCompletedEventHandler GetDependenciesCompleted;
		
		/// <remarks/>
		public event GetAgentsCompletedEventHandler GetAgentsCompleted;
		
		/// <remarks/>
		public event AssignAgentCompletedEventHandler AssignAgentCompleted;
		
		/// <remarks/>
		public event CheckInCompletedEventHandler CheckInCompleted;
		
		/// <remarks/>
		public event AddSecretCustomAuditCompletedEventHandler AddSecretCustomAuditCompleted;
		
		/// <remarks/>
		public event UpdateSecretPermissionCompletedEventHandler UpdateSecretPermissionCompleted;
		
		/// <remarks/>
		public event CheckInByKeyCompletedEventHandler CheckInByKeyCompleted;
	}
}
