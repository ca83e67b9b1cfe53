/*
 * Gives typed access to one row of the UserProfiles table through the DataRowWrapper base. Each
 * property reads or writes the column named by the string literal in its accessors, using the base
 * class's typed get and set helpers. A property and its column are tied together only through that
 * literal. A wrapper can be built around an existing DataRow, around the row behind a DataRowView,
 * or with no row.
 */
using System;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class UserProfileRow : DataRowWrapper
    {
        /// <summary>
        /// The row is handed to the base class, whose helpers every property accessor uses.
        /// </summary>
        public UserProfileRow(DataRow dataRow) : base(dataRow)
        {
        }

        public UserProfileRow()
        {
        }

        /// <summary>
        /// Every property follows this pattern: the getter and setter pass the same literal column
        /// name to the matching typed base helper, so both must change together.
        /// </summary>
        public string Email
        {
            get
            {
                return this.GetStringField("Email");
            }
            set
            {
                this.SetStringField("Email", value);
            }
        }

        public string Address
        {
            get
            {
                return this.GetStringField("Address");
            }
            set
            {
                this.SetStringField("Address", value);
            }
        }

        public string CellPhone
        {
            get
            {
                return this.GetStringField("CellPhone");
            }
            set
            {
                this.SetStringField("CellPhone", value);
            }
        }

        public string CompanyName
        {
            get
            {
                return this.GetStringField("CompanyName");
            }
            set
            {
                this.SetStringField("CompanyName", value);
            }
        }

        public string CountryCode
        {
            get
            {
                return this.GetStringField("CountryCode");
            }
            set
            {
                this.SetStringField("CountryCode", value);
            }
        }

        public string CountryName
        {
            get
            {
                return this.GetStringField("CountryName");
            }
            set
            {
                this.SetStringField("CountryName", value);
            }
        }

        /// <summary>
        /// Exposed as a non-nullable DateTime; how an empty column is mapped is decided by the base
        /// helper.
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                return this.GetDateTimeField("CreationDate");
            }
            set
            {
                this.SetDateTimeField("CreationDate", value);
            }
        }

        public string Fax
        {
            get
            {
                return this.GetStringField("Fax");
            }
            set
            {
                this.SetStringField("Fax", value);
            }
        }

        public string FirstName
        {
            get
            {
                return this.GetStringField("FirstName");
            }
            set
            {
                this.SetStringField("FirstName", value);
            }
        }

        public string GravatarEmail
        {
            get
            {
                return this.GetStringField("GravatarEmail");
            }
            set
            {
                this.SetStringField("GravatarEmail", value);
            }
        }

        /// <summary>
        /// ID and UserID are separate Guid columns read and written independently, and nothing here
        /// keeps them in step.
        /// </summary>
        public Guid ID
        {
            get
            {
                return this.GetGuidField("ID");
            }
            set
            {
                this.SetGuidField("ID", value);
            }
        }

        public string LastName
        {
            get
            {
                return this.GetStringField("LastName");
            }
            set
            {
                this.SetStringField("LastName", value);
            }
        }

        public string Name
        {
            get
            {
                return this.GetStringField("Name");
            }
            set
            {
                this.SetStringField("Name", value);
            }
        }

        public string Phone
        {
            get
            {
                return this.GetStringField("Phone");
            }
            set
            {
                this.SetStringField("Phone", value);
            }
        }

        public string State
        {
            get
            {
                return this.GetStringField("State");
            }
            set
            {
                this.SetStringField("State", value);
            }
        }

        /// <summary>
        /// Exposed as a plain bool, not a nullable one.
        /// </summary>
        public bool SubscribeToNewsletter
        {
            get
            {
                return this.GetBoolField("SubscribeToNewsletter");
            }
            set
            {
                this.SetBoolField("SubscribeToNewsletter", value);
            }
        }

        public Guid UserID
        {
            get
            {
                return this.GetGuidField("UserID");
            }
            set
            {
                this.SetGuidField("UserID", value);
            }
        }

        /// <summary>
        /// The column literal is "Workphone" with a lowercase p; renaming the property must keep
        /// this string matching the table's column.
        /// </summary>
        public string Workphone
        {
            get
            {
                return this.GetStringField("Workphone");
            }
            set
            {
                this.SetStringField("Workphone", value);
            }
        }

        /// <summary>
        /// Returns the fixed name "UserProfiles" for every instance, whatever row it wraps.
        /// </summary>
        public override string TableName
        {
            get
            {
                return "UserProfiles";
            }
        }

        /// <summary>
        /// A null view gives null; otherwise the wrapper is built on dataRowView.Row, the DataRow
        /// behind the view, so no values are copied out.
        /// </summary>
        public static UserProfileRow FromDataRowView(        DataRowView dataRowView)
        {
            if (dataRowView == null)
            {
                return null;
            }

            return new UserProfileRow(dataRowView.Row);
        }


    }
}
