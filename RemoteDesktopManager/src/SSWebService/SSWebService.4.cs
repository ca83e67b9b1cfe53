namespace Daldevel.RemoteDesktopManager.SSWebService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.79.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SqlScriptArgument[]))]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GenericResult))]
    [System.Web.Services.WebServiceBindingAttribute(Name="SSWebServiceSoap", Namespace="urn:thesecretserver.com")]
    public partial class SSWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SetCheckOutEnabled", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult SetCheckOutEnabled(string token, int secretId, bool setCheckOut, bool setPasswordChangeOnCheckIn, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> checkOutInterval) {
            object[] results = this.Invoke("SetCheckOutEnabled", new object[] {
                        token,
                        secretId,
                        setCheckOut,
                        setPasswordChangeOnCheckIn,
                        checkOutInterval});
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void SetCheckOutEnabledAsync(string token, int secretId, bool setCheckOut, bool setPasswordChangeOnCheckIn, System.Nullable<int> checkOutInterval) {
            this.SetCheckOutEnabledAsync(token, secretId, setCheckOut, setPasswordChangeOnCheckIn, checkOutInterval, null);
        }
        
        /// <remarks/>
        public void SetCheckOutEnabledAsync(string token, int secretId, bool setCheckOut, bool setPasswordChangeOnCheckIn, System.Nullable<int> checkOutInterval, object userState) {
            if ((this.SetCheckOutEnabledOperationCompleted == null)) {
                this.SetCheckOutEnabledOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetCheckOutEnabledOperationCompleted);
            }
            this.InvokeAsync("SetCheckOutEnabled", new object[] {
                        token,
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
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/ImportXML", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult ImportXML(string token, string xml) {
            object[] results = this.Invoke("ImportXML", new object[] {
                        token,
                        xml});
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void ImportXMLAsync(string token, string xml) {
            this.ImportXMLAsync(token, xml, null);
        }
        
        /// <remarks/>
        public void ImportXMLAsync(string token, string xml, object userState) {
            if ((this.ImportXMLOperationCompleted == null)) {
                this.ImportXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnImportXMLOperationCompleted);
            }
            this.InvokeAsync("ImportXML", new object[] {
                        token,
                        xml}, this.ImportXMLOperationCompleted, userState);
        }
        
        private void OnImportXMLOperationCompleted(object arg) {
            if ((this.ImportXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ImportXMLCompleted(this, new ImportXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecretAudit", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetSecretAuditResult GetSecretAudit(string token, int secretId) {
            object[] results = this.Invoke("GetSecretAudit", new object[] {
                        token,
                        secretId});
            return ((GetSecretAuditResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetSecretAuditAsync(string token, int secretId) {
            this.GetSecretAuditAsync(token, secretId, null);
        }
        
        /// <remarks/>
        public void GetSecretAuditAsync(string token, int secretId, object userState) {
            if ((this.GetSecretAuditOperationCompleted == null)) {
                this.GetSecretAuditOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretAuditOperationCompleted);
            }
            this.InvokeAsync("GetSecretAudit", new object[] {
                        token,
                        secretId}, this.GetSecretAuditOperationCompleted, userState);
        }
        
        private void OnGetSecretAuditOperationCompleted(object arg) {
            if ((this.GetSecretAuditCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSecretAuditCompleted(this, new GetSecretAuditCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AddDependency", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult AddDependency(string token, Dependency dependency) {
            object[] results = this.Invoke("AddDependency", new object[] {
                        token,
                        dependency});
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void AddDependencyAsync(string token, Dependency dependency) {
            this.AddDependencyAsync(token, dependency, null);
        }
        
        /// <remarks/>
        public void AddDependencyAsync(string token, Dependency dependency, object userState) {
            if ((this.AddDependencyOperationCompleted == null)) {
                this.AddDependencyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddDependencyOperationCompleted);
            }
            this.InvokeAsync("AddDependency", new object[] {
                        token,
                        dependency}, this.AddDependencyOperationCompleted, userState);
        }
        
        private void OnAddDependencyOperationCompleted(object arg) {
            if ((this.AddDependencyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddDependencyCompleted(this, new AddDependencyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/RemoveDependency", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult RemoveDependency(string token, int dependencyId, int secretId) {
            object[] results = this.Invoke("RemoveDependency", new object[] {
                        token,
                        dependencyId,
                        secretId});
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void RemoveDependencyAsync(string token, int dependencyId, int secretId) {
            this.RemoveDependencyAsync(token, dependencyId, secretId, null);
        }
        
        /// <remarks/>
        public void RemoveDependencyAsync(string token, int dependencyId, int secretId, object userState) {
            if ((this.RemoveDependencyOperationCompleted == null)) {
                this.RemoveDependencyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRemoveDependencyOperationCompleted);
            }
            this.InvokeAsync("RemoveDependency", new object[] {
                        token,
                        dependencyId,
                        secretId}, this.RemoveDependencyOperationCompleted, userState);
        }
        
        private void OnRemoveDependencyOperationCompleted(object arg) {
            if ((this.RemoveDependencyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RemoveDependencyCompleted(this, new RemoveDependencyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetDependencies", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetDependenciesResult GetDependencies(string token, int secretId) {
            object[] results = this.Invoke("GetDependencies", new object[] {
                        token,
                        secretId});
            return ((GetDependenciesResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetDependenciesAsync(string token, int secretId) {
            this.GetDependenciesAsync(token, secretId, null);
        }
        
        /// <remarks/>
        public void GetDependenciesAsync(string token, int secretId, object userState) {
            if ((this.GetDependenciesOperationCompleted == null)) {
                this.GetDependenciesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDependenciesOperationCompleted);
            }
            this.InvokeAsync("GetDependencies", new object[] {
                        token,
                        secretId}, this.GetDependenciesOperationCompleted, userState);
        }
        
        private void OnGetDependenciesOperationCompleted(object arg) {
            if ((this.GetDependenciesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDependenciesCompleted(this, new GetDependenciesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetAgents", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetAgentsResult GetAgents(string token) {
            object[] results = this.Invoke("GetAgents", new object[] {
                        token});
            return ((GetAgentsResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetAgentsAsync(string token) {
            this.GetAgentsAsync(token, null);
        }
        
        /// <remarks/>
        public void GetAgentsAsync(string token, object userState) {
            if ((this.GetAgentsOperationCompleted == null)) {
                this.GetAgentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAgentsOperationCompleted);
            }
            this.InvokeAsync("GetAgents", new object[] {
                        token}, this.GetAgentsOperationCompleted, userState);
        }
        
        private void OnGetAgentsOperationCompleted(object arg) {
            if ((this.GetAgentsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAgentsCompleted(this, new GetAgentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AssignAgent", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult AssignAgent(string token, int secretId, int agentId) {
            object[] results = this.Invoke("AssignAgent", new object[] {
                        token,
                        secretId,
                        agentId});
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void AssignAgentAsync(string token, int secretId, int agentId) {
            this.AssignAgentAsync(token, secretId, agentId, null);
        }
        
        /// <remarks/>
        public void AssignAgentAsync(string token, int secretId, int agentId, object userState) {
            if ((this.AssignAgentOperationCompleted == null)) {
                this.AssignAgentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAssignAgentOperationCompleted);
            }
            this.InvokeAsync("AssignAgent", new object[] {
                        token,
                        secretId,
                        agentId}, this.AssignAgentOperationCompleted, userState);
        }
        
        private void OnAssignAgentOperationCompleted(object arg) {
            if ((this.AssignAgentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AssignAgentCompleted(this, new AssignAgentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/CheckIn", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult CheckIn(string token, int secretId) {
            object[] results = this.Invoke("CheckIn", new object[] {
                        token,
                        secretId});
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void CheckInAsync(string token, int secretId) {
            this.CheckInAsync(token, secretId, null);
        }
        
        /// <remarks/>
        public void CheckInAsync(string token, int secretId, object userState) {
            if ((this.CheckInOperationCompleted == null)) {
                this.CheckInOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckInOperationCompleted);
            }
            this.InvokeAsync("CheckIn", new object[] {
                        token,
                        secretId}, this.CheckInOperationCompleted, userState);
        }
        
        private void OnCheckInOperationCompleted(object arg) {
            if ((this.CheckInCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckInCompleted(this, new CheckInCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AddSecretCustomAudit", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult AddSecretCustomAudit(string token, int secretId, string notes, string ipAddress, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> referenceId, string ticketNumber, int userId) {
            object[] results = this.Invoke("AddSecretCustomAudit", new object[] {
                        token,
                        secretId,
                        notes,
                        ipAddress,
                        referenceId,
                        ticketNumber,
                        userId});
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void AddSecretCustomAuditAsync(string token, int secretId, string notes, string ipAddress, System.Nullable<int> referenceId, string ticketNumber, int userId) {
            this.AddSecretCustomAuditAsync(token, secretId, notes, ipAddress, referenceId, ticketNumber, userId, null);
        }
        
        /// <remarks/>
        public void AddSecretCustomAuditAsync(string token, int secretId, string notes, string ipAddress, System.Nullable<int> referenceId, string ticketNumber, int userId, object userState) {
            if ((this.AddSecretCustomAuditOperationCompleted == null)) {
                this.AddSecretCustomAuditOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddSecretCustomAuditOperationCompleted);
            }
            this.InvokeAsync("AddSecretCustomAudit", new object[] {
                        token,
                        secretId,
                        notes,
                        ipAddress,
                        referenceId,
                        ticketNumber,
                        userId}, this.AddSecretCustomAuditOperationCompleted, userState);
        }
        
        private void OnAddSecretCustomAuditOperationCompleted(object arg) {
            if ((this.AddSecretCustomAuditCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddSecretCustomAuditCompleted(this, new AddSecretCustomAuditCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/UpdateSecretPermission", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult UpdateSecretPermission(string token, int secretId, GroupOrUserRecord groupOrUserRecord, bool view, bool edit, bool owner) {
            object[] results = this.Invoke("UpdateSecretPermission", new object[] {
                        token,
                        secretId,
                        groupOrUserRecord,
                        view,
                        edit,
                        owner});
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateSecretPermissionAsync(string token, int secretId, GroupOrUserRecord groupOrUserRecord, bool view, bool edit, bool owner) {
            this.UpdateSecretPermissionAsync(token, secretId, groupOrUserRecord, view, edit, owner, null);
        }
        
        /// <remarks/>
        public void UpdateSecretPermissionAsync(string token, int secretId, GroupOrUserRecord groupOrUserRecord, bool view, bool edit, bool owner, object userState) {
            if ((this.UpdateSecretPermissionOperationCompleted == null)) {
                this.UpdateSecretPermissionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateSecretPermissionOperationCompleted);
            }
            this.InvokeAsync("UpdateSecretPermission", new object[] {
                        token,
                        secretId,
                        groupOrUserRecord,
                        view,
                        edit,
                        owner}, this.UpdateSecretPermissionOperationCompleted, userState);
        }
        
        private void OnUpdateSecretPermissionOperationCompleted(object arg) {
            if ((this.UpdateSecretPermissionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateSecretPermissionCompleted(this, new UpdateSecretPermissionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/CheckInByKey", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult CheckInByKey(string sessionKey) {
            object[] results = this.Invoke("CheckInByKey", new object[] {
                        sessionKey});
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void CheckInByKeyAsync(string sessionKey) {
            this.CheckInByKeyAsync(sessionKey, null);
        }
        
        /// <remarks/>
        public void CheckInByKeyAsync(string sessionKey, object userState) {
            if ((this.CheckInByKeyOperationCompleted == null)) {
                this.CheckInByKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckInByKeyOperationCompleted);
            }
            this.InvokeAsync("CheckInByKey", new object[] {
                        sessionKey}, this.CheckInByKeyOperationCompleted, userState);
        }
        
        private void OnCheckInByKeyOperationCompleted(object arg) {
            if ((this.CheckInByKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckInByKeyCompleted(this, new CheckInByKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/WhoAmI", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserInfoResult WhoAmI(string token) {
            object[] results = this.Invoke("WhoAmI", new object[] {
                        token});
            return ((UserInfoResult)(results[0]));
        }
        
        /// <remarks/>
        public void WhoAmIAsync(string token) {
            this.WhoAmIAsync(token, null);
        }
        
        /// <remarks/>
        public void WhoAmIAsync(string token, object userState) {
            if ((this.WhoAmIOperationCompleted == null)) {
                this.WhoAmIOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWhoAmIOperationCompleted);
            }
            this.InvokeAsync("WhoAmI", new object[] {
                        token}, this.WhoAmIOperationCompleted, userState);
        }
        
        private void OnWhoAmIOperationCompleted(object arg) {
            if ((this.WhoAmICompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.WhoAmICompleted(this, new WhoAmICompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetAllGroups", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetAllGroupsResult GetAllGroups(string token) {
            object[] results = this.Invoke("GetAllGroups", new object[] {
                        token});
            return ((GetAllGroupsResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetAllGroupsAsync(string token) {
            this.GetAllGroupsAsync(token, null);
        }
        
        /// <remarks/>
        public void GetAllGroupsAsync(string token, object userState) {
            if ((this.GetAllGroupsOperationCompleted == null)) {
                this.GetAllGroupsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllGroupsOperationCompleted);
            }
            this.InvokeAsync("GetAllGroups", new object[] {
                        token}, this.GetAllGroupsOperationCompleted, userState);
        }
        
        private void OnGetAllGroupsOperationCompleted(object arg) {
            if ((this.GetAllGroupsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllGroupsCompleted(this, new GetAllGroupsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AssignUserToGroup", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult AssignUserToGroup(string token, int userId, int groupId) {
            object[] results = this.Invoke("AssignUserToGroup", new object[] {
                        token,
                        userId,
                        groupId});
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void AssignUserToGroupAsync(string token, int userId, int groupId) {
            this.AssignUserToGroupAsync(token, userId, groupId, null);
        }
        
        /// <remarks/>
        public void AssignUserToGroupAsync(string token, int userId, int groupId, object userState) {
            if ((this.AssignUserToGroupOperationCompleted == null)) {
                this.AssignUserToGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAssignUserToGroupOperationCompleted);
            }
            this.InvokeAsync("AssignUserToGroup", new object[] {
                        token,
                        userId,
                        groupId}, this.AssignUserToGroupOperationCompleted, userState);
        }
    }
}
