/*
 * Holds one connection log entry as a set of settable properties, plus a few read-only values
 * computed from them. The constructor gives every string property except TargetName an empty value
 * and gives the entry a new Guid. FromDataRow then overwrites most of these properties from a
 * DataRow's columns through DataRowHelper. ActiveTimeText, Duration and DurationText format the
 * stored times through FormatManager. RepositoryName returns a vault name supplied through
 * SetVaultName, and otherwise asks RepositoryManager for a name for RepositoryID.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [RuleSetable(Includes = new int[] { 0 })]
    public class ConnectionLogEntity
    {
        // DefaultValue attributes only describe a default and assign nothing, so the constructor
        // sets each string itself. Code that reads these properties can then rely on an empty
        // string rather than null, except for TargetName, which is not set here and starts null.
        // The new Guid gives an entry an ID before any row is loaded.
        public ConnectionLogEntity()
        {
            this.Application = string.Empty;
            this.ClosePrompt = string.Empty;
            this.Comment = string.Empty;
            this.ConnectionName = string.Empty;
            this.ConnectionTypeName = string.Empty;
            this.ConnectionUsername = string.Empty;
            this.CustomField1 = string.Empty;
            this.CustomField2 = string.Empty;
            this.CustomField3 = string.Empty;
            this.Data = string.Empty;
            this.Details = string.Empty;
            this.GroupName = string.Empty;
            this.HostName = string.Empty;
            this.ID = Guid.NewGuid();
            this.LoggedUserName = string.Empty;
            this.MachineName = string.Empty;
            this.ManualClosedBy = string.Empty;
            this.Message = string.Empty;
            this.Prompt = string.Empty;
            this.Status = string.Empty;
            this.TicketNumber = string.Empty;
            this.Username = string.Empty;
            this.Version = string.Empty;
        }

        public int? ActiveTime { get; set; }

        public int? ActivityDuration { get; set; }

        [DefaultValue("")]
        public string Application { get; set; }

        public int? CloseMode { get; set; }

        [DefaultValue("")]
        public string ClosePrompt { get; set; }

        [DefaultValue("")]
        public string Comment { get; set; }

        public Guid? ConnectionID { get; set; }

        [DefaultValue("")]
        public string ConnectionName { get; set; }

        [DefaultValue("")]
        public string ConnectionTypeName { get; set; }

        [DefaultValue("")]
        public string ConnectionUsername { get; set; }

        public decimal? Cost { get; set; }

        public DateTime CreationDate { get; set; }

        public Guid? CredentialConnectionID { get; set; }

        [DefaultValue("")]
        public string CustomField1 { get; set; }

        [DefaultValue("")]
        public string CustomField2 { get; set; }

        [DefaultValue("")]
        public string CustomField3 { get; set; }

        [DefaultValue("")]
        public string Data { get; set; }

        [DefaultValue("")]
        public string Details { get; set; }

        public Guid? DetailsID { get; set; }

        public DateTime? EndDateTime { get; set; }

        public DateTime? EndDateTimeUTC { get; set; }

        [DefaultValue("")]
        public string GroupName { get; set; }

        public bool? HasRecording { get; set; }

        [DefaultValue("")]
        public string HostName { get; set; }

        // Not nullable, unlike most Guid properties here. It holds the constructor's new Guid
        // until FromDataRow replaces it with the row's ID.
        public Guid ID { get; set; }
        public bool? IsEmbedded { get; set; }

        [DefaultValue(false)]
        public bool IsPrivate { get; set; }

        [DefaultValue("")]
        public string LoggedUserName { get; set; }

        [DefaultValue("")]
        public string MachineName { get; set; }

        [DefaultValue("")]
        public string ManualClosedBy { get; set; }

        public DateTime? ManualEndDateTime { get; set; }

        [DefaultValue("")]
        public string Message { get; set; }

        public int? MessageType { get; set; }

        public int? OpenMode { get; set; }

        public Guid? OriginalRepositoryID { get; set; }

        public Guid? PamCredentialID { get; set; }

        public Guid? PrivateUserID { get; set; }

        [DefaultValue("")]
        public string Prompt { get; set; }

        public Guid? RecordingID { get; set; }

        public Guid? RepositoryID { get; set; }

        public Guid? SecurityGroup { get; set; }

        public DateTime? StartDateTime { get; set; }

        public DateTime? StartDateTimeUTC { get; set; }

        [DefaultValue("")]
        public string Status { get; set; }

        public bool? SupportClose { get; set; }

        [DefaultValue("")]
        public string TicketNumber { get; set; }

        public Guid? UserInfoID { get; set; }

        [DefaultValue("")]
        public string Username { get; set; }

        [DefaultValue("")]
        public string Version { get; set; }

        public string TargetName { get; set; }

        public Guid? TargetID { get; set; }

        public int? ProcessExitCode { get; set; }

        public Guid? DaldevelGatewayId { get; set; }

        public Guid? DaldevelGatewayFarmId { get; set; }

        public Guid? DaldevelGatewaySessionId { get; set; }

        /// <summary>False when the data source doesn't let the user edit or close this entry.</summary>
        public bool CanModify { get; set; } = true;

        /// <summary>The vault's name as the data source gave it, read by RepositoryName instead of the lookup.</summary>
        public void SetVaultName(string name) => vaultName = name;

        // Starts null, so RepositoryName falls back to the lookup until SetVaultName is called.
        // Passing null to SetVaultName turns the lookup back on.
        private string vaultName;

        // Empty when ActiveTime has no value. Otherwise the text comes from
        // FormatManager.FormatTimeSpan on first read and is cached in activeTimeText.
        public string ActiveTimeText
        {
            get
            {
                if (!this.ActiveTime.HasValue)
                    return string.Empty;
                // The cache is filled only once. If ActiveTime later changes to another non-null
                // value, this getter still returns the old text. Setting ActiveTime to null makes
                // the getter return empty, since that check runs first.
                if (activeTimeText == null)
                {
                    activeTimeText = Managers.FormatManager.FormatTimeSpan(this.ActiveTime.GetValueOrDefault());
                }

                return activeTimeText;
            }
        }

        // Whole seconds between StartDateTime and EndDateTime, or 0 while EndDateTime is null. For
        // a start of 10:00:00 and an end of 10:01:30.7, TotalSeconds is 90.7 and the int cast
        // truncates it to 90. An end before the start gives a negative number.
        public int Duration
        {
            get
            {
                if (!this.EndDateTime.HasValue)
                    return 0;
                return (int)(this.EndDateTime.GetValueOrDefault() - this.StartDateTime.GetValueOrDefault()).TotalSeconds;
            }
        }

        // Both nullable times are passed as they are, so FormatManager decides how a missing start
        // or end is shown. Duration, by contrast, works in seconds.
        public string DurationText
        {
            get
            {
                return Managers.FormatManager.GetDurationText(this.StartDateTime, this.EndDateTime);
            }
        }

        // Looked up on every read unless the data source set the vault name.
        public string RepositoryName
        {
            get
            {
                if (vaultName != null)
                    return vaultName;
                // With neither a vault name nor a RepositoryID, the name is empty and no lookup
                // runs.
                if (!this.RepositoryID.HasValue)
                    return string.Empty;
                // The nullable Guid's ToString yields the Guid text that RepositoryManager
                // receives as the key.
                return Managers.RepositoryManager.GetRepositoryName(this.RepositoryID.ToString());
            }
        }

        private string activeTimeText;

        // A null row leaves the entity unchanged. Properties not read here, such as Details,
        // DetailsID, HasRecording, RecordingID, TargetName and the gateway IDs, keep the values
        // they held before the call. The method does not reset activeTimeText or vaultName, so it
        // does not refresh a cached ActiveTimeText or a vault name set earlier.
        public void FromDataRow(DataRow row)
        {
            if (row == null)
                return;

            this.ActiveTime = DataRowHelper.GetNullableIntField(row, "ActiveTime");
            this.ActivityDuration = DataRowHelper.GetNullableIntField(row, "ActivityDuration");
            this.Application = DataRowHelper.GetStringField(row, "Application");
            this.CloseMode = DataRowHelper.GetNullableIntField(row, "CloseMode");
            this.ClosePrompt = DataRowHelper.GetStringField(row, "ClosePrompt");
            this.Comment = DataRowHelper.GetStringField(row, "Comment");
            this.ConnectionID = DataRowHelper.GetNullableGuidField(row, "ConnectionID");
            this.ConnectionName = DataRowHelper.GetStringField(row, "ConnectionName");
            this.ConnectionTypeName = DataRowHelper.GetStringField(row, "ConnectionTypeName");
            this.ConnectionUsername = DataRowHelper.GetStringField(row, "ConnectionUsername");
            this.Cost = DataRowHelper.GetNullableDecimalField(row, "Cost");
            // CreationDate is a plain DateTime, so it is read with the non-nullable helper, unlike
            // the start and end times.
            this.CreationDate = DataRowHelper.GetDateTimeField(row, "CreationDate");
            this.CredentialConnectionID = DataRowHelper.GetNullableGuidField(row, "CredentialConnectionID");
            this.CustomField1 = DataRowHelper.GetStringField(row, "CustomField1");
            this.CustomField2 = DataRowHelper.GetStringField(row, "CustomField2");
            this.CustomField3 = DataRowHelper.GetStringField(row, "CustomField3");
            this.Data = DataRowHelper.GetStringField(row, "Data");
            this.EndDateTime = DataRowHelper.GetNullableDateTimeField(row, "EndDateTime");
            this.EndDateTimeUTC = DataRowHelper.GetNullableDateTimeField(row, "EndDateTimeUTC");
            this.GroupName = DataRowHelper.GetStringField(row, "GroupName");
            this.HostName = DataRowHelper.GetStringField(row, "HostName");
            // This replaces the Guid the constructor generated with the stored one.
            this.ID = DataRowHelper.GetGuidField(row, "ID");
            this.IsEmbedded = DataRowHelper.GetNullableBoolField(row, "IsEmbedded");
            // The false argument matches the property's declared default.
            this.IsPrivate = DataRowHelper.GetBoolField(row, "IsPrivate", false);
            this.LoggedUserName = DataRowHelper.GetStringField(row, "LoggedUserName");
            this.MachineName = DataRowHelper.GetStringField(row, "MachineName");
            this.ManualClosedBy = DataRowHelper.GetStringField(row, "ManualClosedBy");
            this.ManualEndDateTime = DataRowHelper.GetNullableDateTimeField(row, "ManualEndDateTime");
            this.Message = DataRowHelper.GetStringField(row, "Message");
            this.MessageType = DataRowHelper.GetNullableIntField(row, "MessageType");
            this.OpenMode = DataRowHelper.GetNullableIntField(row, "OpenMode");
            this.PrivateUserID = DataRowHelper.GetNullableGuidField(row, "PrivateUserID");
            this.Prompt = DataRowHelper.GetStringField(row, "Prompt");
            this.RepositoryID = DataRowHelper.GetNullableGuidField(row, "RepositoryID");
            this.SecurityGroup = DataRowHelper.GetNullableGuidField(row, "SecurityGroup");
            this.StartDateTime = DataRowHelper.GetNullableDateTimeField(row, "StartDateTime");
            this.StartDateTimeUTC = DataRowHelper.GetNullableDateTimeField(row, "StartDateTimeUTC");
            this.Status = DataRowHelper.GetStringField(row, "Status");
            this.SupportClose = DataRowHelper.GetNullableBoolField(row, "SupportClose");
            this.UserInfoID = DataRowHelper.GetNullableGuidField(row, "UserInfoID");
            this.Username = DataRowHelper.GetStringField(row, "Username");
            this.TicketNumber = DataRowHelper.GetStringField(row, "TicketNumber");
            this.Version = DataRowHelper.GetStringField(row, "Version");
        }
    }
}
