/*
 * Runs the repositories tab of security management: it lists repositories from SecurityManager in
 * a bound table and drives add, edit, remove, assign and refresh actions on them. AwakeFromNib
 * builds the action bar, binds button and menu enabling to the array controller's selection, and
 * starts observing selectedObjects, which ObserveValue turns into IsDefault to hide the Remove
 * button. Release removes that observer and the double-click handler again. RefreshDataList
 * rebuilds ListModel from GetAllRepositories while carrying the selection indexes over. The edit
 * and remove flows run sheet dialogs, save or delete through SecurityManager, log the outcome and
 * then force a refresh.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    public partial class SecurityManagementRepositoriesTabViewController : BaseSecurityManagementViewController
    {
		/// <summary>
		/// Wraps a RepositoryEntity in a RepositoryEntityModel so the array controller can hold it
		/// as an NSObject; SelectedRepository unwraps it back to the entity.
		/// </summary>
		private class ArrayItem : NSObject
		{
			public ArrayItem(RepositoryEntity repository)
			{
				this.Repository = new RepositoryEntityModel(repository);
			}
			
			/// <summary>
			/// Exposed to key-value coding as contentObject and returns the same model as
			/// Repository.
			/// </summary>
			[Export("contentObject")]
			public RepositoryEntityModel Value
			{
				get { return this.Repository; }
			}

			public RepositoryEntityModel Repository { get; private set; }
		}

		#region Members

		/// <summary>
		/// Exported so the Remove button's hidden binding can observe it; the setter brackets the
		/// change with WillChangeValue and DidChangeValue, without which the binding would not see
		/// new values.
		/// </summary>
		[Export("isDefault")]
		private bool IsDefault
		{
			get { return this._isDefault; }
			set
			{
				WillChangeValue("isDefault");
				this._isDefault = value;
				DidChangeValue("isDefault");
			}
		}

		private bool _isDefault;

		#endregion

		#region Constructors

		public SecurityManagementRepositoriesTabViewController(nint handle) : base(handle) { }

		[Export("initWithCoder:")]
		public SecurityManagementRepositoriesTabViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// Loads the SecurityManagementRepositoriesTabViewController nib from the main bundle and
		/// hands over the parent, which AssignOnClicked later asks to refresh.
		/// </summary>
		public SecurityManagementRepositoriesTabViewController(SecurityManagementViewController parent) : base("SecurityManagementRepositoriesTabViewController", NSBundle.MainBundle, parent)
		{
		}

		#endregion Constructors

		#region Properties

		public new SecurityManagementRepositoriesTabView View => (SecurityManagementRepositoriesTabView)base.View;

		#endregion

		#region Base Class Overrides

		protected override NSArrayController arrayList => this.acList;

		protected override NSTableView tableViewList => this.tvList;

		/// <summary>
		/// Returns the entity under the first selected ArrayItem, or null when there is no
		/// controller, no selection, or the first selected object is not an ArrayItem; with several
		/// rows selected only the first counts.
		/// </summary>
		private RepositoryEntity SelectedRepository
		{
			get
			{
				if (this.arrayList == null || this.arrayList.SelectedObjects == null || this.arrayList.SelectedObjects.Length == 0)
					return null;

				var selectedRepository = this.arrayList.SelectedObjects[0] as ArrayItem;
				return selectedRepository?.Repository.Repository;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The Edit button below uses the same handler, so double-clicking a row and pressing
			// Edit run one flow.
			this.tvList.DoubleClick += TableViewOnDoubleClick;

			// Action bar init

			this.abActions.AddActionButton(AddOnClick, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAddRepository);

			var butRemove = this.abActions.AddActionButton(RemoveOnClick, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove);
			// Remove, Edit and both assign menu items are all enabled through
			// HasSelectionTransformer applied to the array controller's selectedObjects.
			butRemove.Bind(new NSString("enabled"), this.acList, "selectedObjects", NSDictionary.FromObjectAndKey(
				new HasSelectionTransformer(),
				AppkitConstants.NSValueTransformerBindingOption));
			// Remove is hidden while IsDefault is true, and ObserveValue sets IsDefault from the
			// current selection.
			butRemove.Bind(new NSString("hidden"), this, "isDefault", null);

			var butEdit = this.abActions.AddActionButton(TableViewOnDoubleClick, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);
			butEdit.Bind(new NSString("enabled"), this.acList, "selectedObjects", NSDictionary.FromObjectAndKey(
				new HasSelectionTransformer(),
				AppkitConstants.NSValueTransformerBindingOption));

			var assignUsersMenuItem = new ActionBar.MenuItem(UIResources.mnuAssignUsers, OnAssignUsersClicked);
			assignUsersMenuItem.NativeItem.Bind(new NSString("enabled"), this.acList, "selectedObjects", NSDictionary.FromObjectAndKey(
				new HasSelectionTransformer(),
				AppkitConstants.NSValueTransformerBindingOption));

			var assignRolesMenuItem = new ActionBar.MenuItem(UIResources.mnuAssignRoles, OnAssignRolesClicked);
			assignRolesMenuItem.NativeItem.Bind(new NSString("enabled"), this.acList, "selectedObjects", NSDictionary.FromObjectAndKey(
				new HasSelectionTransformer(),
				AppkitConstants.NSValueTransformerBindingOption));

			var assignMenu = this.abActions.AddMenuButton(
				NSImage.ImageNamed("Images/assign_user.png"),
				new[] { assignUsersMenuItem, assignRolesMenuItem });

			var butRefresh = this.abActions.AddActionButton(OnRefreshClicked, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);

			// IsDefault
			this.acList.AddObserver(this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);

			// Default sorting
			this.arrayList.SortDescriptors = new NSObject[] { new NSSortDescriptor("value", true) };
			// Selects the first row after sorting ascending on the value key, and the
			// selectedObjects observer registered just above sees this selection change.
			this.arrayList.SelectionIndex = 0;
		}

		/// <summary>
		/// Handles only selectedObjects changes from acList and passes every other notification to
		/// the base class; IsDefault becomes true only when a repository is selected and its ID
		/// equals Guid.Empty, so an empty selection shows Remove again.
		/// </summary>
		public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, nint context)
		{
			if (keyPath == "selectedObjects" && control == this.acList)
			{
				var repository = this.SelectedRepository;
				this.IsDefault = repository != null && repository.ID == Guid.Empty;
			}
			else
			{
				base.ObserveValue(keyPath, control, change, context);
			}
		}

		/// <summary>
		/// Verify save response before executing action
		/// </summary>
		public bool ProcessSaveRepository(RepositoryEntity repository, SaveDataRowResult saveDataRowResult)
        {
            // Only Error returns false, after showing a message; Added and Edited are logged, and
            // any other result returns true without logging.
            switch (saveDataRowResult)
            {
                case SaveDataRowResult.Error:
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveRepository);

                    return false;

                case SaveDataRowResult.Added:
                    SecurityManager.LogRepositoryAdded(repository);
                    break;

                case SaveDataRowResult.Edited:
                    SecurityManager.LogRepositoryEdited(repository);
                    break;
            }

            return true;
        }

		public override void RefreshDataList(bool forceRefresh)
		{
            // Leaves the list untouched when the security manager does not support repositories.
            if (!this.SecurityManager.IsRepositorySupported)
                return;

            // Runs before GetAllRepositories, so a forced refresh resets the ConnectionManager
            // cache before the list is read.
            if (forceRefresh)
			    ConnectionManager.ResetCache();

			var items = this.SecurityManager.GetAllRepositories();

			// Each repository becomes an ArrayItem in a fresh model, which replaces ListModel
			// below.
			var newArrayList = new SimpleArrayModel() { ContentArray = items.Select(p => new ArrayItem(p)).ToNSMutableArray() };

			if (this.ListModel != null)
			{
				// Copies the old model's selection indexes, by position, onto the new model before
				// it is installed.
				newArrayList.SelectionIndexes = this.ListModel.SelectionIndexes;
			}

			// Keep the same item selected
			NSIndexSet selectedIndexes = null;
			if (this.arrayList != null)
			{
				// Captured before ListModel is replaced and reapplied to the array controller
				// afterwards, again by index position.
				selectedIndexes = this.arrayList.SelectionIndexes;
			}

			this.ListModel = newArrayList;

			if (selectedIndexes != null)
			{
				this.arrayList.SelectionIndexes = selectedIndexes;
			}

			// Four columns: icon, name, description and an offline-allowed image, bound to the
			// image, name, description and allowOfflineImage properties with widths 20, 190, 210
			// and 90, which add up to 510.
			this.ColumnBindings = new ColumnBinding[]
			{
				new ImageColumnBinding
				{
					Name = "repositoryIcon", HeaderText = string.Empty, DataPropertyName = "image", Width = 20
				},
				new ColumnBinding
				{
					Name = "name", HeaderText = UIResources.gbName, DataPropertyName = "name", Width = 190
				},
				new ColumnBinding
				{
					Name = "description", HeaderText = UIResources.gbDescription, DataPropertyName = "description", Width = 210
				},
				new ImageColumnBinding
				{
					Name = "allowOffline", HeaderText = UIResources.lblAllowOffline, DataPropertyName = "allowOfflineImage", Width = 90
				}
			};
		}

		/// <summary>
		/// Returns false without unregistering anything when the base release fails; otherwise
		/// removes the selectedObjects observer added in AwakeFromNib and detaches the double-click
		/// handler, pairing each registration made there.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
				return false;

			this.acList.RemoveObserver(this, "selectedObjects", IntPtr.Zero);

			this.tvList.DoubleClick -= TableViewOnDoubleClick;

			return true;
		}

        #endregion

        #region Methods

        /// <summary>
        /// isUser chooses between assigning users (true) and roles (false) in the same
        /// RepositoryAssignViewController; with no selection nothing opens, and only an OK result
        /// makes the parent refresh all its data.
        /// </summary>
        private void AssignOnClicked(bool isUser = true)
		{
			var repository = this.SelectedRepository;

			if (repository == null)
				return;

			var dialogViewController = new RepositoryAssignViewController(new RepositoryEntityModel(repository), isUser, this.SecurityManager);

			var result = DialogHelper.RunSheetForController(dialogViewController);

			if (result == System.Windows.Forms.DialogResult.OK)
			{
				this.Parent.RefreshData();
			}
		}

		#endregion

		#region Events

		private void OnAssignUsersClicked(object sender, EventArgs e)
		{
			AssignOnClicked(true);
		}

		private void OnAssignRolesClicked(object sender, EventArgs e)
		{
			AssignOnClicked(false);
		}

		/// <summary>
		/// Edits a Clone of the selected entity in RepositoryInfoViewController; a non-OK result
		/// returns before anything is saved, otherwise that clone is saved, the result is logged or
		/// reported through ProcessSaveRepository, and the list is force-refreshed whether or not
		/// the save succeeded.
		/// </summary>
		private void TableViewOnDoubleClick(object sender, EventArgs eventArgs)
		{
			var repository = this.SelectedRepository;

			if (repository == null)
				return;

			repository = repository.Clone() as RepositoryEntity;

			var dialogViewController = new RepositoryInfoViewController(new RepositoryEntityModel(repository));

			var result = DialogHelper.RunSheetForController(dialogViewController);

			if (result != System.Windows.Forms.DialogResult.OK)
			    return;

			var saveDataRowResult = this.SecurityManager.SaveRepository(repository);

			this.ProcessSaveRepository(repository, saveDataRowResult);

			this.RefreshDataList(true);
		}

        private void OnRefreshClicked(object sender, EventArgs eventArgs)
        {
            this.RefreshDataList(true);
        }

        /// <summary>
        /// The confirmation asked depends on whether the repository is empty; an empty one gets a
        /// single yes/no question and is deleted with no transfer target.
        /// </summary>
        private void RemoveOnClick(object sender, EventArgs e)
		{
			var repository = this.SelectedRepository;

			if (repository == null)
				return;

		    Guid? transferRepositoryId = null;

            // A non-empty repository first opens DeleteRepositoryConfirmationViewController, and
            // Cancel stops there; DeleteAll asks again naming the repository, and
            // TransferToRepository records the chosen target's ID and asks again naming both. Any
            // other action falls through with no extra question and a null transfer ID.
            if (!this.SecurityManager.IsRepositoryEmpty(repository.ID))
            {
                var controller = new DeleteRepositoryConfirmationViewController(this.SecurityManager, repository);

                if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.Cancel)
                    return;

                switch (controller.Action)
                {
                    case RepositoryDeleteAction.DeleteAll:
                        if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheRepositoryXAndAllOfItsSessions, repository.Name)) == System.Windows.Forms.DialogResult.No)
                            return;
                        break;
                    case RepositoryDeleteAction.TransferToRepository:
                        transferRepositoryId = controller.SelectedRepository.Repository.ID;
                        if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheRepositoryXAndTransferTheSessionsToY, repository.Name, controller.SelectedRepository.Name)) == System.Windows.Forms.DialogResult.No)
                            return;
                        break;
                }
            }
            else if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheRepositoryX, repository.Name)) == System.Windows.Forms.DialogResult.No)
            {
                return;
            }

            // The deletion is logged only when DeleteRepository returns true, but the list is
            // force-refreshed either way.
            if (this.SecurityManager.DeleteRepository(repository.ID, transferRepositoryId))
			{
                this.SecurityManager.LogRepositoryDeleted(repository);
            }

            this.RefreshDataList(true);
		}

		#endregion
    }
}
