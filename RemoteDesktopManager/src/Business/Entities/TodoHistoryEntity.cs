using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class TodoHistoryEntity
    {
        public TodoHistoryEntity()
        {
            Comment = string.Empty;
            CreatedByLoggedUserName = string.Empty;
            CreatedByUserName = string.Empty;
            CustomField1 = string.Empty;
            CustomField2 = string.Empty;
            CustomField3 = string.Empty;
            Data = string.Empty;
            HistoryType = string.Empty;
            ModifiedLoggedUserName = string.Empty;
            ModifiedUsername = string.Empty;
            Name = string.Empty;
        }

        public Guid? AssignedToUserID { get; set; }

        /// <summary>
        /// Not written by XmlSerializer and not set by the constructor, so it stays null until
        /// assigned; the two connection names below behave the same way.
        /// </summary>
        [XmlIgnore]
        public string AssignedToUserName { get; set; }

        public DateTime? ClosedDate { get; set; }

        [DefaultValue("")]
        public string Comment { get; set; }

        public Guid? ConnectionID { get; set; }

        [XmlIgnore]
        public string ConnectionGroupName { get; set; }

        [XmlIgnore]
        public string ConnectionName { get; set; }

        [DefaultValue("")]
        public string CreatedByLoggedUserName { get; set; }

        [DefaultValue("")]
        public string CreatedByUserName { get; set; }

        public DateTime? CreationDate { get; set; }

        [DefaultValue("")]
        public string CustomField1 { get; set; }

        [DefaultValue("")]
        public string CustomField2 { get; set; }

        [DefaultValue("")]
        public string CustomField3 { get; set; }

        [DefaultValue("")]
        public string Data { get; set; }

        public DateTime? DueDate { get; set; }

        [DefaultValue(false)]
        public bool EventProcessed { get; set; }

        [DefaultValue("")]
        public string HistoryType { get; set; }

        [DefaultValue(0)]
        public  int ID { get; set; }

        [DefaultValue(false)]
        public bool IsPrivate { get; set; }

        public DateTime ModifiedDate { get; set; }

        [DefaultValue("")]
        public string ModifiedLoggedUserName { get; set; }

        [DefaultValue("")]
        public string ModifiedUsername { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        public Guid? PrimaryTodoUsersID { get; set; }

        public int? Priority { get; set; }

        public Guid? SecurityGroup { get; set; }

        public int? Status { get; set; }

        public Guid TodoID { get; set; }

        public Guid? UserInfoID { get; set; }
    }
}
