using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TodoAssignUserView")]
	public class TodoAssignUserView : Client.BaseView
	{
		public TodoAssignUserView (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public TodoAssignUserView (NSCoder coder) : base (coder)
		{
		}
	}

    [Register("TodoAssignUserViewController")]
    public class TodoAssignUserViewController : Client.BaseViewController
    {
		#region Sub Classes
		/// <summary>
		/// Wraps a display name and a user Guid in an NSObject so that Cocoa bindings can read the
		/// name through the exported "key" property.
		/// </summary>
		private class PopUpUser : NSObject
		{
			public PopUpUser(string key, Guid val)
			{
				this.Key = key;
				this.Value = val;
			}
			
			[Export("key")] public string Key{ get; private set; }
			public Guid Value { get; private set; }
		}
		#endregion
		#region Variables
		private PopUpUser[] _usernames;
		private PopUpUser _currentUserName;
		private TodoEntity _todo;
		#endregion
		#region Contructors
		public TodoAssignUserViewController (IntPtr handle) : base (handle)
        {
        }
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
        public TodoAssignUserViewController (NSCoder coder) : base (coder)
        {
        }
		
        public TodoAssignUserViewController (TodoEntity todo): base ("TodoAssignUserView", NSBundle.MainBundle)
        {
	        if (todo == null)
		        return;

	        TodoEntity = todo;

	        var users = UserManager.GetUserNamesForComboBox();
	        // The source pairs are read with Key as the Guid and Value as the name, and are
	        // swapped so that the name becomes the Key; for example, (g1, "ops") becomes
	        // PopUpUser("ops", g1).
	        LoadInControls(users.Select(user => new KeyValuePair<string, Guid>(user.Value, user.Key)).ToList());
        }
		#endregion
		#region XCode UI
		[Outlet]
		Client.HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}
		#endregion
		#region Binding
		[Export("userNames")]
		private PopUpUser[] Usernames {
			get { return _usernames; }
			set {
				// Wrapping the assignment in WillChangeValue and DidChangeValue raises KVO
				// notifications, so the bound popup refreshes its list of items.
				WillChangeValue ("userNames");
				_usernames = value;
				DidChangeValue ("userNames");
			}
		}
		[Export("currentUserName")]
		private PopUpUser CurrentUserName {
			get { return _currentUserName; }
			set {
				WillChangeValue ("currentUserName");
				_currentUserName = value;
				DidChangeValue ("currentUserName");
			}
		}
		#endregion
		#region Properties
		new public TodoAssignUserView View {
			get { return (TodoAssignUserView)base.View; }
		}
		public TodoEntity TodoEntity
		{
			get{ return _todo; }
			set{ _todo = value; }
		}
		/// <summary>
		/// Guid.Empty stands for no selection, and that is the value OnBeforeOKClick stores when
		/// nothing is chosen.
		/// </summary>
		public Guid SelectedUser { get { return CurrentUserName == null ? Guid.Empty : CurrentUserName.Value; } }
		#endregion
		#region NSController
		
		public override void AwakeFromNib()
		{
		base.AwakeFromNib();
			headerView.Title = UIResources.FrmTodoAssignUser_WizardTitle;
			headerView.Image = ImageResources.RibbonUsersLarge;
		}
		#endregion
		#region Actions
		[Action ("butCurrentUser_Click:")]
		void butCurrentUserClick (NSObject sender)
		{
			// Selects the first entry whose name equals the logged-in user name; if none matches,
			// the selection stays as it was.
			foreach (var name in Usernames) {
				if (name.Key == SecurityManager.CurrentLoggedUserName) {
					CurrentUserName = name;
					return;
				}
			}
		}
        #endregion
		public void LoadInControls(List<KeyValuePair<string, Guid>> users)
		{
			Usernames = users.Select(a => new PopUpUser(a.Key, a.Value)).ToArray();
			if (this.TodoEntity.AssignedToUserID != null)
			{
				var assignTo = this.TodoEntity.AssignedToUserID;
				foreach (var name in Usernames)
				{
					if (name.Value == assignTo.Value)
					{
						CurrentUserName = name;
						return;
					}
				}
			}
		}

		#region Custom Methods
		public override bool OnBeforeOKClick()
		{
			// Overwrites the assignment with whatever is selected, including Guid.Empty, before
			// the base class handles the click.
			TodoEntity.AssignedToUserID = SelectedUser;
			return base.OnBeforeOKClick();
		}
		#endregion
    }
}
