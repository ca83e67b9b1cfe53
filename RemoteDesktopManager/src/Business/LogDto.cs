using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>One PAM log entry and the objects it names.</summary>
    public class LogDto
    {
        public Guid? ID { get; set; }

        public DateTime DateTime { get; set; }

        public Guid? UserID { get; set; }

        public string Username { get; set; }

        public string Message { get; set; }

        public Dictionary<string, object> MessageContent { get; set; }

        public string MessageLanguage { get; set; }

        public int? MessageType { get; set; }

        public int? SubMessageType { get; set; }

        public Guid? TagID { get; set; }

        public Guid? ResetPasswordScheduleID { get; set; }

        public CheckoutLogEntry Checkout { get; set; }

        public CheckoutPolicyLogEntry CheckoutPolicy { get; set; }

        public CredentialLogEntry Credential { get; set; }

        public FolderLogEntry Folder { get; set; }

        public FolderLogEntry ParentFolder { get; set; }

        public OtpTemplateLogEntry OtpTemplate { get; set; }
    }
}
