using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto.Log
{
    /// <summary>One PAM log entry as the server sends it.</summary>
    public class PamLogItem
    {
        public Guid? ID { get; set; }

        public DateTime DateTime { get; set; }

        public Guid? UserID { get; set; }

        public string Username { get; set; }

        public string Message { get; set; }

        public object MessageContent { get; set; }

        public string MessageLanguage { get; set; }

        public int? MessageType { get; set; }

        public int? SubMessageType { get; set; }

        public Guid? TagID { get; set; }

        public Guid? ResetPasswordScheduleID { get; set; }

        public BrarovanCheckoutLogEntry Checkout { get; set; }

        public BrarovanCheckoutPolicyLogEntry CheckoutPolicy { get; set; }

        public BrarovanCredentialLogEntry Credential { get; set; }

        public BrarovanFolderLogEntry Folder { get; set; }

        public BrarovanFolderLogEntry ParentFolder { get; set; }

        public BrarovanOtpTemplateLogEntry OtpTemplate { get; set; }
    }
}
