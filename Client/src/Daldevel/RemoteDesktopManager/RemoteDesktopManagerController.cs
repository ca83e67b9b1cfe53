/*
 * Defines Cocoa view and view-controller pairs that are registered with the Objective-C runtime so
 * nibs can create them. The role and group controllers receive an entity model and an
 * `ISecurityManager` through their constructors. In `AwakeFromNib` they fetch the entity's
 * assignments and wrap each one in a model that is added to an `NSArrayController`, sorted by
 * membership. Buttons then edit those wrapped models, and `OnBeforeOKClick` passes the same
 * fetched array back to the manager. The password controller only exposes the text typed into its
 * field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client;
using Client.Scaffolds;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this name so a nib can instantiate it. It has no outlets of its own.
    /// </summary>
    [Register("RoleInfoAssignView")]
    public class RoleInfoAssignView : BaseView
    {
        #region Constructors
        
        /// <summary>
        /// Used when the runtime wraps an existing native object.
        /// </summary>
        public RoleInfoAssignView(IntPtr handle) : base(handle)
        {
        }
        
        /// <summary>
        /// Used when the view is unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public RoleInfoAssignView(NSCoder coder) : base(coder)
        {
        }
        
        #endregion

        /// <summary>
        /// Nothing to release, because the view declares no outlets.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
        }
    }
    
    /// <summary>
    /// Edits which users belong to one role. Membership comes from the security manager and is
    /// written back when OK is clicked.
    /// </summary>
    [Register("RoleInfoAssignViewController")]
    public class RoleInfoAssignViewController : BaseViewController
    {
        #region Constructors
        
        public RoleInfoAssignViewController(IntPtr handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public RoleInfoAssignViewController(NSCoder coder) : base(coder)
        {
        }
        
        /// <summary>
        /// Loads the nib of this name from the main bundle. This is the only constructor that sets
        /// `Model` and `securityManager`, and `AwakeFromNib` and `OnBeforeOKClick` dereference both
        /// of them.
        /// </summary>
        public RoleInfoAssignViewController(RoleEntityModel roleEntityModel, Managers.ISecurityManager manager)
            : base("RoleInfoAssignViewController", NSBundle.MainBundle)
        {
            Model = roleEntityModel;
            securityManager = manager;
        }
        
        #endregion

        #region Fields
        
        private readonly Managers.ISecurityManager securityManager;
        /// <summary>
        /// Stays null until `AwakeFromNib` fills it. This exact array is later handed to
        /// `UpdateRoleUsers`.
        /// </summary>
        private Business.Entities.RoleAssignment[] roleAssignments;
        private RoleEntityModel model;
        /// <summary>
        /// Created in code rather than loaded from the nib. It reaches the dialog through
        /// `AdditionalDialogControls`.
        /// </summary>
        private readonly NSTextField labelID = new NSTextField();

        #endregion

        #region Outlets

        [Outlet]
        private NSArrayController acValues { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        #endregion

        #region Properties
        /// <summary>
        /// Each call builds a new one-element array, but it always holds the same `labelID`
        /// instance.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { labelID };

        /// <summary>
        /// Exposed to Objective-C under the key `model`, so key-value coding can reach it by that
        /// name.
        /// </summary>
        [Export("model")]
        public RoleEntityModel Model
        {
            get => model;
            set => model = value;
        }
        
		// shadows NSViewController.View
		public new RoleInfoAssignView View
		{
			// The cast throws `InvalidCastException` if the nib's root view is of another class.
			get { return (RoleInfoAssignView) base.View; }
		}

        #endregion

        #region Actions
        
        /// <summary>
        /// The selector string must match the action connected in the nib.
        /// </summary>
        [Action("butSelectAll_Click:")]
        private void butSelectAll_Click(NSObject sender)
        {
            SelectAllValues(true);
        }
        
        [Action("butUnselectAll_Click:")]
        private void butUnselectAll_Click(NSObject sender)
        {
            SelectAllValues(false);
        }
        
        #endregion

        #region Base
        /// <summary>
        /// Sets up the header, fills the ID label, and then loads the assignments into the array
        /// controller. Outlets are only connected by this point, which is why the work is done here
        /// and not in the constructor.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeaderView.Image = Managers.ImageResources.DashboardRolesLarge;
            this.hvHeaderView.Title = UIResources.FrmRoleInfoAssign_WizardTitle;

            this.labelID.Editable = false;
            this.labelID.Selectable = true;
            this.labelID.Bordered = false;
            this.labelID.DrawsBackground = false;
            // Shows the uppercased text form of the role's security ID. The field stays selectable
            // so the value can be copied.
            this.labelID.StringValue = Model.RoleEntity.UserSecurity.ID.ToString().ToUpper();
            this.labelID.SizeToFit();

            // Fetched once. `ToArray` keeps a single array that `OnBeforeOKClick` sends back.
            this.roleAssignments = securityManager.GetRoleAssignments(Model.RoleEntity.ID).ToArray();

            // Each assignment gets its own wrapper model. Adding the wrapper to the controller
            // makes it appear in the arranged objects.
            this.roleAssignments.ForEach(c => this.acValues.AddObject(new RoleAssignmentModel(c)));
            // Sorts ascending on the boolean, so non-members (NO) are listed before members (YES).
            this.acValues.SortDescriptors = new [] { new NSSortDescriptor(nameof(RoleAssignmentModel.IsMember), true) };
        }
        
        /// <summary>
        /// Saves the role's user assignments before the base handling runs. If `AwakeFromNib` has
        /// not run, `roleAssignments` is still null.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            securityManager.UpdateRoleUsers(Model.RoleEntity.ID, roleAssignments);
            return base.OnBeforeOKClick();
        }

        #endregion
        
        /// <summary>
        /// Acts on the arranged objects, meaning the rows the controller currently presents.
        /// Administrators are skipped. For example, with three rows where one is an administrator,
        /// only two rows change.
        /// </summary>
        private void SelectAllValues(bool value)
        {
            NSObject[] roles = this.acValues.ArrangedObjects();
            if (roles != null && roles.Length != 0)
            {
                foreach (RoleAssignmentModel role in roles.OfType<RoleAssignmentModel>().Where(c => !c.IsAdministrator))
                {
                    role.IsMember = value;
                }
            }
        }

        /// <summary>
        /// Disposes each connected outlet and clears the reference, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (acValues != null)
            {
                acValues.Dispose();
                acValues = null;
            }
        }
    }
    
    /// <summary>
    /// Registered under this name for nib instantiation. It has no outlets.
    /// </summary>
    [Register("GroupInfoAssignView")]
    public class GroupInfoAssignView : BaseView
    {
        #region Constructors
        
        /// <summary>
        /// Used when the runtime wraps an existing native object.
        /// </summary>
        public GroupInfoAssignView(IntPtr handle) : base(handle)
        {
        }
        
        /// <summary>
        /// Used when the view is unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public GroupInfoAssignView(NSCoder coder) : base(coder)
        {
        }
        
        #endregion

        /// <summary>
        /// Nothing to release, because the view declares no outlets.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
        }
    }
    
    /// <summary>
    /// Edits per-user view, add, edit and delete rights for one security group. The rights are
    /// written back when OK is clicked.
    /// </summary>
    [Register("GroupInfoAssignViewController")]
    public class GroupInfoAssignViewController : BaseViewController
    {
        #region Constructors
        
        public GroupInfoAssignViewController(IntPtr handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public GroupInfoAssignViewController(NSCoder coder) : base(coder)
        {
        }
        
        /// <summary>
        /// The only constructor that sets `Model` and `securityManager`, and both are required by
        /// `AwakeFromNib` and `OnBeforeOKClick`.
        /// </summary>
        public GroupInfoAssignViewController(GroupInfoEntityModel groupInfoModel, Managers.ISecurityManager manager)
            : base("GroupInfoAssignViewController", NSBundle.MainBundle)
        {
            Model = groupInfoModel;
            securityManager = manager;
        }
        
        #endregion
        
        #region Fields
        
        private readonly Managers.ISecurityManager securityManager;
        /// <summary>
        /// Stays null until `AwakeFromNib` runs. This same array is passed to
        /// `UpdateSecurityGroupUsers`.
        /// </summary>
        private SecurityGroupAssignment[] securityGroupAssignments;
        private GroupInfoEntityModel model;
        private readonly NSTextField labelID = new NSTextField();

        #endregion

        #region Outlets

        [Outlet]
        private NSArrayController acValues { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        /// <summary>
        /// Among the shown members, only `ReleaseDesignerOutlets` uses this outlet.
        /// </summary>
        [Outlet]
        private NSTableView tvList { get; set; }

        #endregion
        
        #region Properties
        /// <summary>
        /// Each call returns a new array that wraps the same label.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { labelID };

        [Export("model")]
        public GroupInfoEntityModel Model
        {
            get => model;
            set => model = value;
        }
        
		// shadows NSViewController.View
		public new GroupInfoAssignView View
		{
			// The cast throws if the nib's root view is of another class.
			get { return (GroupInfoAssignView) base.View; }
		}
        #endregion

        /// <summary>
        /// Sets up the header and ID label, then wraps each assignment through `AddSecurityGroup`
        /// so every item gets its rights observers.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeaderView.Image = Managers.ImageResources.DashboardSecurityGroupLarge;
            this.hvHeaderView.Title = UIResources.FrmGroupInfoAssign_WizardTitle;

            this.labelID.Editable = false;
            this.labelID.Selectable = true;
            this.labelID.Bordered = false;
            this.labelID.DrawsBackground = false;
            // Unlike the role dialog, `Model.ID` is shown as it is, with no uppercasing.
            this.labelID.StringValue = Model.ID;
            this.labelID.SizeToFit();

            // Fetched once and kept, so that edits made through the wrappers can be submitted on
            // OK.
            this.securityGroupAssignments = securityManager.GetSecurityGroupAssignments(Model.GroupInfoEntity.ID).ToArray();

            this.securityGroupAssignments.ForEach(AddSecurityGroup);
            // The key names Membership directly on the model; items sort ascending by membership.
            this.acValues.SortDescriptors = new [] { new NSSortDescriptor(nameof(SecurityGroupAssignmentModel.Membership), true) };
        }
        
        /// <summary>
        /// Submits the fetched array for this group before the base handling runs.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            securityManager.UpdateSecurityGroupUsers(Model.GroupInfoEntity.ID, securityGroupAssignments);
            return base.OnBeforeOKClick();
        }
        
        /// <summary>
        /// Grants every right to the selected rows.
        /// </summary>
        [Action("butAddRights_Click:")]
        private void butAddRights_Click(NSObject sender)
        {
            SetRightOnSelectedItems(true, true, true, true);
        }
        
        /// <summary>
        /// Clears every right on the selected rows.
        /// </summary>
        [Action("butRemoveRights_Click:")]
        private void butRemoveRights_Click(NSObject sender)
        {
            SetRightOnSelectedItems(false, false, false, false);
        }
        
        /// <summary>
        /// Leaves only View set on the selected rows.
        /// </summary>
        [Action("butViewOnly_Click:")]
        private void butViewOnly_Click(NSObject sender)
        {
            SetRightOnSelectedItems(true, false, false, false);
        }
        
        /// <summary>
        /// Acts on the selected objects only, not on every arranged row, and skips administrators.
        /// View is assigned first, so a later `Add=true` finds View already set. The
        /// `Add`/`Edit`/`Delete` observers then set View to true again, which does not change its
        /// value.
        /// </summary>
        private void SetRightOnSelectedItems(bool view, bool add, bool edit, bool delete)
        {
            NSObject[] data = this.acValues.SelectedObjects;
            if (data != null && data.Length != 0)
            {
                foreach (SecurityGroupAssignmentModel item in data.OfType<SecurityGroupAssignmentModel>().Where(c => !c.IsAdministrator))
                {
                    item.View      = view;
                    item.Add   = add;
                    item.Edit  = edit;
                    item.Delete    = delete;
                }
            }
        }
        
        /// <summary>
        /// Wraps the assignment and attaches observers that keep the rights consistent before the
        /// item is shown. Setting Add, Edit or Delete to true forces View to true. For example,
        /// Edit=true while View=false leaves both true. Any change to Membership while View is
        /// false clears Add, Edit and Delete.
        /// </summary>
        private void AddSecurityGroup(SecurityGroupAssignment securityGroupAssignment)
        {
            SecurityGroupAssignmentModel item = new SecurityGroupAssignmentModel(securityGroupAssignment);
            ObservingHandler.StartObserving(item, nameof(SecurityGroupAssignmentModel.Membership), NSKeyValueObservingOptions.New, (_, sender, __) =>
            {
                if (!item.View)
                {
                    item.Add    = false;
                    item.Edit   = false;
                    item.Delete = false;
                }
            });
            // Each of the three handlers is registered for one key. They test all three keys, but
            // only the branch for the key they observe can match.
            ObservingHandler.StartObserving(item, nameof(SecurityGroupAssignmentModel.Add), NSKeyValueObservingOptions.New, (keyPath, sender, __) =>
            {
                if ((keyPath == nameof(SecurityGroupAssignmentModel.Add) && item.Add) 
                    || (keyPath == nameof(SecurityGroupAssignmentModel.Edit) && item.Edit)
                    || (keyPath == nameof(SecurityGroupAssignmentModel.Delete) && item.Delete))
                {
                    item.View = true;
                }
            });
            ObservingHandler.StartObserving(item, nameof(SecurityGroupAssignmentModel.Edit), NSKeyValueObservingOptions.New, (keyPath, sender, __) =>
            {
                if ((keyPath == nameof(SecurityGroupAssignmentModel.Add) && item.Add) 
                    || (keyPath == nameof(SecurityGroupAssignmentModel.Edit) && item.Edit)
                    || (keyPath == nameof(SecurityGroupAssignmentModel.Delete) && item.Delete))
                {
                    item.View = true;
                }
            });
            ObservingHandler.StartObserving(item, nameof(SecurityGroupAssignmentModel.Delete), NSKeyValueObservingOptions.New, (keyPath, sender, __) =>
            {
                if ((keyPath == nameof(SecurityGroupAssignmentModel.Add) && item.Add) 
                    || (keyPath == nameof(SecurityGroupAssignmentModel.Edit) && item.Edit)
                    || (keyPath == nameof(SecurityGroupAssignmentModel.Delete) && item.Delete))
                {
                    item.View = true;
                }
            });
            // Added only after the observers are attached, so the rules already apply to edits
            // made in the table.
            this.acValues.AddObject(item);
        }

        /// <summary>
        /// Disposes each connected outlet and nulls it, which makes repeated calls harmless.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (tvList != null)
            {
                tvList.Dispose();
                tvList = null;
            }

            if (acValues != null)
            {
                acValues.Dispose();
                acValues = null;
            }
        }
    }
    
    /// <summary>
    /// Registered for nib instantiation and has no outlets.
    /// </summary>
    [Register("VisionAppPasswordView")]
    public class VisionAppPasswordView : BaseView
    {
        #region Constructors
        
        public VisionAppPasswordView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VisionAppPasswordView(NSCoder coder) : base(coder)
        {
        }
        
        
        #endregion

        private void ReleaseDesignerOutlets()
        {
        }
    }

    /// <summary>
    /// Collects a password in a single text field and exposes the entered value.
    /// </summary>
    [Register("VisionAppPasswordViewController")]
    public class VisionAppPasswordViewController : BaseViewController
    {
        #region Constructors
        
        public VisionAppPasswordViewController(IntPtr handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public VisionAppPasswordViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib of the same name from the main bundle.
        /// </summary>
        public VisionAppPasswordViewController() : base("VisionAppPasswordViewController", NSBundle.MainBundle)
        {
            
        }
        
        #endregion

        #region Outlets

        [Outlet]
        private NSTextField txtPassword { get; set; }

        #endregion
        
        #region Properties

        /// <summary>
        /// Reads the field's current text on each access. Before the nib connects the outlet, or
        /// after it is released, this throws `NullReferenceException`.
        /// </summary>
        public string Password => this.txtPassword.StringValue;
        
		// shadows NSViewController.View
		public new VisionAppPasswordView View
		{
			get { return (VisionAppPasswordView) base.View; }
		}
        #endregion

        /// <summary>
        /// Disposes the text field outlet and clears it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (txtPassword != null)
            {
                txtPassword.Dispose();
                txtPassword = null;
            }
        }
    }
    
    /// <summary>
    /// Registered for nib instantiation and defines only the constructors.
    /// </summary>
    [Register("ContactSettingsView")]
    public class ContactSettingsView : BaseView
    {
        #region Constructors
        
        public ContactSettingsView(IntPtr handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public ContactSettingsView(NSCoder coder) : base(coder)
        {
        }
        
        #endregion

        /// <summary>
        /// Nothing to release, because the view declares no outlets.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
        }
    }
}
