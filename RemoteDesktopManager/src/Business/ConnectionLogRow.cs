/*
 * Presents one row of the ConnectionLog table as a typed object. Each stored property reads or
 * writes the column whose name matches it, through typed getter and setter helpers inherited from
 * DataRowWrapper. On top of the columns sit three computed, read-only values: Duration,
 * DurationText and ActiveTimeText. They combine StartDateTime, EndDateTime and ActiveTime and
 * leave formatting to FormatManager. Instances wrap an existing DataRow, given directly or through
 * FromDataRowView for bound views, or come from the parameterless constructor; the two text
 * properties check for a deleted row before reading any column, while Duration has no such check.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Every accessor passes its column name as a string literal that matches the property name
    /// exactly, so renaming a column in the ConnectionLog schema means editing the matching literal
    /// here as well as the property.
    /// </summary>
    public class ConnectionLogRow : DataRowWrapper
    {
        /// <summary>
        /// Display text for the stored ActiveTime value; it yields an empty string both for a
        /// deleted row and for a null ActiveTime, so a bound cell shows blank in either case.
        /// </summary>
        public string ActiveTimeText
        {
            get
            {
                // This test comes before the ActiveTime read below, since System.Data throws when
                // the current values of a deleted row are read.
                if (DataRow.RowState == DataRowState.Deleted)
                {
                    return string.Empty;
                }
                if (!ActiveTime.HasValue)
                {
                    return string.Empty;
                }
                // The raw integer is passed unchanged; its unit and the output format are decided
                // by FormatManager.FormatTimeSpan.
                return FormatManager.FormatTimeSpan(ActiveTime.Value);
            }
        }

        /// <summary>
        /// Whole seconds between StartDateTime and EndDateTime, worked out on every read rather
        /// than stored in a column.
        /// </summary>
        public int Duration
        {
            get
            {
                // A row with no end time counts as zero seconds rather than running up to the
                // present moment.
                if (!EndDateTime.HasValue)
                {
                    return 0;
                }
                // The cast truncates toward zero: a start of 10:00:00 and an end of 10:01:30.7
                // give TotalSeconds 90.7 and a result of 90, and an end earlier than the start
                // gives a negative count.
                return (int)(EndDateTime.Value - StartDateTime.GetValueOrDefault()).TotalSeconds;
            }
        }

        /// <summary>
        /// Unlike Duration, this hands both nullable times as they are to
        /// FormatManager.GetDurationText, which handles the missing-start and missing-end cases
        /// itself.
        /// </summary>
        public string DurationText
        {
            get
            {
                if (DataRow.RowState == DataRowState.Deleted)
                {
                    return string.Empty;
                }
                return FormatManager.GetDurationText(StartDateTime, EndDateTime);
            }
        }
        /// <summary>
        /// Typed as int? so that ActiveTimeText can tell a missing value, shown as blank, from a
        /// present one, including zero.
        /// </summary>
        public int? ActiveTime
        {
            get
            {
                return GetNullableIntField("ActiveTime");
            }
            set
            {
                SetNullableIntField("ActiveTime", value);
            }
        }
        /// <summary>
        /// Stored on its own and not used by Duration, DurationText or ActiveTimeText.
        /// </summary>
        public int? ActivityDuration
        {
            get
            {
                return GetNullableIntField("ActivityDuration");
            }
            set
            {
                SetNullableIntField("ActivityDuration", value);
            }
        }
        public string Application
        {
            get
            {
                return GetStringField("Application");
            }
            set
            {
                SetStringField("Application", value);
            }
        }
        public int? CloseMode
        {
            get
            {
                return GetNullableIntField("CloseMode");
            }
            set
            {
                SetNullableIntField("CloseMode", value);
            }
        }
        public string ClosePrompt
        {
            get
            {
                return GetStringField("ClosePrompt");
            }
            set
            {
                SetStringField("ClosePrompt", value);
            }
        }
        public string Comment
        {
            get
            {
                return GetStringField("Comment");
            }
            set
            {
                SetStringField("Comment", value);
            }
        }

        /// <summary>
        /// ConnectionName, ConnectionTypeName and ConnectionUsername below are separate columns
        /// next to this ID, so setting the ID does not refresh them, and the reverse holds too.
        /// </summary>
        public Guid? ConnectionID
        {
            get
            {
                return GetNullableGuidField("ConnectionID");
            }
            set
            {
                SetNullableGuidField("ConnectionID", value);
            }
        }

        public string ConnectionName
        {
            get
            {
                return GetStringField("ConnectionName");
            }
            set
            {
                SetStringField("ConnectionName", value);
            }
        }

        public string ConnectionTypeName
        {
            get
            {
                return GetStringField("ConnectionTypeName");
            }
            set
            {
                SetStringField("ConnectionTypeName", value);
            }
        }

        public string ConnectionUsername
        {
            get
            {
                return GetStringField("ConnectionUsername");
            }
            set
            {
                SetStringField("ConnectionUsername", value);
            }
        }

        /// <summary>
        /// Nullable decimal, so an unset cost stays distinct from a cost of zero.
        /// </summary>
        public decimal? Cost
        {
            get
            {
                return GetNullableDecimalField("Cost");
            }
            set
            {
                SetNullableDecimalField("Cost", value);
            }
        }

        /// <summary>
        /// Among the column accessors only CreationDate, ID and IsPrivate use non-nullable value
        /// types; all the others are strings or nullable types.
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                return GetDateTimeField("CreationDate");
            }
            set
            {
                SetDateTimeField("CreationDate", value);
            }
        }
        public Guid? CredentialConnectionID
        {
            get
            {
                return GetNullableGuidField("CredentialConnectionID");
            }
            set
            {
                SetNullableGuidField("CredentialConnectionID", value);
            }
        }

        public string CustomField1
        {
            get
            {
                return GetStringField("CustomField1");
            }
            set
            {
                SetStringField("CustomField1", value);
            }
        }
        public string CustomField2
        {
            get
            {
                return GetStringField("CustomField2");
            }
            set
            {
                SetStringField("CustomField2", value);
            }
        }
        public string CustomField3
        {
            get
            {
                return GetStringField("CustomField3");
            }
            set
            {
                SetStringField("CustomField3", value);
            }
        }

        public string Data
        {
            get
            {
                return GetStringField("Data");
            }
            set
            {
                SetStringField("Data", value);
            }
        }
        public Guid? DataSourceID
        {
            get
            {
                return GetNullableGuidField("DataSourceID");
            }
            set
            {
                SetNullableGuidField("DataSourceID", value);
            }
        }
        public string Details
        {
            get
            {
                return GetStringField("Details");
            }
            set
            {
                SetStringField("Details", value);
            }
        }

        public Guid? DetailsID
        {
            get
            {
                return GetNullableGuidField("DetailsID");
            }
            set
            {
                SetNullableGuidField("DetailsID", value);
            }
        }
        /// <summary>
        /// The end point that Duration and DurationText measure to; when it is null, Duration is 0.
        /// </summary>
        public DateTime? EndDateTime
        {
            get
            {
                return GetNullableDateTimeField("EndDateTime");
            }
            set
            {
                SetNullableDateTimeField("EndDateTime", value);
            }
        }
        /// <summary>
        /// A separate column from EndDateTime; this class never copies or converts one into the
        /// other, so a caller recording an end time sets each column it needs.
        /// </summary>
        public DateTime? EndDateTimeUTC
        {
            get
            {
                return GetNullableDateTimeField("EndDateTimeUTC");
            }
            set
            {
                SetNullableDateTimeField("EndDateTimeUTC", value);
            }
        }
        public string GroupName
        {
            get
            {
                return GetStringField("GroupName");
            }
            set
            {
                SetStringField("GroupName", value);
            }
        }
        /// <summary>
        /// Nullable like IsEmbedded and SupportClose, so each of these can hold true, false or no
        /// value, unlike IsPrivate.
        /// </summary>
        public bool? HasRecording
        {
            get
            {
                return GetNullableBoolField("HasRecording");
            }
            set
            {
                SetNullableBoolField("HasRecording", value);
            }
        }

        public string HostName
        {
            get
            {
                return GetStringField("HostName");
            }
            set
            {
                SetStringField("HostName", value);
            }
        }

        /// <summary>
        /// Read through GetGuidField rather than the nullable helper the other Guid columns use, so
        /// it is exposed as a plain Guid.
        /// </summary>
        public Guid ID
        {
            get
            {
                return GetGuidField("ID");
            }
            set
            {
                SetGuidField("ID", value);
            }
        }

        public bool? IsEmbedded
        {
            get
            {
                return GetNullableBoolField("IsEmbedded");
            }
            set
            {
                SetNullableBoolField("IsEmbedded", value);
            }
        }
        /// <summary>
        /// A plain bool, unlike the other flag columns in this class, which are bool?.
        /// </summary>
        public bool IsPrivate
        {
            get
            {
                return GetBoolField("IsPrivate");
            }
            set
            {
                SetBoolField("IsPrivate", value);
            }
        }

        public string LoggedUserName
        {
            get
            {
                return GetStringField("LoggedUserName");
            }
            set
            {
                SetStringField("LoggedUserName", value);
            }
        }
        public string MachineName
        {
            get
            {
                return GetStringField("MachineName");
            }
            set
            {
                SetStringField("MachineName", value);
            }
        }
        public string ManualClosedBy
        {
            get
            {
                return GetStringField("ManualClosedBy");
            }
            set
            {
                SetStringField("ManualClosedBy", value);
            }
        }
        /// <summary>
        /// A value here does not affect Duration or DurationText, which read only EndDateTime.
        /// </summary>
        public DateTime? ManualEndDateTime
        {
            get
            {
                return GetNullableDateTimeField("ManualEndDateTime");
            }
            set
            {
                SetNullableDateTimeField("ManualEndDateTime", value);
            }
        }
        public string Message
        {
            get
            {
                return GetStringField("Message");
            }
            set
            {
                SetStringField("Message", value);
            }
        }
        public int? MessageType
        {
            get
            {
                return GetNullableIntField("MessageType");
            }
            set
            {
                SetNullableIntField("MessageType", value);
            }
        }
        public string MessageDataString
        {
            get
            {
                return GetStringField("MessageDataString");
            }
            set
            {
                SetStringField("MessageDataString", value);
            }
        }
        public string OriginalCulture
        {
            get
            {
                return GetStringField("OriginalCulture");
            }
            set
            {
                SetStringField("OriginalCulture", value);
            }
        }
        public int? OpenMode
        {
            get
            {
                return GetNullableIntField("OpenMode");
            }
            set
            {
                SetNullableIntField("OpenMode", value);
            }
        }
        /// <summary>
        /// Held apart from RepositoryID; neither setter changes the other column.
        /// </summary>
        public Guid? OriginalRepositoryID
        {
            get
            {
                return GetNullableGuidField("OriginalRepositoryID");
            }
            set
            {
                SetNullableGuidField("OriginalRepositoryID", value);
            }
        }

        public Guid? PamCredentialID
        {
            get
            {
                return GetNullableGuidField("PamCredentialID");
            }
            set
            {
                SetNullableGuidField("PamCredentialID", value);
            }
        }
        public Guid? PrivateUserID
        {
            get
            {
                return GetNullableGuidField("PrivateUserID");
            }
            set
            {
                SetNullableGuidField("PrivateUserID", value);
            }
        }
        public string Prompt
        {
            get
            {
                return GetStringField("Prompt");
            }
            set
            {
                SetStringField("Prompt", value);
            }

        }
        public Guid? RepositoryID
        {
            get
            {
                return GetNullableGuidField("RepositoryID");
            }
            set
            {
                SetNullableGuidField("RepositoryID", value);
            }
        }

        public Guid? SecurityGroup
        {
            get
            {
                return GetNullableGuidField("SecurityGroup");
            }
            set
            {
                SetNullableGuidField("SecurityGroup", value);
            }
        }

        /// <summary>
        /// The start point for Duration and DurationText; StartDateTimeUTC is a separate column and
        /// is not kept in step with it here.
        /// </summary>
        public DateTime? StartDateTime
        {
            get
            {
                return GetNullableDateTimeField("StartDateTime");
            }
            set
            {
                SetNullableDateTimeField("StartDateTime", value);
            }
        }
        public DateTime? StartDateTimeUTC
        {
            get
            {
                return GetNullableDateTimeField("StartDateTimeUTC");
            }
            set
            {
                SetNullableDateTimeField("StartDateTimeUTC", value);
            }
        }
        public string Status
        {
            get
            {
                return GetStringField("Status");
            }
            set
            {
                SetStringField("Status", value);
            }
        }
        public bool? SupportClose
        {
            get
            {
                return GetNullableBoolField("SupportClose");
            }
            set
            {
                SetNullableBoolField("SupportClose", value);
            }
        }
        public string TicketNumber
        {
            get
            {
                return GetStringField("TicketNumber");
            }
            set
            {
                SetStringField("TicketNumber", value);
            }
        }
        public Guid? UserInfoID
        {
            get
            {
                return GetNullableGuidField("UserInfoID");
            }
            set
            {
                SetNullableGuidField("UserInfoID", value);
            }
        }
        public string Username
        {
            get
            {
                return GetStringField("Username");
            }
            set
            {
                SetStringField("Username", value);
            }
        }
        public string Version
        {
            get
            {
                return GetStringField("Version");
            }
            set
            {
                SetStringField("Version", value);
            }
        }

        /// <summary>
        /// Returned as a constant, so every ConnectionLogRow reports the same table name whichever
        /// DataRow it wraps.
        /// </summary>
        public override string TableName
        {
            get
            {
                return "ConnectionLog";
            }
        }

        /// <summary>
        /// A null view gives null back instead of throwing, so callers must check the result before
        /// using it.
        /// </summary>
        public static ConnectionLogRow FromDataRowView(DataRowView dataRowView)
        {
            if (dataRowView == null)
            {
                return null;
            }
            // Built on the view's underlying Row rather than the view, so the wrapper uses the
            // same DataRow the view exposes.
            return new ConnectionLogRow(dataRowView.Row);
        }

        /// <summary>
        /// Hands the row to DataRowWrapper; every typed accessor above goes through the base's
        /// field helpers.
        /// </summary>
        public ConnectionLogRow(DataRow dataRow) : base(dataRow)
        {
        }

        /// <summary>
        /// Leaves setup to DataRowWrapper's parameterless constructor; this class declares no
        /// fields of its own, so nothing else needs initialising.
        /// </summary>
        public ConnectionLogRow()
        {
        }
    }
}
