namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService {
using System.Diagnostics;
using System.Xml.Serialization;
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization.Configuration;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using Daldevel.RemoteDesktopManager.Business;
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.79.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="SSWinAuthWebServiceSoap", Namespace="urn:thesecretserver.com")]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(SqlScriptArgument[]))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(Dependency[]))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(GenericResult))]
	public partial class SSWinAuthWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecretAudit", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public GetSecretAuditResult GetSecretAudit(int secretId) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812284), new object[] {
                        secretId});
			return ((GetSecretAuditResult)(results[0]));
		}
		
		public void GetSecretAuditAsync(int secretId) {
			this.GetSecretAuditAsync(secretId, null);
		}
		
		public void GetSecretAuditAsync(int secretId, object userState) {
			if ((this.GetSecretAuditOperationCompleted == null)) {
				this.GetSecretAuditOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretAuditOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812284), new object[] {
                        secretId}, this.GetSecretAuditOperationCompleted, userState);
		}
		
		private void OnGetSecretAuditOperationCompleted(object arg) {
			if ((this.GetSecretAuditCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetSecretAuditCompleted(this, new GetSecretAuditCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/FolderGet", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public GetFolderResult FolderGet(int folderId) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(811862), new object[] {
                        folderId});
			return ((GetFolderResult)(results[0]));
		}
		
		public void FolderGetAsync(int folderId) {
			this.FolderGetAsync(folderId, null);
		}
		
		public void FolderGetAsync(int folderId, object userState) {
			if ((this.FolderGetOperationCompleted == null)) {
				this.FolderGetOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFolderGetOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(811862), new object[] {
                        folderId}, this.FolderGetOperationCompleted, userState);
		}
		
		private void OnFolderGetOperationCompleted(object arg) {
			if ((this.FolderGetCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.FolderGetCompleted(this, new FolderGetCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/FolderUpdate", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public WebServiceResult FolderUpdate(Folder modifiedFolder) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(811881), new object[] {
                        modifiedFolder});
			return ((WebServiceResult)(results[0]));
		}
		
		public void FolderUpdateAsync(Folder modifiedFolder) {
			this.FolderUpdateAsync(modifiedFolder, null);
		}
		
		public void FolderUpdateAsync(Folder modifiedFolder, object userState) {
			if ((this.FolderUpdateOperationCompleted == null)) {
				this.FolderUpdateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFolderUpdateOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(811881), new object[] {
                        modifiedFolder}, this.FolderUpdateOperationCompleted, userState);
		}
		
		private void OnFolderUpdateOperationCompleted(object arg) {
			if ((this.FolderUpdateCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.FolderUpdateCompleted(this, new FolderUpdateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/FolderGetAllChildren", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public GetFoldersResult FolderGetAllChildren(int parentFolderId) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(811906), new object[] {
                        parentFolderId});
			return ((GetFoldersResult)(results[0]));
		}
		
		public void FolderGetAllChildrenAsync(int parentFolderId) {
			this.FolderGetAllChildrenAsync(parentFolderId, null);
		}
		
		public void FolderGetAllChildrenAsync(int parentFolderId, object userState) {
			if ((this.FolderGetAllChildrenOperationCompleted == null)) {
				this.FolderGetAllChildrenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFolderGetAllChildrenOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(811906), new object[] {
                        parentFolderId}, this.FolderGetAllChildrenOperationCompleted, userState);
		}
		
		private void OnFolderGetAllChildrenOperationCompleted(object arg) {
			if ((this.FolderGetAllChildrenCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.FolderGetAllChildrenCompleted(this, new FolderGetAllChildrenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchFolders", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public SearchFolderResult SearchFolders(string folderName) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(811972), new object[] {
                        folderName});
			return ((SearchFolderResult)(results[0]));
		}
		
		public void SearchFoldersAsync(string folderName) {
			this.SearchFoldersAsync(folderName, null);
		}
		
		public void SearchFoldersAsync(string folderName, object userState) {
			if ((this.SearchFoldersOperationCompleted == null)) {
				this.SearchFoldersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchFoldersOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(811972), new object[] {
                        folderName}, this.SearchFoldersOperationCompleted, userState);
		}
		
		private void OnSearchFoldersOperationCompleted(object arg) {
			if ((this.SearchFoldersCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.SearchFoldersCompleted(this, new SearchFoldersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/RemoveDependency", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public WebServiceResult RemoveDependency(int dependencyId, int secretId) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812340), new object[] {
                        dependencyId,
                        secretId});
			return ((WebServiceResult)(results[0]));
		}
		
		public void RemoveDependencyAsync(int dependencyId, int secretId) {
			this.RemoveDependencyAsync(dependencyId, secretId, null);
		}
		
		public void RemoveDependencyAsync(int dependencyId, int secretId, object userState) {
			if ((this.RemoveDependencyOperationCompleted == null)) {
				this.RemoveDependencyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRemoveDependencyOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812340), new object[] {
                        dependencyId,
                        secretId}, this.RemoveDependencyOperationCompleted, userState);
		}
		
		private void OnRemoveDependencyOperationCompleted(object arg) {
			if ((this.RemoveDependencyCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.RemoveDependencyCompleted(this, new RemoveDependencyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetDependencies", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public GetDependenciesResult GetDependencies(int secretId) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812373), new object[] {
                        secretId});
			return ((GetDependenciesResult)(results[0]));
		}
		
		public void GetDependenciesAsync(int secretId) {
			this.GetDependenciesAsync(secretId, null);
		}
		
		public void GetDependenciesAsync(int secretId, object userState) {
			if ((this.GetDependenciesOperationCompleted == null)) {
				this.GetDependenciesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDependenciesOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812373), new object[] {
                        secretId}, this.GetDependenciesOperationCompleted, userState);
		}
		
		private void OnGetDependenciesOperationCompleted(object arg) {
			if ((this.GetDependenciesCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetDependenciesCompleted(this, new GetDependenciesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AddDependency", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public WebServiceResult AddDependency(Dependency dependency) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812313), new object[] {
                        dependency});
			return ((WebServiceResult)(results[0]));
		}
		
		public void AddDependencyAsync(Dependency dependency) {
			this.AddDependencyAsync(dependency, null);
		}
		
		public void AddDependencyAsync(Dependency dependency, object userState) {
			if ((this.AddDependencyOperationCompleted == null)) {
				this.AddDependencyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddDependencyOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812313), new object[] {
                        dependency}, this.AddDependencyOperationCompleted, userState);
		}
		
		private void OnAddDependencyOperationCompleted(object arg) {
			if ((this.AddDependencyCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.AddDependencyCompleted(this, new AddDependencyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/DownloadFileAttachment", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public FileDownloadResult DownloadFileAttachment(string token, int secretId) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(811999), new object[] {
                        token,
                        secretId});
			return ((FileDownloadResult)(results[0]));
		}
		
		public void DownloadFileAttachmentAsync(string token, int secretId) {
			this.DownloadFileAttachmentAsync(token, secretId, null);
		}
		
		public void DownloadFileAttachmentAsync(string token, int secretId, object userState) {
			if ((this.DownloadFileAttachmentOperationCompleted == null)) {
				this.DownloadFileAttachmentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDownloadFileAttachmentOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(811999), new object[] {
                        token,
                        secretId}, this.DownloadFileAttachmentOperationCompleted, userState);
		}
		
		private void OnDownloadFileAttachmentOperationCompleted(object arg) {
			if ((this.DownloadFileAttachmentCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.DownloadFileAttachmentCompleted(this, new DownloadFileAttachmentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/DownloadFileAttachmentByItemId", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public FileDownloadResult DownloadFileAttachmentByItemId(string token, int secretId, int secretItemId) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812044), new object[] {
                        token,
                        secretId,
                        secretItemId});
			return ((FileDownloadResult)(results[0]));
		}
		
		public void DownloadFileAttachmentByItemIdAsync(string token, int secretId, int secretItemId) {
			this.DownloadFileAttachmentByItemIdAsync(token, secretId, secretItemId, null);
		}
		
		public void DownloadFileAttachmentByItemIdAsync(string token, int secretId, int secretItemId, object userState) {
			if ((this.DownloadFileAttachmentByItemIdOperationCompleted == null)) {
				this.DownloadFileAttachmentByItemIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDownloadFileAttachmentByItemIdOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812044), new object[] {
                        token,
                        secretId,
                        secretItemId}, this.DownloadFileAttachmentByItemIdOperationCompleted, userState);
		}
		
		private void OnDownloadFileAttachmentByItemIdOperationCompleted(object arg) {
			if ((this.DownloadFileAttachmentByItemIdCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.DownloadFileAttachmentByItemIdCompleted(this, new DownloadFileAttachmentByItemIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/UploadFileAttachment", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public WebServiceResult UploadFileAttachment(string token, int secretId, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] fileData, string fileName) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812105), new object[] {
                        token,
                        secretId,
                        fileData,
                        fileName});
			return ((WebServiceResult)(results[0]));
		}
		
		public void UploadFileAttachmentAsync(string token, int secretId, byte[] fileData, string fileName) {
			this.UploadFileAttachmentAsync(token, secretId, fileData, fileName, null);
		}
		
		public void UploadFileAttachmentAsync(string token, int secretId, byte[] fileData, string fileName, object userState) {
			if ((this.UploadFileAttachmentOperationCompleted == null)) {
				this.UploadFileAttachmentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUploadFileAttachmentOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812105), new object[] {
                        token,
                        secretId,
                        fileData,
                        fileName}, this.UploadFileAttachmentOperationCompleted, userState);
		}
		
		private void OnUploadFileAttachmentOperationCompleted(object arg) {
			if ((this.UploadFileAttachmentCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.UploadFileAttachmentCompleted(this, new UploadFileAttachmentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/UploadFileAttachmentByItemId", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public WebServiceResult UploadFileAttachmentByItemId(string token, int secretId, int secretItemId, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] fileData, string fileName) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812146), new object[] {
                        token,
                        secretId,
                        secretItemId,
                        fileData,
                        fileName});
			return ((WebServiceResult)(results[0]));
		}
		
		public void UploadFileAttachmentByItemIdAsync(string token, int secretId, int secretItemId, byte[] fileData, string fileName) {
			this.UploadFileAttachmentByItemIdAsync(token, secretId, secretItemId, fileData, fileName, null);
		}
		
		public void UploadFileAttachmentByItemIdAsync(string token, int secretId, int secretItemId, byte[] fileData, string fileName, object userState) {
			if ((this.UploadFileAttachmentByItemIdOperationCompleted == null)) {
				this.UploadFileAttachmentByItemIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUploadFileAttachmentByItemIdOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812146), new object[] {
                        token,
                        secretId,
                        secretItemId,
                        fileData,
                        fileName}, this.UploadFileAttachmentByItemIdOperationCompleted, userState);
		}
		
		private void OnUploadFileAttachmentByItemIdOperationCompleted(object arg) {
			if ((this.UploadFileAttachmentByItemIdCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.UploadFileAttachmentByItemIdCompleted(this, new UploadFileAttachmentByItemIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/ImportXML", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public WebServiceResult ImportXML(string xml) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812265), new object[] {
                        xml});
			return ((WebServiceResult)(results[0]));
		}
		
		public void ImportXMLAsync(string xml) {
			this.ImportXMLAsync(xml, null);
		}
		
		public void ImportXMLAsync(string xml, object userState) {
			if ((this.ImportXMLOperationCompleted == null)) {
				this.ImportXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnImportXMLOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812265), new object[] {
                        xml}, this.ImportXMLOperationCompleted, userState);
		}
		
		private void OnImportXMLOperationCompleted(object arg) {
			if ((this.ImportXMLCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.ImportXMLCompleted(this, new ImportXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SetCheckOutEnabled", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public WebServiceResult SetCheckOutEnabled(int secretId, bool setCheckOut, bool setPasswordChangeOnCheckIn, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> checkOutInterval) {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812228), new object[] {
                        secretId,
                        setCheckOut,
                        setPasswordChangeOnCheckIn,
                        checkOutInterval});
			return ((WebServiceResult)(results[0]));
		}
		
		public void SetCheckOutEnabledAsync(int secretId, bool setCheckOut, bool setPasswordChangeOnCheckIn, System.Nullable<int> checkOutInterval) {
			this.SetCheckOutEnabledAsync(secretId, setCheckOut, setPasswordChangeOnCheckIn, checkOutInterval, null);
		}
		
		public void SetCheckOutEnabledAsync(int secretId, bool setCheckOut, bool setPasswordChangeOnCheckIn, System.Nullable<int> checkOutInterval, object userState) {
			if ((this.SetCheckOutEnabledOperationCompleted == null)) {
				this.SetCheckOutEnabledOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetCheckOutEnabledOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812228), new object[] {
                        secretId,
                        setCheckOut,
                        setPasswordChangeOnCheckIn,
                        checkOutInterval}, this.SetCheckOutEnabledOperationCompleted, userState);
		}
		
		private void OnSetCheckOutEnabledOperationCompleted(object arg) {
			if ((this.SetCheckOutEnabledCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.SetCheckOutEnabledCompleted(this, new SetCheckOutEnabledCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetAgents", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public GetAgentsResult GetAgents() {
			object[] results = this.Invoke(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812404), new object[0]);
			return ((GetAgentsResult)(results[0]));
		}
		
		public void GetAgentsAsync() {
			this.GetAgentsAsync(null);
		}
		
		public void GetAgentsAsync(object userState) {
			if ((this.GetAgentsOperationCompleted == null)) {
				this.GetAgentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAgentsOperationCompleted);
			}
			this.InvokeAsync(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(812404), new object[0], this.GetAgentsOperationCompleted, userState);
		}
	}
}
