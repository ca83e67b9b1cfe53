/*
 * Bindable row for one user's rights in a group. The view, add, edit, delete and administrator
 * flags and both names are exported with change notifications for Cocoa bindings. CustomSecurity,
 * ID, UserEntity and UserGroupInfos are plain properties that bindings cannot observe. Clone
 * builds its copy through the copy constructor.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class GroupInfoRight :NSObject
    {
		
		public GroupInfoRight()
		{
			
		}
		
		/// <summary>
		/// Copies CustomSecurity, ID, both names and the four rights; IsAdministrator, UserEntity
		/// and UserGroupInfos stay at their defaults in the copy.
		/// </summary>
		public GroupInfoRight(GroupInfoRight groupInfoRight)
		{
			CustomSecurity = groupInfoRight.CustomSecurity;
			ID = groupInfoRight.ID;
			FullName = groupInfoRight.FullName;
			UserName = groupInfoRight.UserName;
			CanView = groupInfoRight.CanView;
			CanAdd = groupInfoRight.CanAdd;
			CanEdit = groupInfoRight.CanEdit;
			CanDelete = groupInfoRight.CanDelete;
		}

		[Export("canAdd")]
		public bool CanAdd
		{
			get { return _canAdd; }
			set
			{
				WillChangeValue("canAdd");
				_canAdd = value;
				DidChangeValue("canAdd");
			}
		}
		private bool _canAdd;

		[Export("canDelete")]
		public bool CanDelete
		{
			get { return _canDelete; }
			set
			{
				WillChangeValue("canDelete");
				_canDelete = value;
				DidChangeValue("canDelete");
			}
		}
		private bool _canDelete;

		[Export("canEdit")]
		public bool CanEdit
		{
			get { return _canEdit; }
			set
			{
				WillChangeValue("canEdit");
				_canEdit = value;
				DidChangeValue("canEdit");
			}
		}
		private bool _canEdit;

		[Export("canView")]
		public bool CanView
		{
			get { return _canView; }
			set
			{
				WillChangeValue("canView");
				_canView = value;
				DidChangeValue("canView");
			}
		}
		private bool _canView;


		private Business.CustomSecurity _customSecurity;
		public Business.CustomSecurity CustomSecurity
		{
			get { return _customSecurity; }
			set { _customSecurity = value; }
		}


		[Export("fullName")]
		public string FullName
		{
			get { return _fullname; }
			set
			{
				WillChangeValue("fullName");
				_fullname = value;
				DidChangeValue("fullName");
			}
		}
		private string _fullname;

		private string _id;
		public string ID
		{
			get { return _id; }
			set { _id = value; }
		}

		

		/// <summary>
		/// Exported for bindings, but the copy constructor does not carry it over.
		/// </summary>
		[Export("isAdministrator")]
		public bool IsAdministrator
		{
			get { return _isAdministrator; }
			set
			{
				WillChangeValue("isAdministrator");
				_isAdministrator = value;
				DidChangeValue("isAdministrator");
			}
		}
		private bool _isAdministrator;

		private Business.Entities.UserEntity _userEntity;
		public Business.Entities.UserEntity UserEntity
		{
			get { return _userEntity; }
			set { _userEntity = value; }
		}

		private Guid[] _userGroupInfos;
		public Guid[] UserGroupInfos
		{
			get { return _userGroupInfos; }
			set { _userGroupInfos = value; }
		}

		/// <summary>
		/// Bound under the key "name", not "userName", so bindings and sort descriptors must use
		/// "name".
		/// </summary>
		[Export("name")]
		public string UserName
		{
			get { return _userName; }
			set
			{
				WillChangeValue("name");
				_userName = value;
				DidChangeValue("name");
			}
		}
		private string _userName;

		public GroupInfoRight Clone()
		{
			return new GroupInfoRight(this);
		}
	}
}
