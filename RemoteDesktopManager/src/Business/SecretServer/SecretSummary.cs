/*
 * Plain data holder for one secret's summary attributes, with no behavior. Every value-type
 * property is nullable, so an attribute that was never set reads as null rather than false, zero
 * or DateTime.MinValue.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    public class SecretSummary
    {
        public bool? Active { get; set; }

        public bool? AutoChangeEnabled { get; set; }

        public bool? CheckedOut { get; set; }

        public bool? CheckOutEnabled { get; set; }

        public DateTime? CreateDate { get; set; }

        public int? DaysUntilExpiration { get; set; }

        public bool? DoubleLockEnabled { get; set; }

        /// <summary>
        /// Each extended field is a name/value pair of strings, and the array itself may be null
        /// like the other properties.
        /// </summary>
        public (string ItemName, string Value)[] ExtendedFields { get; set; }

        public int? FolderID { get; set; }

        public bool? HidePassword { get; set; }

        public int? ID { get; set; }

        public bool? InheritsPermissions { get; set; }

        public bool? IsOutOfSync { get; set; }

        public bool? IsRestricted { get; set; }

        public DateTime? LastAccessed { get; set; }

        public string LastHeartBeatStatus { get; set; }

        public DateTime? LastPasswordChangeAttempt { get; set; }

        public string Name { get; set; }

        public string OutOfSyncReason { get; set; }

        public bool? RequiresApproval { get; set; }

        public bool? RequiresComment { get; set; }

        public string[] ResponseCodes { get; set; }

        public int? SecretTemplateID { get; set; }

        public string SecretTemplateName { get; set; }

        public int? SiteID { get; set; }
    }
}
