using System;
using System.ComponentModel;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [RuleSetable(Includes = new int[] { 0 })]
    public class ConnectionLogEntity
    {
        // Every string starts empty rather than null, matching the DefaultValue("") markers, so
        // readers of a fresh log never see null text; ID gets a new Guid that FromDataRow later
        // overwrites.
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

        // Nullable numbers, dates and flags keep "not recorded" apart from zero or false.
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

        // Formatted once and cached; later changes to ActiveTime are not reflected because the
        // cache is never cleared.
        public string ActiveTimeText
        {
            get
            {
                // Checked before the cache so a missing time always reads as empty, even after a
                // value was cached.
                if (!this.ActiveTime.HasValue)
                    return string.Empty;
                if (activeTimeText == null)
                {
                    activeTimeText = Daldevel.RemoteDesktopManager.Business.ApplicationModel.TimeFormatter.FormatActiveTime(this.ActiveTime.GetValueOrDefault());
                }

                return activeTimeText;
            }
        }

        // Seconds between start and end, truncated toward zero. With no end it is 0; with an end
        // but no start the start counts as DateTime.MinValue, giving a huge span that the int cast
        // can overflow.
        public int Duration
        {
            get
            {
                if (!this.EndDateTime.HasValue)
                    return 0;
                // Example: start 10:00:00, end 10:01:30.9 gives 90.
                return (int)(this.EndDateTime.GetValueOrDefault() - this.StartDateTime.GetValueOrDefault()).TotalSeconds;
            }
        }

        public string DurationText
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Business.ApplicationModel.TimeFormatter.FormatDuration(this.StartDateTime, this.EndDateTime);
            }
        }

        // Looked up on every read; nothing is cached here.
        public string RepositoryName
        {
            get
            {
                if (!this.RepositoryID.HasValue)
                    return string.Empty;
                return Daldevel.RemoteDesktopManager.Business.Repositories.Repository.GetRepositoryName(this.RepositoryID.ToString());
            }
        }

        private string activeTimeText;

        // A null row leaves the entity unchanged. Every column is read in turn, so the row must
        // carry the names used below.
        public void FromDataRow(DataRow row)
        {
            // Returning keeps the constructor defaults instead of failing.
            if (row == null)
                return;

            this.ActiveTime = DBSqLite.Utils.DBUtils.GetNullableInt(row, "ActiveTime");
            this.ActivityDuration = DBSqLite.Utils.DBUtils.GetNullableInt(row, "ActivityDuration");
            this.Application = DBSqLite.Utils.DBUtils.GetString(row, "Application");
            this.CloseMode = DBSqLite.Utils.DBUtils.GetNullableInt(row, "CloseMode");
            this.ClosePrompt = DBSqLite.Utils.DBUtils.GetString(row, "ClosePrompt");
            this.Comment = DBSqLite.Utils.DBUtils.GetString(row, "Comment");
            this.ConnectionID = DBSqLite.Utils.DBUtils.GetNullableGuid(row, "ConnectionID");
            this.ConnectionName = DBSqLite.Utils.DBUtils.GetString(row, "ConnectionName");
            this.ConnectionTypeName = DBSqLite.Utils.DBUtils.GetString(row, "ConnectionTypeName");
            this.ConnectionUsername = DBSqLite.Utils.DBUtils.GetString(row, "ConnectionUsername");
            this.Cost = DBSqLite.Utils.DBUtils.GetNullableDecimal(row, "Cost");
            this.CreationDate = DBSqLite.Utils.DBUtils.GetDateTime(row, "CreationDate");
            this.CredentialConnectionID = DBSqLite.Utils.DBUtils.GetNullableGuid(row, "CredentialConnectionID");
            this.CustomField1 = DBSqLite.Utils.DBUtils.GetString(row, "CustomField1");
            this.CustomField2 = DBSqLite.Utils.DBUtils.GetString(row, "CustomField2");
            this.CustomField3 = DBSqLite.Utils.DBUtils.GetString(row, "CustomField3");
            this.Data = DBSqLite.Utils.DBUtils.GetString(row, "Data");
            this.EndDateTime = DBSqLite.Utils.DBUtils.GetNullableDateTime(row, "EndDateTime");
            this.EndDateTimeUTC = DBSqLite.Utils.DBUtils.GetNullableDateTime(row, "EndDateTimeUTC");
            this.GroupName = DBSqLite.Utils.DBUtils.GetString(row, "GroupName");
            this.HostName = DBSqLite.Utils.DBUtils.GetString(row, "HostName");
            // The database ID replaces the Guid made in the constructor.
            this.ID = DBSqLite.Utils.DBUtils.GetGuid(row, "ID");
            this.IsEmbedded = DBSqLite.Utils.DBUtils.GetNullableBool(row, "IsEmbedded");
            // A missing or null IsPrivate reads as false, matching its DefaultValue.
            this.IsPrivate = DBSqLite.Utils.DBUtils.GetBool(row, "IsPrivate", false);
            this.LoggedUserName = DBSqLite.Utils.DBUtils.GetString(row, "LoggedUserName");
            this.MachineName = DBSqLite.Utils.DBUtils.GetString(row, "MachineName");
            this.ManualClosedBy = DBSqLite.Utils.DBUtils.GetString(row, "ManualClosedBy");
            this.ManualEndDateTime = DBSqLite.Utils.DBUtils.GetNullableDateTime(row, "ManualEndDateTime");
            this.Message = DBSqLite.Utils.DBUtils.GetString(row, "Message");
            this.MessageType = DBSqLite.Utils.DBUtils.GetNullableInt(row, "MessageType");
            this.OpenMode = DBSqLite.Utils.DBUtils.GetNullableInt(row, "OpenMode");
            this.PrivateUserID = DBSqLite.Utils.DBUtils.GetNullableGuid(row, "PrivateUserID");
            this.Prompt = DBSqLite.Utils.DBUtils.GetString(row, "Prompt");
            this.RepositoryID = DBSqLite.Utils.DBUtils.GetNullableGuid(row, "RepositoryID");
            this.SecurityGroup = DBSqLite.Utils.DBUtils.GetNullableGuid(row, "SecurityGroup");
            this.StartDateTime = DBSqLite.Utils.DBUtils.GetNullableDateTime(row, "StartDateTime");
            this.StartDateTimeUTC = DBSqLite.Utils.DBUtils.GetNullableDateTime(row, "StartDateTimeUTC");
            this.Status = DBSqLite.Utils.DBUtils.GetString(row, "Status");
            this.SupportClose = DBSqLite.Utils.DBUtils.GetNullableBool(row, "SupportClose");
            this.UserInfoID = DBSqLite.Utils.DBUtils.GetNullableGuid(row, "UserInfoID");
            this.Username = DBSqLite.Utils.DBUtils.GetString(row, "Username");
            this.TicketNumber = DBSqLite.Utils.DBUtils.GetString(row, "TicketNumber");
            this.Version = DBSqLite.Utils.DBUtils.GetString(row, "Version");
        }
    }
}
