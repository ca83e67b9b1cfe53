namespace Daldevel.RemoteDesktopManager.RDMOProxy {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1038.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RDMServicesSoap", Namespace="http://daldevel.net/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(System.MarshalByRefObject))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Business.Entities.AccountInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Business.Entities.AttachmentItemEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Business.Entities.DataSourceInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Business.Entities.ConnectionInfosEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Business.Entities.LogFilterEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Business.Entities.ConnectionOverrideInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Business.Entities.GroupInfoEntity))]
    public partial class RDMServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/SaveUserInfo", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        public RDMOSaveResult SaveUserInfo(Business.Entities.RDMOUserInfo userInfo) {
            object[] results = this.Invoke("SaveUserInfo", new object[] {
                        userInfo});
            return ((RDMOSaveResult)(results[0]));
        }
        
        public void SaveUserInfoAsync(Business.Entities.RDMOUserInfo userInfo) {
            this.SaveUserInfoAsync(userInfo, null);
        }
        
        public void SaveUserInfoAsync(Business.Entities.RDMOUserInfo userInfo, object userState) {
            if ((this.SaveUserInfoOperationCompleted == null)) {
                this.SaveUserInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveUserInfoOperationCompleted);
            }
            this.InvokeAsync("SaveUserInfo", new object[] {
                        userInfo}, this.SaveUserInfoOperationCompleted, userState);
        }
        
        private void OnSaveUserInfoOperationCompleted(object arg) {
            if ((this.SaveUserInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveUserInfoCompleted(this, new SaveUserInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/SaveUserLicense", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        public RDMOSaveResult SaveUserLicense(Business.Entities.RDMOUserLicense userLicense) {
            object[] results = this.Invoke("SaveUserLicense", new object[] {
                        userLicense});
            return ((RDMOSaveResult)(results[0]));
        }
        
        public void SaveUserLicenseAsync(Business.Entities.RDMOUserLicense userLicense) {
            this.SaveUserLicenseAsync(userLicense, null);
        }
        
        public void SaveUserLicenseAsync(Business.Entities.RDMOUserLicense userLicense, object userState) {
            if ((this.SaveUserLicenseOperationCompleted == null)) {
                this.SaveUserLicenseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveUserLicenseOperationCompleted);
            }
            this.InvokeAsync("SaveUserLicense", new object[] {
                        userLicense}, this.SaveUserLicenseOperationCompleted, userState);
        }
        
        private void OnSaveUserLicenseOperationCompleted(object arg) {
            if ((this.SaveUserLicenseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveUserLicenseCompleted(this, new SaveUserLicenseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/SaveUserSettings", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        public RDMOSaveResult SaveUserSettings(string xml) {
            object[] results = this.Invoke("SaveUserSettings", new object[] {
                        xml});
            return ((RDMOSaveResult)(results[0]));
        }
        
        public void SaveUserSettingsAsync(string xml) {
            this.SaveUserSettingsAsync(xml, null);
        }
        
        public void SaveUserSettingsAsync(string xml, object userState) {
            if ((this.SaveUserSettingsOperationCompleted == null)) {
                this.SaveUserSettingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveUserSettingsOperationCompleted);
            }
            this.InvokeAsync("SaveUserSettings", new object[] {
                        xml}, this.SaveUserSettingsOperationCompleted, userState);
        }
        
        private void OnSaveUserSettingsOperationCompleted(object arg) {
            if ((this.SaveUserSettingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveUserSettingsCompleted(this, new SaveUserSettingsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/SendErrorMessage", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SendErrorMessage(string companyName, string email, string message, string errorMessage, string productInfo) {
            this.Invoke("SendErrorMessage", new object[] {
                        companyName,
                        email,
                        message,
                        errorMessage,
                        productInfo});
        }
        
        public void SendErrorMessageAsync(string companyName, string email, string message, string errorMessage, string productInfo) {
            this.SendErrorMessageAsync(companyName, email, message, errorMessage, productInfo, null);
        }
        
        public void SendErrorMessageAsync(string companyName, string email, string message, string errorMessage, string productInfo, object userState) {
            if ((this.SendErrorMessageOperationCompleted == null)) {
                this.SendErrorMessageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendErrorMessageOperationCompleted);
            }
            this.InvokeAsync("SendErrorMessage", new object[] {
                        companyName,
                        email,
                        message,
                        errorMessage,
                        productInfo}, this.SendErrorMessageOperationCompleted, userState);
        }
        
        private void OnSendErrorMessageOperationCompleted(object arg) {
            if ((this.SendErrorMessageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendErrorMessageCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/SendFriendInvitation", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SendFriendInvitation(string productName, string productVersion, string email, string machineName, string[] friends, string validationToken) {
            object[] results = this.Invoke("SendFriendInvitation", new object[] {
                        productName,
                        productVersion,
                        email,
                        machineName,
                        friends,
                        validationToken});
            return ((bool)(results[0]));
        }
        
        public void SendFriendInvitationAsync(string productName, string productVersion, string email, string machineName, string[] friends, string validationToken) {
            this.SendFriendInvitationAsync(productName, productVersion, email, machineName, friends, validationToken, null);
        }
        
        public void SendFriendInvitationAsync(string productName, string productVersion, string email, string machineName, string[] friends, string validationToken, object userState) {
            if ((this.SendFriendInvitationOperationCompleted == null)) {
                this.SendFriendInvitationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendFriendInvitationOperationCompleted);
            }
            this.InvokeAsync("SendFriendInvitation", new object[] {
                        productName,
                        productVersion,
                        email,
                        machineName,
                        friends,
                        validationToken}, this.SendFriendInvitationOperationCompleted, userState);
        }
        
        private void OnSendFriendInvitationOperationCompleted(object arg) {
            if ((this.SendFriendInvitationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendFriendInvitationCompleted(this, new SendFriendInvitationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/SendRegistrationStandardMessage", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SendRegistrationStandardMessage(string productName, string productVersion, Business.Entities.RDMOAccountInfo accountInfo, string machineName, string validationToken) {
            object[] results = this.Invoke("SendRegistrationStandardMessage", new object[] {
                        productName,
                        productVersion,
                        accountInfo,
                        machineName,
                        validationToken});
            return ((string)(results[0]));
        }
        
        public void SendRegistrationStandardMessageAsync(string productName, string productVersion, Business.Entities.RDMOAccountInfo accountInfo, string machineName, string validationToken) {
            this.SendRegistrationStandardMessageAsync(productName, productVersion, accountInfo, machineName, validationToken, null);
        }
        
        public void SendRegistrationStandardMessageAsync(string productName, string productVersion, Business.Entities.RDMOAccountInfo accountInfo, string machineName, string validationToken, object userState) {
            if ((this.SendRegistrationStandardMessageOperationCompleted == null)) {
                this.SendRegistrationStandardMessageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendRegistrationStandardMessageOperationCompleted);
            }
            this.InvokeAsync("SendRegistrationStandardMessage", new object[] {
                        productName,
                        productVersion,
                        accountInfo,
                        machineName,
                        validationToken}, this.SendRegistrationStandardMessageOperationCompleted, userState);
        }
        
        private void OnSendRegistrationStandardMessageOperationCompleted(object arg) {
            if ((this.SendRegistrationStandardMessageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendRegistrationStandardMessageCompleted(this, new SendRegistrationStandardMessageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/SendSupportMessage", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SendSupportMessage(string key, string companyName, string email, string subject, string message, string messageDetail, string productInfo) {
            this.Invoke("SendSupportMessage", new object[] {
                        key,
                        companyName,
                        email,
                        subject,
                        message,
                        messageDetail,
                        productInfo});
        }
        
        public void SendSupportMessageAsync(string key, string companyName, string email, string subject, string message, string messageDetail, string productInfo) {
            this.SendSupportMessageAsync(key, companyName, email, subject, message, messageDetail, productInfo, null);
        }
        
        public void SendSupportMessageAsync(string key, string companyName, string email, string subject, string message, string messageDetail, string productInfo, object userState) {
            if ((this.SendSupportMessageOperationCompleted == null)) {
                this.SendSupportMessageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendSupportMessageOperationCompleted);
            }
            this.InvokeAsync("SendSupportMessage", new object[] {
                        key,
                        companyName,
                        email,
                        subject,
                        message,
                        messageDetail,
                        productInfo}, this.SendSupportMessageOperationCompleted, userState);
        }
        
        private void OnSendSupportMessageOperationCompleted(object arg) {
            if ((this.SendSupportMessageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendSupportMessageCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/SendSupportMessageWithAttachement", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SendSupportMessageWithAttachement(string key, string companyName, string email, string subject, string message, string messageDetail, string productInfo, Business.Entities.RDMOEmailAttachment[] attachements) {
            this.Invoke("SendSupportMessageWithAttachement", new object[] {
                        key,
                        companyName,
                        email,
                        subject,
                        message,
                        messageDetail,
                        productInfo,
                        attachements});
        }
        
        public void SendSupportMessageWithAttachementAsync(string key, string companyName, string email, string subject, string message, string messageDetail, string productInfo, Business.Entities.RDMOEmailAttachment[] attachements) {
            this.SendSupportMessageWithAttachementAsync(key, companyName, email, subject, message, messageDetail, productInfo, attachements, null);
        }
        
        public void SendSupportMessageWithAttachementAsync(string key, string companyName, string email, string subject, string message, string messageDetail, string productInfo, Business.Entities.RDMOEmailAttachment[] attachements, object userState) {
            if ((this.SendSupportMessageWithAttachementOperationCompleted == null)) {
                this.SendSupportMessageWithAttachementOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendSupportMessageWithAttachementOperationCompleted);
            }
            this.InvokeAsync("SendSupportMessageWithAttachement", new object[] {
                        key,
                        companyName,
                        email,
                        subject,
                        message,
                        messageDetail,
                        productInfo,
                        attachements}, this.SendSupportMessageWithAttachementOperationCompleted, userState);
        }
        
        private void OnSendSupportMessageWithAttachementOperationCompleted(object arg) {
            if ((this.SendSupportMessageWithAttachementCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendSupportMessageWithAttachementCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/SendTrialMessage", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SendTrialMessage(string productName, string productVersion, string email, string companyName, string machineName, string firstName, string lastName, string address, string country, bool optout, string validationToken) {
            object[] results = this.Invoke("SendTrialMessage", new object[] {
                        productName,
                        productVersion,
                        email,
                        companyName,
                        machineName,
                        firstName,
                        lastName,
                        address,
                        country,
                        optout,
                        validationToken});
            return ((string)(results[0]));
        }
        
        public void SendTrialMessageAsync(string productName, string productVersion, string email, string companyName, string machineName, string firstName, string lastName, string address, string country, bool optout, string validationToken) {
            this.SendTrialMessageAsync(productName, productVersion, email, companyName, machineName, firstName, lastName, address, country, optout, validationToken, null);
        }
        
        public void SendTrialMessageAsync(string productName, string productVersion, string email, string companyName, string machineName, string firstName, string lastName, string address, string country, bool optout, string validationToken, object userState) {
            if ((this.SendTrialMessageOperationCompleted == null)) {
                this.SendTrialMessageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendTrialMessageOperationCompleted);
            }
            this.InvokeAsync("SendTrialMessage", new object[] {
                        productName,
                        productVersion,
                        email,
                        companyName,
                        machineName,
                        firstName,
                        lastName,
                        address,
                        country,
                        optout,
                        validationToken}, this.SendTrialMessageOperationCompleted, userState);
        }
        
        private void OnSendTrialMessageOperationCompleted(object arg) {
            if ((this.SendTrialMessageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendTrialMessageCompleted(this, new SendTrialMessageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/SessionAndAuth", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        public bool SessionAndAuth() {
            object[] results = this.Invoke("SessionAndAuth", new object[0]);
            return ((bool)(results[0]));
        }
        
        public void SessionAndAuthAsync() {
            this.SessionAndAuthAsync(null);
        }
        
        public void SessionAndAuthAsync(object userState) {
            if ((this.SessionAndAuthOperationCompleted == null)) {
                this.SessionAndAuthOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSessionAndAuthOperationCompleted);
            }
            this.InvokeAsync("SessionAndAuth", new object[0], this.SessionAndAuthOperationCompleted, userState);
        }
        
        private void OnSessionAndAuthOperationCompleted(object arg) {
            if ((this.SessionAndAuthCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SessionAndAuthCompleted(this, new SessionAndAuthCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/StarBackupHistory", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        public RDMOSaveBackupResult StarBackupHistory(string dataSourceName, int historyId, bool star) {
            object[] results = this.Invoke("StarBackupHistory", new object[] {
                        dataSourceName,
                        historyId,
                        star});
            return ((RDMOSaveBackupResult)(results[0]));
        }
        
        public void StarBackupHistoryAsync(string dataSourceName, int historyId, bool star) {
            this.StarBackupHistoryAsync(dataSourceName, historyId, star, null);
        }
        
        public void StarBackupHistoryAsync(string dataSourceName, int historyId, bool star, object userState) {
            if ((this.StarBackupHistoryOperationCompleted == null)) {
                this.StarBackupHistoryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnStarBackupHistoryOperationCompleted);
            }
            this.InvokeAsync("StarBackupHistory", new object[] {
                        dataSourceName,
                        historyId,
                        star}, this.StarBackupHistoryOperationCompleted, userState);
        }
        
        private void OnStarBackupHistoryOperationCompleted(object arg) {
            if ((this.StarBackupHistoryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.StarBackupHistoryCompleted(this, new StarBackupHistoryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/TruncateHistory", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        public void TruncateHistory(System.DateTime date) {
            this.Invoke("TruncateHistory", new object[] {
                        date});
        }
        
        public void TruncateHistoryAsync(System.DateTime date) {
            this.TruncateHistoryAsync(date, null);
        }
        
        public void TruncateHistoryAsync(System.DateTime date, object userState) {
            if ((this.TruncateHistoryOperationCompleted == null)) {
                this.TruncateHistoryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTruncateHistoryOperationCompleted);
            }
            this.InvokeAsync("TruncateHistory", new object[] {
                        date}, this.TruncateHistoryOperationCompleted, userState);
        }
        
        private void OnTruncateHistoryOperationCompleted(object arg) {
            if ((this.TruncateHistoryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TruncateHistoryCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/UpdateLogEntry", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        public RDMOSaveResult UpdateLogEntry(System.Guid logEntryId, System.DateTime endDateTime) {
            object[] results = this.Invoke("UpdateLogEntry", new object[] {
                        logEntryId,
                        endDateTime});
            return ((RDMOSaveResult)(results[0]));
        }
        
        public void UpdateLogEntryAsync(System.Guid logEntryId, System.DateTime endDateTime) {
            this.UpdateLogEntryAsync(logEntryId, endDateTime, null);
        }
        
        public void UpdateLogEntryAsync(System.Guid logEntryId, System.DateTime endDateTime, object userState) {
            if ((this.UpdateLogEntryOperationCompleted == null)) {
                this.UpdateLogEntryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateLogEntryOperationCompleted);
            }
            this.InvokeAsync("UpdateLogEntry", new object[] {
                        logEntryId,
                        endDateTime}, this.UpdateLogEntryOperationCompleted, userState);
        }
        
        private void OnUpdateLogEntryOperationCompleted(object arg) {
            if ((this.UpdateLogEntryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateLogEntryCompleted(this, new UpdateLogEntryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/UpdateLogEntry2", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        public RDMOSaveResult UpdateLogEntry2(RDMOUpdateLogEntry logEntry) {
            object[] results = this.Invoke("UpdateLogEntry2", new object[] {
                        logEntry});
            return ((RDMOSaveResult)(results[0]));
        }
        
        public void UpdateLogEntry2Async(RDMOUpdateLogEntry logEntry) {
            this.UpdateLogEntry2Async(logEntry, null);
        }
        
        public void UpdateLogEntry2Async(RDMOUpdateLogEntry logEntry, object userState) {
            if ((this.UpdateLogEntry2OperationCompleted == null)) {
                this.UpdateLogEntry2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateLogEntry2OperationCompleted);
            }
            this.InvokeAsync("UpdateLogEntry2", new object[] {
                        logEntry}, this.UpdateLogEntry2OperationCompleted, userState);
        }
        
        private void OnUpdateLogEntry2OperationCompleted(object arg) {
            if ((this.UpdateLogEntry2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateLogEntry2Completed(this, new UpdateLogEntry2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/UpdateLogEntry3", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        public RDMOSaveResult UpdateLogEntry3(Business.Entities.RDMOLogEntry logEntry) {
            object[] results = this.Invoke("UpdateLogEntry3", new object[] {
                        logEntry});
            return ((RDMOSaveResult)(results[0]));
        }
        
        public void UpdateLogEntry3Async(Business.Entities.RDMOLogEntry logEntry) {
            this.UpdateLogEntry3Async(logEntry, null);
        }
        
        public void UpdateLogEntry3Async(Business.Entities.RDMOLogEntry logEntry, object userState) {
            if ((this.UpdateLogEntry3OperationCompleted == null)) {
                this.UpdateLogEntry3OperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateLogEntry3OperationCompleted);
            }
            this.InvokeAsync("UpdateLogEntry3", new object[] {
                        logEntry}, this.UpdateLogEntry3OperationCompleted, userState);
        }
        
        private void OnUpdateLogEntry3OperationCompleted(object arg) {
            if ((this.UpdateLogEntry3Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateLogEntry3Completed(this, new UpdateLogEntry3CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
