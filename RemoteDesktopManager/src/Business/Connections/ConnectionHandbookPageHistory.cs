/*
 * Holds one saved revision of a handbook page, built either by XML deserialization or from a
 * database row through FromDataRow. The constructor gives the record a fresh GUID string as ID,
 * empty strings for the text fields and IsRevertable true. FromDataRow starts from those defaults
 * and overwrites a field only when its column holds a value that is not null, DBNull or empty.
 * DisplayName and HistoryTypeDescription turn Name and HistoryType into UI text, and ToString
 * returns DisplayName.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.ComponentModel;

using Daldevel.Utils;

using D = System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business.Connections
{
    [Serializable]
    [XmlSerializerAssemblyAttribute(AssemblyName="Core.XmlSerializers")]
    public class ConnectionHandbookPageHistory {

        /// <summary>
        /// The empty-string defaults keep Name and HistoryType from being null, which DisplayName
        /// (Name.EndsWith) and HistoryTypeDescription (HistoryType.ToLower) rely on unless a caller
        /// assigns null later.
        /// </summary>
        public ConnectionHandbookPageHistory() {
            this.ID = Guid.NewGuid().ToString();
			this.Data = String.Empty;
			this.HistoryType = String.Empty;
			this.ModifiedLoggedUsername = String.Empty;
			this.ModifiedUsername = String.Empty;
			this.Name = String.Empty;
			this.IsRevertable = true;
        }

        public string ConnectionHandbookPageID {
            get;
            set;
        }

        public string ConnectionID {
            get;
            set;
        }

        [DefaultValue("")]
        public string Data {
            get;
            set;
        }

        public string DisplayName {
            get {
				// The match on "Home" is exact and case-sensitive, so "home" falls through. A name
				// such as "Site.rdm" (length 8) becomes Substring(0, 4), giving "Site".
				if (this.Name == @"Home") {
					return Properties.UIResources.lblHome;
				} else if (this.Name.EndsWith(".rdm")) {
                    return this.Name.Substring(0, this.Name.Length - 4);
                } else {
                    return this.Name;
                }
            }
        }

        [DefaultValue("")]
        public string HistoryType {
            get;
            set;
        }

        public string HistoryTypeDescription {
            get {
                // The code is lowercased first, so "U" and "u" both give the update label; any
                // other code, including an empty one, gives null.
                switch (this.HistoryType.ToLower()) {
					case "u":
						return Properties.UIResources.lblUpdate;
	                case "i":
		                return Properties.UIResources.lblInsert;
	                case "d":
		                return Properties.UIResources.lblDelete;
	                case "r":
		                return Properties.UIResources.lblResurrect;
	                default:
						return null;
                }
            }
        }

        public string ID {
            get;
            set;
        }

        public bool IsRevertable {
            get;
            set;
        }

        /// <summary>
        /// The revision of the page this record holds; revision 1 is the page's creation.
        /// </summary>
        public int Version {
            get;
            set;
        }

        public DateTime LocalModifiedDate {
            get {
                // ToLocalTime treats a DateTime whose Kind is Unspecified as UTC, so a date parsed
                // without an offset is shifted as if it were UTC.
                return this.ModifiedDate.ToLocalTime();
            }
        }

        public DateTime ModifiedDate {
            get;
            set;
        }

        public DateTime CreationDate {
            get;
            set;
        }

        public string CreationUsername {
            get;
            set;
        }

        public string CreationLoggedUserName {
            get;
            set;
        }

        /// <summary>The format of Data.</summary>
        public DocumentationType DocumentationType {
            get;
            set;
        }

        [DefaultValue("")]
        public string ModifiedLoggedUsername {
            get;
            set;
        }

        [DefaultValue("")]
        public string ModifiedUsername {
            get;
            set;
        }

        [DefaultValue("")]
        public string Name {
            get;
            set;
        }
        
        /// <summary>
        /// Reads only the ID, HistoryType, ConnectionHandbookPageID, ConnectionID, Name, Data,
        /// ModifiedDate, ModifiedUsername, ModifiedLoggedUsername and IsRevertable columns;
        /// Version, CreationDate, the creation user names and DocumentationType stay at their
        /// defaults. Each named column must exist in the row's table, or the DataRow indexer
        /// throws.
        /// </summary>
        public static ConnectionHandbookPageHistory FromDataRow(DataRow dr) {

            ConnectionHandbookPageHistory ent = new ConnectionHandbookPageHistory();

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dr["ID"])) {
				ent.ID = dr["ID"].ToString();
			}

			if (!DataSetUtils.IsNullOrDBNullOrEmpty(dr["HistoryType"])) {
				ent.HistoryType = dr["HistoryType"].ToString();
			}

			if (!DataSetUtils.IsNullOrDBNullOrEmpty(dr["ConnectionHandbookPageID"])) {
				ent.ConnectionHandbookPageID = dr["ConnectionHandbookPageID"].ToString();
			}

			if (!DataSetUtils.IsNullOrDBNullOrEmpty(dr["ConnectionID"])) {
				ent.ConnectionID = dr["ConnectionID"].ToString();
			}

			if (!DataSetUtils.IsNullOrDBNullOrEmpty(dr["Name"])) {
				ent.Name = dr["Name"].ToString();
			}

			if (!DataSetUtils.IsNullOrDBNullOrEmpty(dr["Data"])) {
				ent.Data = dr["Data"].ToString();
			}

			if (!DataSetUtils.IsNullOrDBNullOrEmpty(dr["ModifiedDate"])) {
				// DateTime.Parse uses the current culture and throws FormatException if the
				// column's text cannot be read as a date.
				ent.ModifiedDate = DateTime.Parse(dr["ModifiedDate"].ToString());
			}

			if (!DataSetUtils.IsNullOrDBNullOrEmpty(dr["ModifiedUsername"])) {
				ent.ModifiedUsername = dr["ModifiedUsername"].ToString();
			}

			if (!DataSetUtils.IsNullOrDBNullOrEmpty(dr["ModifiedLoggedUsername"])) {
				ent.ModifiedLoggedUsername = dr["ModifiedLoggedUsername"].ToString();
			}

			// Passes true, the same value the constructor sets.
			ent.IsRevertable = dr.GetBoolean("IsRevertable", true);

			return ent;
        }

        public override string ToString() {
            return this.DisplayName;
        }
    }
}
