/*
 * Carries token and session details for XML serialization under the root element name
 * TokenInfoEntity. The constructor sets every string member to empty, the two guids to Guid.Empty,
 * RepositoryID to null and UserRoles and UserRepositories to zero-length arrays, leaving
 * ProfilerLogs and UserEntity null. These starting values match the DefaultValue attributes, so
 * XmlSerializer leaves untouched members out of the output. The ShouldSerialize methods follow the
 * XmlSerializer naming convention and drop the arrays, a null RepositoryID and an empty TokenID.
 */
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Info;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	[System.Xml.Serialization.XmlRootAttribute(ElementName="TokenInfoEntity")]
	public class RDMOTokenInfoEntity
	{
		/// <summary>
		/// Has neither a DefaultValue attribute nor a ShouldSerialize method, so it is written even
		/// when it is Guid.Empty.
		/// </summary>
		public System.Guid ChangePasswordID { get; set; }
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ClientApplication { get; set; }
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ClientPlatform { get; set; }
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ClientVersion { get; set; }
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool IsPartial { get; set; }
		[System.ComponentModel.DefaultValueAttribute("")]
		public string LocalMachineName { get; set; }
		[System.ComponentModel.DefaultValueAttribute("")]
		public string LocalUserName { get; set; }
		[System.ComponentModel.DefaultValueAttribute("")]
		public string LoginName { get; set; }
		public string[] ProfilerLogs { get; set; }
		[System.ComponentModel.DefaultValueAttribute("")]
		public string PublicIPAddress { get; set; }
		public System.Nullable<System.Guid> RepositoryID { get; set; }
		[System.ComponentModel.DefaultValueAttribute("")]
		public string SafeSessionKey { get; set; }
		public System.Guid TokenID { get; set; }
		public UserEntity UserEntity { get; set; }
		[System.ComponentModel.DefaultValueAttribute("")]
		public string UserID { get; set; }
		[System.ComponentModel.DefaultValueAttribute("")]
		public string UserName { get; set; }
		public System.Guid[] UserRepositories { get; set; }
		public string[] UserRoles { get; set; }
		
		public RDMOTokenInfoEntity()
		{
			ClientApplication = string.Empty;
			ClientPlatform = string.Empty;
			ClientVersion = string.Empty;
			IsPartial = false;
			LocalMachineName = string.Empty;
			LocalUserName = string.Empty;
			LoginName = string.Empty;
			PublicIPAddress = string.Empty;
			RepositoryID = null;
			SafeSessionKey = string.Empty;
			TokenID = System.Guid.Empty;
			UserID = string.Empty;
			UserName = string.Empty;
			// Zero-length arrays make ShouldSerializeUserRoles and ShouldSerializeUserRepositories
			// return false on a fresh instance, as long as ArrayUtils.IsNullOrEmpty treats them as
			// empty.
			UserRoles = new string[0];
			UserRepositories = new System.Guid[0];
			ChangePasswordID = System.Guid.Empty;
		}
		
		public bool ShouldSerializeProfilerLogs()
		{
			// ProfilerLogs starts as null, so it is written only once it is set and
			// ArrayUtils.IsNullOrEmpty returns false for it.
			return (!ArrayUtils.IsNullOrEmpty(ProfilerLogs));
		}

		public bool ShouldSerializeRepositoryID()
		{
			return this.RepositoryID.HasValue;
		}

		public bool ShouldSerializeTokenID()
		{
			// A fresh instance has TokenID set to Guid.Empty and so writes no TokenID element
			// until a real id is assigned.
			return (!(TokenID == System.Guid.Empty));
		}

		public bool ShouldSerializeUserRepositories()
		{
			return (!ArrayUtils.IsNullOrEmpty(UserRepositories));
		}

		public bool ShouldSerializeUserRoles()
		{
			return (!ArrayUtils.IsNullOrEmpty(UserRoles));
		}
		
	}
}
