/*
 * Holds the settings of a root connection: credentials, handbook templates and style sheets,
 * tree-view column labels, proxy settings and per-right data source permissions. The password is
 * kept only as SafePassword, encrypted with EncryptBasic and a fixed salt. Permissions live in a
 * private list. SetSecurityOverride rewrites the entry for one right through ReplacePermission and
 * RemovePermission, and GetSecurityOverride reads it back. Clone copies that list item by item.
 * The overridden Set*Value methods take a value only when the connection type is Root.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	public partial class RootConnection : BaseConnection
	{
		public RootConnection()
		{
			// These defaults mirror the DefaultValue attributes, so members that XmlSerializer
			// omitted because they equaled their default read back the same.
			this.UserName = string.Empty;
			this.Domain = string.Empty;
			this.SafePassword = string.Empty;
			this.AllowClearPasswordHistory = true;
			this.CustomProxyServerHost = string.Empty;
			this.CustomProxyServerPort = 8999;
			this.TreeViewCustomField1ColumnLabel = string.Empty;
			this.TreeViewCustomField2ColumnLabel = string.Empty;
			this.TreeViewCustomField3ColumnLabel = string.Empty;
		}

		public RootConnection Clone()
		{
			// Each permission is replaced with its own Clone so that edits to the copy's
			// permissions leave the original alone. HandbookStyleSheets, HandbookTemplates and
			// other references stay shared.
			RootConnection result = base.MemberwiseClone() as RootConnection;
			if (result != null)
			{
				result.permissions = this.ClonePermissions();
			}
			return result;
		}

		/// <summary>
		/// Starts from a SecurityOverride built for the given right, then copies Override and Roles
		/// from the first permission with that right. With no match, the values set by the
		/// SecurityOverride constructor come back.
		/// </summary>
		public SecurityOverride GetSecurityOverride(SecurityRoleDataSourceRight right)
		{
			SecurityOverride securityOverride = new SecurityOverride(right);
			foreach (DataSourcePermission dataSourcePermission in this.Permissions)
			{
				if (dataSourcePermission.Right == right)
				{
					securityOverride.Override = dataSourcePermission.Override;
					securityOverride.Roles = dataSourcePermission.Roles;
					break;
				}
			}
			return securityOverride;
		}

		public void SetSecurityOverride(SecurityOverride ovr)
		{
			if (ovr != null)
			{
				// A Custom override with no roles is turned into Default before storing. This
				// changes the caller's object.
				if (ovr.Override == SecurityRoleOverride.Custom && ExtensionUtils.IsEmpty<string>(ovr.Roles))
				{
					ovr.Override = SecurityRoleOverride.Default;
				}
				this.ReplacePermission(ovr);
			}
		}

		[XmlIgnore]
		public bool HandbookStyleSheetsSpecified
		{
			get
			{
				return this.HasHandbookStyleSheets();
			}
			set
			{
			}
		}

		[XmlIgnore]
		public bool HandbookTemplatesSpecified
		{
			get
			{
				return this.HasHandbookTemplates();
			}
			set
			{
			}
		}

		[XmlIgnore]
		public bool PermissionsSpecified
		{
			get
			{
				return this.HasPermissions();
			}
			set
			{
			}
		}

		[DefaultValue(true)]
		public bool AllowClearPasswordHistory { get; set; }

		[DefaultValue(false)]
		public bool AllowDataEntryMultiSelect { get; set; }

		[DefaultValue(false)]
		public bool AllowInformationNote { get; set; }

		[DefaultValue(false)]
		public bool AllowRTF { get; set; }

		[DefaultValue("")]
		public string Description { get; set; }

		/// <summary>The ID of the status every entry of the vault is shown with (empty: none).</summary>
		[DefaultValue("")]
		public string ForceDefaultStatus { get; set; }

		[DefaultValue("")]
		public string ForceDefaultStatusMessage { get; set; }

		[DefaultValue("")]
		public string CustomProxyServerHost { get; set; }

		[DefaultValue(8999)]
		public int CustomProxyServerPort { get; set; }

		[DefaultValue(0)]
		public int DataVersion { get; set; }

		[DefaultValue("")]
		public string Domain { get; set; }

		[DefaultValue("")]
		public string HandbookDefaultCustomTemplateID { get; set; }

		public HandbookStyleSheet[] HandbookStyleSheets { get; set; }

		public HandbookTemplate[] HandbookTemplates { get; set; }

		[DefaultValue(HandbookTemplateType.Tutorial)]
		public HandbookTemplateType HandbookTemplateType { get; set; }

		[XmlIgnore]
		public string Password
		{
			get
			{
				if (!string.IsNullOrEmpty(this.SafePassword))
				{
					return Managers.EncryptionManager.DecryptBasic(this.SafePassword, RootConnection.GetSalt());
				}
				return string.Empty;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, RootConnection.GetSalt());
				}
				else
				{
					this.SafePassword = string.Empty;
				}
			}
		}

		/// <summary>
		/// The getter returns a copy of the list. The setter clears the list first, so null or an
		/// empty array leaves no permissions.
		/// </summary>
		public DataSourcePermission[] Permissions
		{
			get
			{
				return this.permissions.ToArray();
			}
			set
			{
				this.permissions.Clear();
				if (!ArrayUtils.IsNullOrEmpty(value))
				{
					this.permissions.AddRange(value);
				}
			}
		}

		[DefaultValue("")]
		public string SafePassword { get; set; }

		[DefaultValue("")]
		public string TreeViewCustomField1ColumnLabel { get; set; }

		[DefaultValue("")]
		public string TreeViewCustomField2ColumnLabel { get; set; }

		[DefaultValue("")]
		public string TreeViewCustomField3ColumnLabel { get; set; }

		[DefaultValue("")]
		public string UserName { get; set; }

		private List<DataSourcePermission> ClonePermissions()
		{
			List<DataSourcePermission> list = new List<DataSourcePermission>();
			foreach (DataSourcePermission dataSourcePermission in this.permissions)
			{
				list.Add(dataSourcePermission.Clone());
			}
			return list;
		}

		public bool HasHandbookStyleSheets()
		{
			return !ArrayUtils.IsNullOrEmpty(this.HandbookStyleSheets);
		}

		public bool HasHandbookTemplates()
		{
			return !ArrayUtils.IsNullOrEmpty(this.HandbookTemplates);
		}

		public bool HasPermissions()
		{
			return !ArrayUtils.IsNullOrEmpty<DataSourcePermission>(this.permissions);
		}

		private static string GetSalt()
		{
			return "ROOT_CONNECTION_SALT_PLACEHOLDER";
		}

		/// <summary>
		/// The old entry for the right is always removed first. If the new permission IsEmpty, the
		/// right ends up with no entry, and GetSecurityOverride then reports the constructor's
		/// defaults for it.
		/// </summary>
		private void ReplacePermission(SecurityOverride so)
		{
			if (so == null)
			{
				return;
			}
			this.RemovePermission(so.Right);
			DataSourcePermission dataSourcePermission = so.GetDataSourcePermission();
			if (dataSourcePermission.IsEmpty)
			{
				return;
			}
			this.permissions.Add(dataSourcePermission);
		}

		private void RemovePermission(SecurityRoleDataSourceRight right)
		{
			// Stops after the first match, so duplicates loaded through the Permissions setter for
			// the same right would remain.
			for (int i = 0; i < this.permissions.Count; i++)
			{
				if (this.permissions[i].Right == right)
				{
					this.permissions.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary>
		/// Acts only for ConnectionType.Root. A null value returns false and leaves Domain
		/// unchanged, while an empty string is accepted; connection and argsString are not read.
		/// </summary>
		protected internal override bool SetDomainValue(Connection connection, ConnectionType connectionType, string argsString, string domainPtIns)
		{
			if (connectionType != ConnectionType.Root)
			{
				return false;
			}
			if (domainPtIns == null)
			{
				return false;
			}
			this.Domain = domainPtIns;
			return true;
		}

		protected internal override bool SetPasswordValue(Connection connection, ConnectionType connectionType, string argsString, string passwordPtIns)
		{
			if (connectionType != ConnectionType.Root)
			{
				return false;
			}
			if (passwordPtIns == null)
			{
				return false;
			}
			// Goes through the Password setter so the value is stored encrypted in SafePassword.
			this.Password = passwordPtIns;
			return true;
		}

		/// <summary>
		/// Same rules as SetDomainValue, applied to UserName.
		/// </summary>
		protected internal override bool SetUserNameValue(Connection connection, ConnectionType connectionType, string argsString, string usernamePtIns)
		{
			if (connectionType != ConnectionType.Root)
			{
				return false;
			}
			if (usernamePtIns == null)
			{
				return false;
			}
			this.UserName = usernamePtIns;
			return true;
		}

		/// <summary>
		/// Not readonly because Clone assigns a fresh list to the copy.
		/// </summary>
		private List<DataSourcePermission> permissions = new List<DataSourcePermission>();
	}
}
