/*
 * Edits a to-do's status, comment and assignee. LoadDataInControls copies the entity into
 * key-value-observable properties the view binds to. CanSaveFromControls requires a chosen user
 * when users are supported, and SaveDataFromControls writes the values back into the entity kept
 * at load. The calls must come in that order. Each setter wraps its assignment in WillChangeValue
 * and DidChangeValue so bound controls refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Scaffolds;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	public partial class TodoAssignmentsViewController : BaseViewController
	{
		#region Class

		string comment;
		TodoStatus status;
		UserName currentName;
		UserName[] names;
		bool isUserSupported;
		NSArray statuses;
		TodoEntity todo;

		/// <summary>
		/// Pairs a user's display text, exported as key for bindings, with that user's Guid.
		/// </summary>
		class UserName : NSObject
		{
			public UserName(string key, Guid value) {
				Key = key;
				Value = value;
			}

			[Export("key")]
			public string Key { get; private set;}
			public Guid Value { get; private set; }
		}

		#endregion

		#region Constructor

		public TodoAssignmentsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public TodoAssignmentsViewController (NSCoder coder) : base (coder)
		{
		}

		public TodoAssignmentsViewController () 
			: base ("TodoAssignmentsView", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Properties

		[Export("comment")]
		public string Comment {
			get { return comment; }
			set { 
				this.WillChangeValue ("comment");
				comment = value;
				this.DidChangeValue ("comment");
			}
		}

		[Export ("currentStatus")]
		public EnumValueModel CurrentStatus {
			set { 
				this.WillChangeValue ("currentStatus");
				if (value == null || !Enum.IsDefined(typeof(TodoStatus), value.Value))
					status = TodoStatus.NotStarted;
				else
					status = (TodoStatus)value.Value;
				
				this.DidChangeValue ("currentStatus");
			}
		}

		[Export("isUserSupported")]
		public bool IsUserSupported {
			get { return isUserSupported; }
			set { 
				this.WillChangeValue ("isUserSupported");
				isUserSupported = value;
				this.DidChangeValue ("isUserSupported");
			}
		}

		/// <summary>
		/// Returns Guid.Empty when users are unsupported or no user is chosen, and this value is
		/// saved as the assignee.
		/// </summary>
		public Guid SelectedUser {
			get {
				if(IsUserSupported && currentName != null)
					return currentName.Value;
				return Guid.Empty;
			}
		}

		[Export("statuses")]
		public NSArray Statuses {
			get {
				if (statuses == null)
					statuses = UIHelper.GetEnumValues<TodoStatus> ();
				return statuses;
			}
			set { 
				this.WillChangeValue ("statuses");
				statuses = value;
				this.DidChangeValue ("statuses");
			}
		}

		[Export("currentUserName")]
		private UserName currentUserName {
			get { return currentName; }
			set {
				this.WillChangeValue ("currentUserName");
				currentName = value;
				this.DidChangeValue ("currentUserName");
			}
		}

		[Export("userNames")]
		private UserName[] userNames {
			get { return names; }
			set {
				this.WillChangeValue ("userNames");
				names = value;
				this.DidChangeValue ("userNames");
			}
		}

		public new TodoAssignmentsView View {
			get { return (TodoAssignmentsView)base.View; }
		}


		#endregion

		#region Methods

		// The designer half that declares this action is in BatchActionSelectionViewController.generated.cs,
		// which stays out of the build (it repeats 024's BatchActionResultView), so the action is exported here.
		[Action ("butCurrentUser_Click:")]
		void ButCurrentUser_Click (NSObject sender)
		{
			// Selects the entry whose text matches the logged-in user name, ignoring case; when no
			// entry matches, the current selection is left unchanged.
			foreach (UserName userName in userNames) {
				if (String.Compare (userName.Key, SecurityManager.CurrentLoggedUserName, StringComparison.OrdinalIgnoreCase) == 0) {
					currentUserName = userName;
					break;
				}
			}
		}

		/// <summary>
		/// Shows the to-do's status, comment and assignee; the users are those the data source
		/// lists, offered only when it supports users.
		/// </summary>
		public void LoadDataInControls (List<KeyTextPair<Guid>> users, TodoEntity todoEntity)
		{
			todo = todoEntity;
			IsUserSupported = SecurityManager.IsUserSupported;
			Comment = todo.Comment;
			// Picks the status entry whose Value equals the entity's status; when none matches,
			// null is passed and the setter maps it to NotStarted.
			CurrentStatus = Statuses.ToArray ().OfType<EnumValueModel> ().FirstOrDefault (x => x.Value == (int)todo.StatusValue);
			// KeyTextPair holds the Guid in Key and the text in Value, so the two are swapped into
			// UserName's key and value.
			userNames = users.Select (user => new UserName (user.Value, user.Key)).ToArray ();
			// No user is selected when the assigned ID is not among the listed users.
			currentUserName = userNames.FirstOrDefault (user => user.Value == todo.AssignedToUserID);
		}

		public bool CanSaveFromControls ()
		{
			if (IsUserSupported) {
				if (currentName == null)
				{
					Kernel.UIService.ShowValidationMessage (MsgResources.TheUserIsRequired);
					return false;
				}
			}

			return true;
		}

		public bool SaveDataFromControls ()
		{
			// Writes back the status set through CurrentStatus, the current comment and
			// SelectedUser, which is Guid.Empty when users are unsupported.
			todo.Status = (int)status;
			todo.Comment = Comment;
			todo.AssignedToUserID = SelectedUser;
			return true;
		}

		#endregion
	}
}
