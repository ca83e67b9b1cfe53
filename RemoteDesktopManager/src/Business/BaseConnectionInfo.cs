/*
 * Keeps a flattened, XML-serializable summary of a connection and converts it to and from the
 * richer Connection and ConnectionInfoEntity objects. Scalar properties are written as XML
 * attributes whose DefaultValue matches what the parameterless constructor assigns, so
 * XmlSerializer leaves unchanged values out and a read-back instance ends up with the same
 * defaults. The two Update overloads copy from a source object and report whether any compared
 * field changed, and the constructors that take a source delegate to them. CreateConnection and
 * CreateConnectionInfoEntity go the other way, each building a fresh object from the stored
 * fields.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// XmlSerializerAssembly points XmlSerializer at a pre-generated serializer assembly named
	/// Core.XmlSerializers instead of generating one at runtime.
	/// </summary>
	[XmlSerializerAssembly("Core.XmlSerializers"), AngularModelGenerator(Includes = new int[] { 0 })]
	public class BaseConnectionInfo
	{
		[XmlAttribute, DefaultValue(ConnectionType.RDPConfigured)]
		public ConnectionType ConnectionType { get; set; }

		// Has no XmlAttribute because XmlSerializer cannot write a nullable DateTime as an
		// attribute, so it becomes an element, written only when ShouldSerializeExpiration allows
		// it.
		public DateTime? Expiration { get; set; }

		[XmlAttribute, DefaultValue("")]
		public string Group { get; set; }

		[XmlAttribute, DefaultValue("")]
		public string ID { get; set; }

		[XmlAttribute, DefaultValue("")]
		public string ImageName { get; set; }

		[XmlAttribute, DefaultValue("")]
		public string MasterSubType { get; set; }

		[XmlAttribute, DefaultValue("")]
		public string Name { get; set; }

		[XmlAttribute, DefaultValue("00000000-0000-0000-0000-000000000000")]
		public string Repository { get; set; }

		[XmlAttribute, DefaultValue("")]
		public string SubType { get; set; }

		[XmlAttribute, DefaultValue(DataEntryConnectionType.Default)]
		public DataEntryConnectionType DataEntryType { get; set; }

		[XmlAttribute, DefaultValue(CredentialResolverConnectionType.Default)]
		public CredentialResolverConnectionType CredentialType { get; set; }

		[XmlAttribute, DefaultValue(DocumentConnectionType.Default)]
		public DocumentConnectionType DocumentType { get; set; }

		[XmlAttribute, DefaultValue(GroupConnectionType.Folder)]
		public GroupConnectionType GroupType { get; set; }

		[XmlAttribute, DefaultValue(ContactConnectionType.Default)]
		public ContactConnectionType ContactType { get; set; }

		[XmlAttribute, DefaultValue(SyncConnectionType.None)]
		public SyncConnectionType SyncType { get; set; }

		[XmlAttribute, DefaultValue( VPNApplication.Microsoft)]
		public VPNApplication VPNApplication { get; set; }

		[XmlAttribute, DefaultValue(SessionToolConnectionType.CommandLine)]
		public SessionToolConnectionType SessionToolType { get; set; }

		// Each assignment mirrors the DefaultValue on its property; if one changes without the
		// other, a value equal to the attribute default is left out of the XML and comes back as
		// the constructor value after a round trip.
		public BaseConnectionInfo()
		{
			this.ID = string.Empty;
			this.Repository = Guid.Empty.ToString();
			this.Name = string.Empty;
			this.Group = string.Empty;
			this.ImageName = string.Empty;
			this.ConnectionType = ConnectionType.RDPConfigured;
			this.MasterSubType = string.Empty;
			this.SubType = string.Empty;
			this.DataEntryType = DataEntryConnectionType.Default;
			this.CredentialType = CredentialResolverConnectionType.Default;
			this.DocumentType = DocumentConnectionType.Default;
			this.GroupType = GroupConnectionType.Folder;
			this.ContactType = ContactConnectionType.Default;
			this.SyncType = SyncConnectionType.None;
			this.VPNApplication = VPNApplication.Microsoft;
			this.SessionToolType = SessionToolConnectionType.CommandLine;
		}

		// Starts from properties at their type defaults and fills them through Update, whose
		// Boolean result is discarded here.
		public BaseConnectionInfo(Connection connection)
		{
			this.Update(connection);
		}

		public BaseConnectionInfo(ConnectionInfoEntity connectionInfo)
		{
			this.Update(connectionInfo);
		}

		// Sets only these four values; every other property keeps its type default (null strings,
		// zero enums) rather than the values the parameterless constructor assigns.
		public BaseConnectionInfo(string id, string name, string group, ConnectionType type)
		{
			this.ID = id;
			this.Name = name;
			this.Group = group;
			this.ConnectionType = type;
		}

		// Builds a Connection marked as coming from an external repository, with the ID turned
		// into a Guid by ToGuid. Only the sub-object matching ConnectionType is created and
		// filled; for example a VPN entry gets a VPNConnection carrying VPNApplication, while
		// DataEntryType, SyncType and the other type settings are not carried over.
		public Connection CreateConnection()
		{
			Connection conn = new Connection();
			conn.Name = this.Name;
			conn.ID = ID.ToGuid();
			conn.Group = this.Group;
			conn.ConnectionType = this.ConnectionType;
			conn.ConnectionSubType = this.SubType;
			conn.RepositoryID = this.Repository;
			conn.IsExternalRepository = true;
			conn.MetaInformation.Expiration = this.Expiration;

			if (conn.ConnectionType == ConnectionType.DataEntry)
			{
				var dataEntryConnection = new DataEntryConnection();
				// The data entry type becomes the single element of ConnectionTypeInfos, paired
				// with an empty string.
				dataEntryConnection.ConnectionTypeInfos = new DataEntryConnectionTypeInfo[] { new DataEntryConnectionTypeInfo(this.DataEntryType, string.Empty) };
				conn.DataEntry = dataEntryConnection;
			}

			if (conn.ConnectionType == ConnectionType.Credential)
			{
				var credentialsConnection = new CredentialsConnection();
				credentialsConnection.CredentialType = CredentialType;
				conn.Credentials = credentialsConnection;
			}

			if (conn.ConnectionType == ConnectionType.Document)
			{
				var documentConnection = new DocumentConnection();
				documentConnection.DocumentType = this.DocumentType;
				conn.Document = documentConnection;
			}

			if (conn.ConnectionType == ConnectionType.Group)
			{
				var groupConnection = new GroupConnection();
				groupConnection.GroupType = this.GroupType;
				conn.GroupDetails = groupConnection;
			}

			if (conn.ConnectionType == ConnectionType.Contact)
			{
				// MetaInformation is replaced by a new object here, which does not carry the
				// Expiration assigned earlier, so Expiration is set again on it.
				var contactConnection = new ConnectionMetaInformation();
				contactConnection.ContactType = this.ContactType;
				contactConnection.Expiration = this.Expiration;
				conn.MetaInformation = contactConnection;
			}


			if (conn.ConnectionType == ConnectionType.Sync)
			{
				var syncConnection = new SyncConnection();
				syncConnection.SyncType = this.SyncType;
				conn.Sync = syncConnection;
			}

			if (conn.ConnectionType == ConnectionType.VPN)
			{
				var vpnConnection = new VPNConnection();
				vpnConnection.Application = this.VPNApplication;
				conn.VPN = vpnConnection;
			}

			if (conn.ConnectionType == ConnectionType.SessionTool)
			{
				var toolConnection = new ToolConnection();
				toolConnection.ConnectionType = SessionToolType;
				conn.Tools = toolConnection;
			}

			return conn;

		}

		// Copies only the common fields: ID and repository as Guids, plus name, group, type,
		// master subtype and expiration; SubType, ImageName and the type-specific settings are not
		// copied.
		public ConnectionInfoEntity CreateConnectionInfoEntity()
		{
			var connectionInfo = new ConnectionInfoEntity()
			{
				MetaData =
				{
					Name = Name
				}
			};

			connectionInfo.ID = ID.ToGuid();
			connectionInfo.MetaData.Group = Group;
			connectionInfo.ConnectionType = ConnectionType;
			connectionInfo.MetaData.ConnectionMasterSubType = MasterSubType;
			connectionInfo.RepositoryID = Repository.ToGuid();
			connectionInfo.MetaData.Expiration = Expiration;
			

			return connectionInfo;
		}


		// XmlSerializer calls ShouldSerialize plus the property name before writing Expiration, so
		// a null Expiration produces no element.
		public bool ShouldSerializeExpiration()
		{
			if (this.Expiration != null)
			{
				return true;
			}

			return false;
		}

		// Sets each property only when it differs from the connection and returns true if at least
		// one did; a null connection returns false with nothing changed. ID is always overwritten
		// with the lower-case Guid string and never counts as a change, so a connection that
		// differs only by ID yields false. Strings are compared with AreCaseInsensitiveEquals,
		// enums and Expiration with !=.
		public bool Update(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}
				
			bool hasUpdatedInfo = false;
			this.ID = connection.ID.ToString().ToLowerInvariant();
			
			if (this.Expiration != connection.MetaInformation.Expiration)
			{
				this.Expiration = connection.MetaInformation.Expiration;
				hasUpdatedInfo = true;
			}
			
			if (!this.Name.AreCaseInsensitiveEquals(connection.Name))
			{
				this.Name = connection.Name;
				hasUpdatedInfo = true;
			}

			if (this.ConnectionType != connection.ConnectionType)
			{
				this.ConnectionType = connection.ConnectionType;
				hasUpdatedInfo = true;
			}

			if (!this.MasterSubType.AreCaseInsensitiveEquals(connection.ConnectionMasterSubType))
			{
				this.MasterSubType = connection.ConnectionMasterSubType;
				hasUpdatedInfo = true;
			}

			// DataEntry, Credentials, Document, GroupDetails, Sync, VPN and Tools are read without
			// null checks, so each must be present on the connection.
			if (this.DataEntryType != connection.DataEntry.CommonConnectionType())
			{
				this.DataEntryType = connection.DataEntry.CommonConnectionType();
				hasUpdatedInfo = true;
			}

			if (this.CredentialType != connection.Credentials.CredentialType)
			{
				this.CredentialType = connection.Credentials.CredentialType;
				hasUpdatedInfo = true;
			}

			if (this.DocumentType != connection.Document.DocumentType)
			{
				this.DocumentType = connection.Document.DocumentType;
				hasUpdatedInfo = true;
			}

			if (this.GroupType != connection.GroupDetails.GroupType)
			{
				this.GroupType = connection.GroupDetails.GroupType;
				hasUpdatedInfo = true;
			}

			if (this.ContactType != connection.MetaInformation.ContactType)
			{
				this.ContactType = connection.MetaInformation.ContactType;
				hasUpdatedInfo = true;
			}

			if (this.SyncType != connection.Sync.SyncType)
			{
				this.SyncType = connection.Sync.SyncType;
				hasUpdatedInfo = true;
			}

			if (this.VPNApplication != connection.VPN.Application)
			{
				this.VPNApplication = connection.VPN.Application;
				hasUpdatedInfo = true;
			}

			if (this.SessionToolType != connection.Tools.ConnectionType)
			{
				this.SessionToolType = connection.Tools.ConnectionType;
				hasUpdatedInfo = true;
			}

			if (!this.SubType.AreCaseInsensitiveEquals(connection.ConnectionSubType))
			{
				this.SubType = connection.ConnectionSubType;
				hasUpdatedInfo = true;
			}

			if (!this.Repository.AreCaseInsensitiveEquals(connection.RepositoryID))
			{
				this.Repository = connection.RepositoryID;
				hasUpdatedInfo = true;
			}

			if (!this.ImageName.AreCaseInsensitiveEquals(connection.ImageName))
			{
				this.ImageName = connection.ImageName;
				hasUpdatedInfo = true;
			}

			if (!this.Group.AreCaseInsensitiveEquals(connection.Group))
			{
				this.Group = connection.Group;
				hasUpdatedInfo = true;
			}

			return hasUpdatedInfo;
		}

		// Follows the same pattern as the Connection overload, but the entity carries fewer
		// fields, so the type-specific settings such as DataEntryType and CredentialType are left
		// untouched. The repository Guid is compared and stored in its string form.
		public bool Update(ConnectionInfoEntity connection)
		{
			if (connection == null)
			{
				return false;
			}

			bool hasUpdatedInfo = false;
			this.ID = connection.ID.ToString().ToLowerInvariant();

			if (this.Expiration != connection.MetaData.Expiration)
			{
				this.Expiration = connection.MetaData.Expiration;
				hasUpdatedInfo = true;
			}

			if (!this.Name.AreCaseInsensitiveEquals(connection.Name))
			{
				this.Name = connection.Name;
				hasUpdatedInfo = true;
			}

			if (this.ConnectionType != connection.ConnectionType)
			{
				this.ConnectionType = connection.ConnectionType;
				hasUpdatedInfo = true;
			}

			if (!this.MasterSubType.AreCaseInsensitiveEquals(connection.MetaData.ConnectionMasterSubType))
			{
				this.MasterSubType = connection.MetaData.ConnectionMasterSubType;
				hasUpdatedInfo = true;
			}

			if (!this.SubType.AreCaseInsensitiveEquals(connection.MetaData.ConnectionSubType))
			{
				this.SubType = connection.MetaData.ConnectionSubType;
				hasUpdatedInfo = true;
			}

			if (!this.Repository.AreCaseInsensitiveEquals(connection.RepositoryID.ToString()))
			{
				this.Repository = connection.RepositoryID.ToString();
				hasUpdatedInfo = true;
			}

			if (!this.ImageName.AreCaseInsensitiveEquals(connection.MetaData.ImageName))
			{
				this.ImageName = connection.MetaData.ImageName;
				hasUpdatedInfo = true;
			}

			if (!this.Group.AreCaseInsensitiveEquals(connection.Group))
			{
				this.Group = connection.Group;
				hasUpdatedInfo = true;
			}

			return hasUpdatedInfo;
		}

	}
}
