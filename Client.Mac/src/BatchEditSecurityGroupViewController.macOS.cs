/*
 * Lets the user pick one security group for a batch edit, or no group at all. AwakeFromNib fills
 * the array controller with group models, starts observing its selection, and then applies the
 * Guid passed to the constructor through SecurityGroup. The KVO-visible hasSelection flag and the
 * controller's selection together decide the SecurityGroup result and whether the dialog's OK
 * button is enabled. Every change to either one runs UpdateOkButtonState. Release removes the
 * selection observer that AwakeFromNib added.
 */
using System;
using System.Linq;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class BatchEditSecurityGroupViewController : Client.BaseViewController
    {
        /// <summary>
        /// Initial group to select, where Guid.Empty means no group. It is held until AwakeFromNib
        /// because the array controller outlet is not connected before the nib loads.
        /// </summary>
        private readonly Guid securityGroup;

        private bool _hasSelection;

        public BatchEditSecurityGroupView View => (BatchEditSecurityGroupView)base.View;

        public BatchEditSecurityGroupViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BatchEditSecurityGroupViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public BatchEditSecurityGroupViewController(Guid securityGroup) : base("BatchEditSecurityGroupView", NSBundle.MainBundle)
        {
            this.securityGroup = securityGroup;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = Properties.UIResources.FrmBatchEditSecurityGroup_WizardTitle;
            this.headerView.Image = Managers.ImageResources.RibbonSecurityGroupLarge;

            // Groups must be loaded before SecurityGroup is set, because SelectGroup searches the
            // arranged objects for the ID.
            PopulateGroups();

            // Selection changes made in the UI arrive in ObserveValue, which re-evaluates the OK
            // button.
            this.acSecurityGroups.AddObserver(this, @"selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);

            this.SecurityGroup = this.securityGroup;
        }

        public override void ObserveValue(Foundation.NSString keyPath, Foundation.NSObject control, Foundation.NSDictionary change, IntPtr context)
        {
            if (keyPath == @"selectedObjects")
            {
                if (control == this.acSecurityGroups)
                {
                    UpdateOkButtonState();
                    return;
                }
            }

            // Notifications for other key paths or objects go to the base class.
            base.ObserveValue(keyPath, control, change, context);
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            // The observer is removed only after the base class agrees to release; otherwise it
            // stays registered.
            this.acSecurityGroups.RemoveObserver(this, @"selectedObjects", IntPtr.Zero);

            return true;
        }

        private void PopulateGroups()
        {
            // Without an advanced data source the list stays empty.
            if (!Kernel.ConnectionService.DataSource.IsAdvancedDataSource)
            {
                return;
            }

            Business.Entities.GroupInfoEntity[] groups;

            // A logged-in non-administrator sees only the groups returned for their user ID.
            // Administrators, and sessions without a user ID, see all groups.
            if (Managers.SecurityManager.UserInfoID != null && !Managers.SecurityManager.IsAdministrator)
            {
                groups = Managers.GroupInfoManager.GetGroupInfos(Managers.SecurityManager.UserInfoID.Value, true);
            }
            else
            {
                groups = Managers.GroupInfoManager.GetAllGroupInfos();
            }

            // Clearing first keeps repeated calls from adding duplicate rows.
            this.acSecurityGroups.Remove(this.acSecurityGroups.ArrangedObjects());

            foreach (var groupInfoEntity in groups)
            {
                this.acSecurityGroups.AddObject(new Client.Scaffolds.GroupInfoEntityModel(groupInfoEntity));
            }
        }

        /// <summary>
        /// Selects the first arranged row whose entity ID matches. If no row matches, the selection
        /// is cleared, and with hasSelection true that leaves OK disabled.
        /// </summary>
        private void SelectGroup(Guid securityGroup)
        {
            var model = this.acSecurityGroups.ArrangedObjects().Cast<Client.Scaffolds.GroupInfoEntityModel>().ToArray();

            for (int i = 0; i < model.Length; i++)
            {
                if(model[i].GroupInfoEntity.ID == securityGroup)
                {
                    this.acSecurityGroups.SelectionIndexes = new Foundation.NSIndexSet(i);
                    return;
                }
            }

            this.acSecurityGroups.SelectionIndexes = new Foundation.NSIndexSet();
        }

        private void UpdateOkButtonState()
        {
            // OK is enabled when no group is required, or when at least one group is selected.
            DialogHost.OKButton.Enabled = !this.hasSelection || this.acSecurityGroups.SelectedObjects.Length > 0;
        }

        public Guid SecurityGroup
        {
            get
            {
                // Returns the first selected group's ID, or Guid.Empty when hasSelection is off or
                // nothing is selected.
                return this.hasSelection ? (acSecurityGroups.SelectedObjects.Length > 0 ? ((Client.Scaffolds.GroupInfoEntityModel)this.acSecurityGroups.SelectedObjects[0]).GroupInfoEntity.ID : Guid.Empty) : Guid.Empty;
            }
            private set
            {
                // Guid.Empty turns hasSelection off, and that setter already clears the selection.
                if (value == Guid.Empty)
                {
                    this.hasSelection = false;
                    acSecurityGroups.SelectionIndexes = new Foundation.NSIndexSet();
                }
                else
                {
                    this.hasSelection = true;
                    this.SelectGroup(value);
                }
            }
        }

        /// <summary>
        /// Wrapped in WillChangeValue and DidChangeValue so that Cocoa bindings observing
        /// hasSelection are notified of changes.
        /// </summary>
        [Foundation.Export("hasSelection")]
        bool hasSelection
        {
            get { return this._hasSelection; }
            set
            {
                this.WillChangeValue("hasSelection");

                this._hasSelection = value;

                // Turning the option off drops any selected group, so SecurityGroup and the UI
                // agree.
                if (!value)
                {
                    acSecurityGroups.SelectionIndexes = new Foundation.NSIndexSet();
                }

                UpdateOkButtonState();

                this.DidChangeValue("hasSelection");
            }
        }
    }
}
