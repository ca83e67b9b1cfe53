using Daldevel.Utils;
using System;
using System.ComponentModel;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class TodoEntity
    {
        public TodoEntity()
        {
            Comment = string.Empty;
            CreatedByLoggedUserName = string.Empty;
            CreatedByUserName = string.Empty;
            // Uses UTC rather than local time; a later FromDataRow call replaces it with the
            // stored value.
            CreationDate = DateTime.UtcNow;
            CustomField1 = string.Empty;
            CustomField2 = string.Empty;
            CustomField3 = string.Empty;
            Data = string.Empty;
            ID = Guid.NewGuid();
            ModifiedLoggedUserName = string.Empty;
            ModifiedUsername = string.Empty;
            Name = string.Empty;
        }

        public Guid? AssignedToUserID { get; set; }

        public DateTime? ClosedDate { get; set; }

        [DefaultValue("")]
        public string Comment { get; set; }

        public Guid? ConnectionID { get; set; }

        [DefaultValue("")]
        public string CreatedByLoggedUserName { get; set; }

        [DefaultValue("")]
        public string CreatedByUserName { get; set; }

        public DateTime CreationDate { get; set; }

        [DefaultValue("")]
        public string CustomField1 { get; set; }

        [DefaultValue("")]
        public string CustomField2 { get; set; }

        [DefaultValue("")]
        public string CustomField3 { get; set; }

        [DefaultValue("")]
        public string Data { get; set; }

        public DateTime? DueDate { get; set; }

        public Guid ID { get; set; }

        [DefaultValue(false)]
        public bool IsPrivate { get; set; }

        public DateTime? ModifiedDate { get; set; }

        [DefaultValue("")]
        public string ModifiedLoggedUserName { get; set; }

        [DefaultValue("")]
        public string ModifiedUsername { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        public int? Priority { get; set; }

        public Guid? SecurityGroup { get; set; }

        public int? Status { get; set; }

        public Guid? UserInfoID { get; set; }

        public TodoStatus StatusValue { get { try { if (Status!=null) { return (TodoStatus)Status; } } catch { } return TodoStatus.Open; } }

        #region From Row
        public void FromDataRow(DataRow row)
        {
            // A null row leaves the entity unchanged, keeping the constructor's fresh ID and
            // defaults.
            if (row == null)
                return;

            // Guid columns are read as strings and converted with ToGuid before being assigned to
            // the Guid and nullable Guid properties.
            AssignedToUserID = row.Get<string>("AssignedToUserID").ToGuid();
            ClosedDate = row.Get<DateTime?>("ClosedDate");
            Comment = row.Get<string>("Comment");
            ConnectionID = row.Get<string>("ConnectionID").ToGuid();
            CreatedByLoggedUserName = row.Get<string>("CreatedByLoggedUserName");
            CreatedByUserName = row.Get<string>("CreatedByUserName");
            CreationDate = row.Get<DateTime>("CreationDate");
            CustomField1 = row.Get<string>("CustomField1");
            CustomField2 = row.Get<string>("CustomField2");
            CustomField3 = row.Get<string>("CustomField3");
            Data = row.Get<string>("Data");
            DueDate = row.Get<DateTime?>("DueDate");
            // Replaces the Guid generated by the constructor with the one stored in the row.
            ID = row.Get<string>("ID").ToGuid();
            IsPrivate = row.Get<bool>("IsPrivate");
            ModifiedDate = row.Get<DateTime?>("ModifiedDate");
            ModifiedLoggedUserName = row.Get<string>("ModifiedLoggedUserName");
            ModifiedUsername = row.Get<string>("ModifiedUsername");
            Name = row.Get<string>("Name");
            // Priority and Status are read as nullable ints to match their nullable properties.
            Priority = row.Get<int?>("Priority");
            SecurityGroup = row.Get<string>("SecurityGroup").ToGuid();
            Status = row.Get<int?>("Status");
            UserInfoID = row.Get<string>("UserInfoID").ToGuid();

        }
        #endregion
    }
}
