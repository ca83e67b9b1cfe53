/*
 * Holds one recorded version of a connection entry, filled column by column from a DataRow by
 * FromDataRow, and turns its stored fields into display values: history-kind labels,
 * connection-type labels from the enum or an add-on name lookup, local-time dates and a display
 * name. The MetaData string is parsed on first use into an RDMOConnectionMetaData object. That
 * object is cached per instance and feeds SharedTemplate and NameFull. The list of metadata
 * property names used during parsing is shared by all instances and built once under a lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	public class ConnectionHistoryEntity
	{
		private static string DALDEVEL_NAMESPACE;

		/// <summary>
		/// Property names of RDMOConnectionMetaData, filled lazily by GetMetaDataFromString and
		/// then reused by every instance and thread.
		/// </summary>
		private static string[] rdmoConnectionMetaDataProperties;

		/// <summary>
		/// Per-instance cache behind MetaDataObject; it stays null until a non-empty MetaData has
		/// been parsed.
		/// </summary>
		private RDMOConnectionMetaData metaData;

		/// <summary>
		/// Guards the one-time fill of rdmoConnectionMetaDataProperties; the static constructor
		/// creates it before any parse can run.
		/// </summary>
		private static readonly object rdmoConnectionMetaDataPropertiesLock;

		public Guid ConnectionID { get; set; }

		[DefaultValue("")]
		public string ConnectionMasterSubType { get; set; }

		[DefaultValue("")]
		public string ConnectionSubType { get; set; }

		/// <summary>
		/// With no subtype, the label comes from the ConnectionType enum. With a subtype, it is
		/// the name of the add-on that subtype names.
		/// ConnectionType must hold a value here, or .Value throws.
		/// </summary>
		public string ConnectionTypeDescription
		{
			get
			{
				return GetConnectionTypeDescription(AddOnManager.AddOnName);
			}
		}

		/// <summary>
		/// The delegate lets callers supply the add-on lookup, and it runs only when
		/// ConnectionSubType is non-empty. For example, with an empty subtype the enum text is
		/// returned and getAddOnName is never called.
		/// </summary>
		public string GetConnectionTypeDescription(Func<string, string> getAddOnName)
		{
			ConnectionType value = (ConnectionType)this.ConnectionType.Value;
			if (string.IsNullOrEmpty(this.ConnectionSubType))
			{
				return LocalizationManager.GetEnumText(value);
			}
			return getAddOnName(this.ConnectionSubType);
		}

		/// <summary>
		/// Unlike GetConnectionTypeDescription, this does not throw on a null ConnectionType;
		/// GetValueOrDefault passes 0 cast to the enum instead.
		/// </summary>
		public ImagePaletteType GetImagePaletteType(Func<ConnectionType, ImagePaletteType> getImagePaletteType)
		{
			return getImagePaletteType((ConnectionType)this.ConnectionType.GetValueOrDefault());
		}

		/// <summary>
		/// A null ConnectionType becomes 0 here as well, and both subtype strings are passed
		/// through unchanged.
		/// </summary>
		public string GetSvgName(Func<ConnectionType, string, string, string> getDefaultSvgName)
		{
			return getDefaultSvgName((ConnectionType)this.ConnectionType.GetValueOrDefault(), this.ConnectionSubType, this.ConnectionMasterSubType);
		}

		public int? ConnectionType { get; set; }

		public DateTime? CreationDate { get; set; }

		/// <summary>CreationDate (stored in UTC) in local time.</summary>
		public DateTime? CreationDateLocal => this.CreationDate?.ToLocalTime();

		[DefaultValue("")]
		public string Data { get; set; }

		[DefaultValue("")]
		public string Description { get; set; }

		[DefaultValue(false)]
		public bool EventProcessed { get; set; }

		public DateTime? Expiration { get; set; }

		[DefaultValue("")]
		public string GroupName { get; set; }

		[DefaultValue("")]
		public string Groups { get; set; }

		/// <summary>
		/// The entry's parent (a sub-entry's owner) when the version was recorded; null for none.
		/// </summary>
		public Guid? ParentID { get; set; }

		/// <summary>The Hub's id of this history record.</summary>
		public Guid Uuid { get; set; }

		[DefaultValue("")]
		public string HistoryType { get; set; }

		/// <summary>
		/// Returns a UI label for the history kind, or null when the kind is not recognised.
		/// </summary>
		public string HistoryTypeDescription
		{
			get
			{
				// Lowercasing makes the match case-insensitive, so "Update" and "UPDATE" both give
				// lblUpdate. Any value outside the five handled kinds, including the empty
				// default, falls through to null.
				string text = this.HistoryType.ToLower();
				if (text != null)
				{
					if (!(text == "update"))
					{
						if (text == "insert")
						{
							return UIResources.lblInsert;
						}
						if (text == "delete")
						{
							return UIResources.lblDelete;
						}
						if (text == "resurrect")
						{
							return UIResources.lblResurrect;
						}
						if (text == "moverepository")
						{
							return UIResources.lblMoveRepository;
						}
					}
					else
					{
						return UIResources.lblUpdate;
					}
				}
				return null;
			}
		}

		[DefaultValue(0)]
		public int ID { get; set; }

		public byte[] Image { get; set; }

		public bool? IsSubConnection { get; set; }

		public bool? IsTemplate { get; set; }

		[DefaultValue("")]
		public string Keywords { get; set; }

		[DefaultValue("")]
		public string MetaData { get; set; }

		/// <summary>
		/// Parses MetaData only once. After that, the cached object is returned even if MetaData is
		/// later reassigned, for example by FromDataRow. An empty MetaData returns null without
		/// caching, and so does a null parse result, so the next read checks again.
		/// </summary>
		public RDMOConnectionMetaData MetaDataObject
		{
			get
			{
				if (this.metaData != null)
				{
					return this.metaData;
				}
				if (string.IsNullOrEmpty(this.MetaData))
				{
					return null;
				}
				this.metaData = ConnectionHistoryEntity.GetMetaDataFromString(this.MetaData);
				return this.metaData;
			}
		}

		public DateTime ModifiedDate { get; set; }

		/// <summary>ModifiedDate (stored in UTC) in local time.</summary>
		public DateTime ModifiedDateLocal => this.ModifiedDate.ToLocalTime();

		[DefaultValue("")]
		public string ModifiedLoggedUserName { get; set; }

		[DefaultValue("")]
		public string ModifiedUsername { get; set; }

		[DefaultValue("")]
		public string Name { get; set; }

		/// <summary>
		/// Trace: a Name of "Web" returns "Web". With an empty Name, SharedTemplate is true, so the
		/// metadata Name is returned when it is set, and otherwise the template placeholder wrapped
		/// in angle brackets.
		/// </summary>
		public string NameFull
		{
			get
			{
				string text = this.Name;
				if (!string.IsNullOrEmpty(text))
				{
					return text;
				}
				if (!this.SharedTemplate)
				{
					return string.Empty;
				}
				if (this.MetaDataObject == null || string.IsNullOrEmpty(this.MetaDataObject.Name))
				{
					return "<" + UIResources.gbDatabaseTemplate + ">";
				}
				return this.MetaDataObject.Name;
			}
		}

		public Guid? OriginalRepositoryID { get; set; }

		public Guid? PermissionCacheID { get; set; }

		public Guid? RepositoryID { get; set; }

		public Guid? SecurityGroup { get; set; }

		/// <summary>
		/// True whenever Name is empty, or when parsed metadata marks the entry as a shared
		/// template. Reading it may trigger the MetaDataObject parse.
		/// </summary>
		public bool SharedTemplate
		{
			get
			{
				if (this.MetaDataObject != null)
				{
					return this.MetaDataObject.SharedTemplate || string.IsNullOrEmpty(this.Name);
				}
				return string.IsNullOrEmpty(this.Name);
			}
		}

		public int? SortPriority { get; set; }

		[DefaultValue("")]
		public string Status { get; set; }

		[DefaultValue("")]
		public string StatusMessage { get; set; }

		[DefaultValue("")]
		public string UrlLink { get; set; }

		public byte[] Version { get; set; }

		// The attachment version saved with this history row; the history views open it with Attachment.GetDocument.
		public int? AttachmentHistoryID { get; set; }

		static ConnectionHistoryEntity()
		{
			rdmoConnectionMetaDataPropertiesLock = new object();
		}

		/// <summary>
		/// Gives every string property the same empty value its DefaultValue attribute declares, so
		/// a new instance has no null strings.
		/// </summary>
		public ConnectionHistoryEntity()
		{
			this.ConnectionMasterSubType = string.Empty;
			this.ConnectionSubType = string.Empty;
			this.Data = string.Empty;
			this.Description = string.Empty;
			this.GroupName = string.Empty;
			this.Groups = string.Empty;
			this.HistoryType = string.Empty;
			this.Keywords = string.Empty;
			this.MetaData = string.Empty;
			this.ModifiedLoggedUserName = string.Empty;
			this.ModifiedUsername = string.Empty;
			this.Name = string.Empty;
			this.Status = string.Empty;
			this.StatusMessage = string.Empty;
			this.UrlLink = string.Empty;
		}

		/// <summary>
		/// Returns null for null input. Otherwise it hands the rewritten string to
		/// SerializationManager.LoadObjectFromString.
		/// </summary>
		public static RDMOConnectionMetaData GetMetaDataFromString(string value)
		{
			string result = value;
			if (result == null)
			{
				return null;
			}
			// Double-checked locking keeps the reflection call to a single run when threads race
			// on the first parse.
			if (ConnectionHistoryEntity.rdmoConnectionMetaDataProperties == null)
			{
				lock (ConnectionHistoryEntity.rdmoConnectionMetaDataPropertiesLock)
				{
					if (ConnectionHistoryEntity.rdmoConnectionMetaDataProperties == null)
					{
						ConnectionHistoryEntity.rdmoConnectionMetaDataProperties = ReflectionUtils.GetProperties<RDMOConnectionMetaData>();
					}
				}
			}
			IEnumerable<string> properties = ConnectionHistoryEntity.rdmoConnectionMetaDataProperties;
			// The lambda reassigns the captured result, so each property's pair of Replace calls
			// works on the output left by the previous property.
			ExtensionUtils.ForEach<string>(properties, new Action<string>(property =>
			{
				result = result.Replace(string.Format("", property), string.Format("", property, "")).Replace(string.Format("", property), string.Format("", property, ""));
			}));
			return SerializationManager.LoadObjectFromString<RDMOConnectionMetaData>(result, false);
		}

		/// <summary>
		/// A null row leaves the instance untouched. Only the columns listed below are copied;
		/// other properties such as Image, Keywords and RepositoryID keep their current values.
		/// </summary>
		public void FromDataRow(DataRow row)
		{
			if (row == null)
			{
				return;
			}
			this.ID = DataRowUtils.GetColumnValue<int>(row, "ID", 0);
			this.HistoryType = DataRowUtils.GetColumnValue<string>(row, "HistoryType");
			this.ConnectionID = DataRowUtils.GetColumnValue<Guid>(row, "ConnectionID");
			this.SecurityGroup = DataRowUtils.GetColumnValue<Guid?>(row, "SecurityGroup");
			// Reading as int with a default of 0 and then wrapping it means ConnectionType always
			// holds a value after loading, so ConnectionTypeDescription can call .Value without
			// throwing.
			this.ConnectionType = (int?)DataRowUtils.GetColumnValue<int>(row, "ConnectionType", 0);
			this.ConnectionSubType = DataRowUtils.GetColumnValue<string>(row, "ConnectionSubType");
			this.GroupName = DataRowUtils.GetColumnValue<string>(row, "GroupName");
			this.Name = DataRowUtils.GetColumnValue<string>(row, "Name");
			// Read as a non-nullable DateTime and then wrapped, so CreationDate is never null
			// after loading.
			this.CreationDate = (DateTime?)DataRowUtils.GetColumnValue<DateTime>(row, "CreationDate");
			this.Description = DataRowUtils.GetColumnValue<string>(row, "Description");
			this.ModifiedDate = DataRowUtils.GetColumnValue<DateTime>(row, "ModifiedDate");
			this.ModifiedUsername = DataRowUtils.GetColumnValue<string>(row, "ModifiedUsername");
			this.ModifiedLoggedUserName = DataRowUtils.GetColumnValue<string>(row, "ModifiedLoggedUserName");
			// Assigning MetaData here does not clear an already cached metaData object.
			this.MetaData = DataRowUtils.GetColumnValue<string>(row, "MetaData");
			this.Data = DataRowUtils.GetColumnValue<string>(row, "Data");
			this.AttachmentHistoryID = DataRowUtils.GetColumnValue<int?>(row, "AttachmentHistoryID");
		}

        // Read and written by the macOS editors (Client.Scaffolds models).
        public string SvgName { get; set; }
	}
}
