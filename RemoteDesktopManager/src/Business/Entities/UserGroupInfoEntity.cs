/*
 * Records a user-to-group link: the optional user and group IDs, the add, delete and edit rights
 * the link grants, a settings string and a creation date. Each new instance gets a fresh ID and
 * empty settings.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class UserGroupInfoEntity
	{
		public UserGroupInfoEntity()
		{
			ID = Guid.NewGuid();
			Settings = string.Empty;
		}

		[DefaultValue(false)]
		public bool CanAdd { get; set; }

		[DefaultValue(false)]
		public bool CanDelete { get; set; }

		[DefaultValue(false)]
		public bool CanEdit { get; set; }

		public DateTime CreationDate { get; set; }

		public Guid? GroupInfoID { get; set; }

		public Guid ID { get; set; }

		[DefaultValue("")]
		public string Settings { get; set; }

		public Guid? UserInfoID { get; set; }
	}
}
