/*
 * Describes a group entry that, beyond acting as a folder, can carry a host, credentials and a
 * database connection string, and is saved with XmlSerializer. Password and ConnectionString are
 * plain-text views that encrypt into SafePassword and SafeConnectionString, the forms actually
 * serialized. Connection-string settings are exchanged with DataConnectionString objects in both
 * directions. IsEmpty reports whether the group still matches a plain folder with default values.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
	public partial class GroupConnection : BaseConnection
    {
		#region Members
		public GroupConnection()
		{
			this.ConnectionSubType = string.Empty;
			this.Host = string.Empty;
			this.IP = string.Empty;
			// Going through the setter leaves SafePassword empty. AllowAddEntryInGroup starts
			// true, which is the value IsEmpty expects.
			this.Password = string.Empty;
			this.Domain = string.Empty;
			this.UserName = string.Empty;
			this.SafeConnectionString = string.Empty;
			this.AllowAddEntryInGroup = true;
		}
		#endregion

		#region Methods
		public override void ResetUsernamePasswordField()
		{
			base.ResetUsernamePasswordField();
			this.UserName = string.Empty;
			this.Domain = string.Empty;
		}

		public override void ResetPasswordField()
		{
			base.ResetPasswordField();
			this.Password = string.Empty;
		}

		/// <summary>
		/// MemberwiseClone gives a shallow copy. Every field declared in this class is a string,
		/// bool or enum, so none of them share mutable state with the source.
		/// </summary>
		public GroupConnection Copy()
		{
			GroupConnection conn = (this.MemberwiseClone() as GroupConnection);
			return conn;
		}

		/// <summary>
		/// A null argument leaves the entry unchanged. ConnectionString goes through its encrypting
		/// setter, so SafeConnectionString is updated.
		/// </summary>
		public void SetDataConnectionString(DataConnectionString connectionString)
		{
			if (connectionString == null)
				return;

			this.DataProviderType = connectionString.DataProviderType;
			this.DataSourceType = connectionString.DataSourceType;
			this.ConnectionString = connectionString.ConnectionString;
		}

		/// <summary>
		/// Returns a new object holding the decrypted text. Edits to it reach this entry only when
		/// passed back through SetDataConnectionString.
		/// </summary>
		public DataConnectionString WorkingConnectionString()
		{
			return new DataConnectionString {DataProviderType = this.DataProviderType, DataSourceType = this.DataSourceType, ConnectionString = this.ConnectionString};

		}

		/// <summary>
		/// Takes the domain only for a joined type of Group and a non-null value, and returns
		/// whether it was stored. An empty string is accepted and clears Domain.
		/// </summary>
		protected internal override bool SetConnectionFieldDomain(Connection connection, ConnectionType joinedType, string joinedName,string domain)
		{
		    if (joinedType != ConnectionType.Group)
		        return false;

			if (domain == null) return false;
				this.Domain = domain;
		    return true;
		}

		/// <summary>
		/// Same gate as SetConnectionFieldDomain; an empty password clears SafePassword through the
		/// setter.
		/// </summary>
		protected internal override bool SetConnectionFieldPassword(Connection connection, ConnectionType joinedType, string joinedName, string password)
		{
			if (joinedType != ConnectionType.Group)
				return false;

			if (password == null) return false;
				this.Password = password;
			return true;
		
		}

		protected internal override bool SetConnectionFieldUsername(Connection connection, ConnectionType joinedType, string joinedName, string username)
		{
			if (joinedType != ConnectionType.Group)
				return false;

			if (username == null) return false;
				this.UserName = username;
			return true;
		}

		/// <summary>
		/// Key passed to EncryptBasic and DecryptBasic for both encrypted properties of this class.
		/// </summary>
		private static string GetGroupConnectionKey16Chars()
		{
			return "GROUP_KEY_PLACEHOLDER";
		}

		#endregion

		#region Properties
		[DefaultValue("")]
		public string Host { get; set; }

		[DefaultValue("")]
		public string IP { get; set; }

		/// <summary>
		/// Reading decrypts SafePassword and writing encrypts into it. Null or empty maps to empty
		/// both ways without calling EncryptionManager.
		/// </summary>
		[XmlIgnore]
		public string Password
		{
			get
			{
				if (string.IsNullOrEmpty(this.SafePassword))
					return string.Empty;

				return Managers.EncryptionManager.DecryptBasic(this.SafePassword, GroupConnection.GetGroupConnectionKey16Chars());
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					this.SafePassword = string.Empty;
				else
					this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, GroupConnection.GetGroupConnectionKey16Chars());
			}
		}

		[DefaultValue("")]
		public string Domain { get; set; }

		[DefaultValue("")]
		public string UserName { get; set; }

		[DefaultValue("")]
		public string SafePassword { get; set; }

		[DefaultValue("")]
		public string SafeConnectionString { get; set; }

		/// <summary>
		/// Same rule as Password, backed by SafeConnectionString.
		/// </summary>
		[XmlIgnore]
		public string ConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafeConnectionString))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafeConnectionString, GroupConnection.GetGroupConnectionKey16Chars());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.SafeConnectionString = string.Empty;
                else
                    this.SafeConnectionString = Managers.EncryptionManager.EncryptBasic(value, GroupConnection.GetGroupConnectionKey16Chars());
			}
		}

		[DefaultValue(false)]
		public bool IsCredendialOnly { get; set; }

		[DefaultValue(false)]
		public bool IsSessionToolOnly { get; set; }

		[DefaultValue(GroupConnectionType.Folder)]
		public GroupConnectionType GroupType { get; set; }

		[DefaultValue("")]
		public string ConnectionSubType { get; set; }

		[DefaultValue(ConnectionStringDataProviderType.SqlDataProvider)]
		public ConnectionStringDataProviderType DataProviderType { get; set; }

		[DefaultValue(ConnectionStringDataSourceType.SqlDataSource)]
		public ConnectionStringDataSourceType DataSourceType { get; set; }

		[DefaultValue(true)]
		public bool AllowAddEntryInGroup { get; set; }

		[DefaultValue(GroupEntryAction.Default)]
		public GroupEntryAction DefaultAction { get; set; }

		/// <summary>
		/// XmlIgnore, so it is never saved, and IsEmpty does not look at it.
		/// </summary>
		[XmlIgnore]
		public bool IsVirtual { get; set; }

        /// <summary>
        /// True only for a Folder whose stored fields all equal their defaults: empty strings,
        /// AllowAddEntryInGroup true, both Only flags false, the Sql provider and source types, and
        /// the Default action. It checks the Safe fields, so no decryption runs. For example, a
        /// Folder with only Domain set to "corp" returns false.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (this.GroupType != GroupConnectionType.Folder)
                    return false;

                if (!string.IsNullOrEmpty(this.ConnectionSubType))
                    return false;

                if (!string.IsNullOrEmpty(this.Host))
                    return false;

                if (!string.IsNullOrEmpty(this.UserName))
                    return false;

                if (!string.IsNullOrEmpty(this.SafePassword))
                    return false;

                if (!string.IsNullOrEmpty(this.SafeConnectionString))
                    return false;

                if (!string.IsNullOrEmpty(this.IP))
                    return false;

                if (!string.IsNullOrEmpty(this.Domain))
                    return false;

                if (this.AllowAddEntryInGroup != true)
                    return false;

                if (this.IsCredendialOnly != false)
                    return false;

                if (this.IsSessionToolOnly != false)
                    return false;

                if (this.DataProviderType != ConnectionStringDataProviderType.SqlDataProvider)
                    return false;

                if (this.DataSourceType != ConnectionStringDataSourceType.SqlDataSource)
                    return false;

                if (this.DefaultAction != GroupEntryAction.Default)
                    return false;

                return true;
            }
        }
        #endregion
    }
}
