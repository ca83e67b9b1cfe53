/*
 * Builds the Permissions page for editing a single connection. When the nib loads, it keeps either
 * the root tab or the security-group tab. It then loads two permission editors from the
 * connection, embeds a child permission list that fills the Permissions tab, and fills an array
 * controller with rows for inherited security groups. When OK is pressed, every editor and the
 * list must approve before any of them saves into the connection. Two key-value-observable
 * properties feed the editors' messages through bindings.
 */
#pragma warning disable 0108
using System;
using System.Collections.Generic;
using System.Linq;

using Foundation;
using AppKit;
using CoreGraphics;


using ObjCRuntime;

using Client;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.Utils.Mac;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionPermissionsViewController")]
    public class ConnectionPermissionsViewController : ConnectionModelViewController
	{
		/// <summary>
		/// The cast throws InvalidCastException if the nib's root view is not a
		/// ConnectionPermissionsView.
		/// </summary>
		new public ConnectionPermissionsView View
		{
			get { return (ConnectionPermissionsView)base.View; }
		}
	
        public ConnectionPermissionsViewController (IntPtr handle) : base (handle)
        {
        }
        
        [Export ("initWithCoder:")]
        public ConnectionPermissionsViewController (NSCoder coder) : base (coder)
        {
        }
        
        public ConnectionPermissionsViewController(ConnectionEditMode connectionEditMode) : base("ConnectionPermissionsView")
        {
	        ConnectionEditMode = connectionEditMode;
	        // Assigning through the property raises change notifications, so the "emptyMessage"
	        // bindings created later track this value. Compact mode makes the page non-editable.
	        IsEditable = ConnectionEditMode != ConnectionEditMode.Compact;
        }


		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Exactly one of the two tabs stays. IsRootConnection is false when the model or
			// connection is null, so in that case the root tab is removed.
			if (IsRootConnection)
			{
				tabViewPermissions.Remove(tpSecurityGroup);
			}
			else
			{
				tabViewPermissions.Remove(tpRoot);
			}

			LoadPermission(peAddInRoot, SecurityRoleDataSourceRight.ModifyPermissionAddInRoot);
			LoadPermission(peRoot, SecurityRoleDataSourceRight.ModifyPermissionRoot);

			listViewController = new ConnectionPermissionListViewController(ConnectionModel.Connection);
			// With the autoresizing mask off, only the four constraints below size the list, and
			// translated mask constraints cannot conflict with them.
			listViewController.View.TranslatesAutoresizingMaskIntoConstraints = false;

			tpPermissions.View.AddSubview(listViewController.View);
		
			// Each constraint uses multiplier 1 and constant 0, so the list's four edges sit flush
			// with the tab's view.
			tpPermissions.View.AddConstraints(new []
			{
				NSLayoutConstraint.Create(listViewController.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, tpPermissions.View, NSLayoutAttribute.Top, 1.0f, 0),
		        NSLayoutConstraint.Create(listViewController.View, NSLayoutAttribute.Right, NSLayoutRelation.Equal, tpPermissions.View, NSLayoutAttribute.Right, 1.0f, 0),
				NSLayoutConstraint.Create(listViewController.View, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, tpPermissions.View, NSLayoutAttribute.Bottom, 1.0f, 0),
				NSLayoutConstraint.Create(listViewController.View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, tpPermissions.View, NSLayoutAttribute.Left, 1.0f, 0),	
		    });

			var dictionaryList = BuildSecurityGroupList(ConnectionModel.Connection);
			var arraySecurity = acSecurity.ArrangedObjects();

			// Clears every current row by removing the range from 0 to the count. Null arranged
			// objects give the range (0,0), which removes nothing.
			acSecurity.Remove(NSIndexSet.FromNSRange(new NSRange(0, arraySecurity != null ? arraySecurity.Length : 0)));

			// A null list, which comes from a null connection, adds no rows.
			foreach (var dico in dictionaryList ?? new NSDictionary[0])
			{
				acSecurity.AddObject(dico);
			}
		}

		/// <summary>
		/// Runs base first, then both editors, then the list. Saving starts only after all checks
		/// pass, so if any check fails, none of the three saves runs.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// check if the editor can save

			if (!peAddInRoot.CanSaveFromControls())
			{
				return false;
			}

			if (!peRoot.CanSaveFromControls())
			{
				return false;
			}

			// Ask the list
			if (!listViewController.OnBeforeOKClick())
			{
				return false;
			}

			peAddInRoot.SavePermission(ConnectionModel.Connection);
			peRoot.SavePermission(ConnectionModel.Connection);
			listViewController.Save();

			return true;
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			// The model is cleared only after the base release succeeds. Afterwards
			// CanEditSecurity passes null to the manager.
			ConnectionModel = null;

			return true;
		}

		/// <summary>
		/// Returns null for a null connection. Otherwise it adds one "Name"/"Path" row for each
		/// inherited entry whose SecurityGroup is non-empty and marked inherited. For example, with
		/// three entries where one has an empty Guid and one is not inherited, it returns one row.
		/// </summary>
		static NSDictionary[] BuildSecurityGroupList(Connection connection)
		{
			if (connection == null)
			{
				return null;
			}

			// Fetched once and reused for every name lookup in the loop.
			var securityGroups = GroupInfoManager.GetAllGroupInfos();

			var connections = GroupConnectionTypeManager.GetInheritedGroups(connection, true);

			var dicos = new List<NSDictionary>();

			foreach (var connect in connections)
			{
				if (connect.SecurityGroup != Guid.Empty)
				{
					if (connect.SecurityGroupInherited)
					{
						dicos.Add(NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(SecurityManager.GetSecurityGroupName(connect.SecurityGroup, securityGroups)), new NSString(connect.ToString()) },
																  new NSObject[] {(NSString) "Name",(NSString) "Path"}));
					}
				}
			}

			return dicos.ToArray();
		}

		#region Private methods
        /// <summary>
        /// The right is set before loading, so the load runs with it in place. Both bindings
        /// observe this controller through its exported keys.
        /// </summary>
        void LoadPermission(PermissionEditorView editorView, SecurityRoleDataSourceRight dataSource)
        {
			editorView.DataSourceRight = dataSource;
			editorView.LoadPermission(ConnectionModel.Connection, true);;

			editorView.Bind(new NSString("emptyMessage"),
							this,
							"isEditable",
							ObjectHelper.NSDictionaryEmpty);

	        editorView.Bind(new NSString("messageAlternate"),
	                        this,
	                        "canEditSecurity",
	                        ObjectHelper.NSDictionaryEmpty);
        }

		#endregion

		#region Binding Methods

		[Export("canEditSecurity")]
		public bool CanEditSecurity
		{
			get
			{
				// The null-conditional passes null when the model is gone, for example after
				// Release.
				return SecurityRoleManager.CanEditSecurity(ConnectionModel?.Connection);
			}
		}

		[Export("isEditable")]
		public bool IsEditable
		{
			get => _isEditable;
			set
			{
				// Bracketing the write with Will/DidChangeValue notifies the bound editors of the
				// new value.
				WillChangeValue("isEditable");
				_isEditable = value;
				DidChangeValue("isEditable");
			}
		}

		bool _isEditable;
		private ConnectionPermissionListViewController listViewController;

		#endregion

		#region Outlets

		[Outlet]
		private NSArrayController acSecurity { get; set; }

		[Outlet]
		private PermissionEditorView peAddInRoot { get; set; }

		[Outlet]
		private PermissionEditorView peRoot { get; set; }

		[Outlet]
		private NSTabView tabViewPermissions { get; set; }

		[Outlet]
		private NSTabViewItem tpPermissions { get; set; }

		[Outlet]
		private NSTabViewItem tpRoot { get; set; }

		[Outlet]
		private NSTabViewItem tpSecurityGroup { get; set; }

		/// <summary>
		/// Each outlet is disposed and then nulled, so a repeated call skips outlets that were
		/// already released.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (acSecurity != null)
			{
				acSecurity.Dispose();
				acSecurity = null;
			}

			if (peAddInRoot != null)
			{
				peAddInRoot.Dispose();
				peAddInRoot = null;
			}

			if (peRoot != null)
			{
				peRoot.Dispose();
				peRoot = null;
			}

			if (tabViewPermissions != null)
			{
				tabViewPermissions.Dispose();
				tabViewPermissions = null;
			}

			if (tpRoot != null)
			{
				tpRoot.Dispose();
				tpRoot = null;
			}

			if (tpSecurityGroup != null)
			{
				tpSecurityGroup.Dispose();
				tpSecurityGroup = null;
			}

			if (tpPermissions != null)
			{
				tpPermissions.Dispose();
				tpPermissions = null;
			}
		}

		#endregion

        #region Properties

        private ConnectionEditMode ConnectionEditMode { get; set; }

        private bool IsRootConnection
        {
            get
            {
                // Treats a missing model or connection as a non-root connection.
                if (ConnectionModel == null || ConnectionModel.Connection == null)
                {
                    return false;
                }
                return ConnectionModel.Connection.ConnectionType == ConnectionType.Root;
            }
        }
        #endregion
    }

	/// <summary>
	/// A nib-registered view that only supplies the two native constructors and no outlets.
	/// </summary>
	[Register("ConnectionPermissionListView")]
	public class ConnectionPermissionListView : BaseView, IFittedView 
	{
		public ConnectionPermissionListView(IntPtr handle) : base(handle) { }
		[Export("initWithCoder:")]
		public ConnectionPermissionListView(NSCoder coder) : base(coder) { }

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
