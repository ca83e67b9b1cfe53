/*
 * Builds the dialog shown when a repository is deleted. The constructor gathers every other
 * repository, sorted by name, into a list exposed to Cocoa bindings and preselects the entry whose
 * ID is Guid.Empty. The bound deleteSessions flag is a view of Action: checked means All,
 * unchecked means Move. Cancelling sets Action to NoDeletion, so a caller reading Action after the
 * dialog closes can tell the three outcomes apart.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.UI.Shared;
using Foundation;
using System;
using System.Linq;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DeleteRepositoryConfirmationViewController")]
    public partial class DeleteRepositoryConfirmationViewController : BaseViewController
    {
        public new DeleteRepositoryConfirmationView View => (DeleteRepositoryConfirmationView)base.View;

        private readonly ISecurityManager manager;
        private readonly Client.Scaffolds.RepositoryEntityModel[] repositories;
        private readonly RepositoryEntity repository;
        private Client.Scaffolds.RepositoryEntityModel selectedRepository;
        /// <summary>
        /// Backing value for Action; also the only state behind the exported deleteSessions key.
        /// </summary>
        private RepositoryDeleteAction action;

        public RepositoryDeleteAction Action
        {
            get { return this.action; } private set { this.action = value; }
        }

        [Export("selectedRepository")]
        public Client.Scaffolds.RepositoryEntityModel SelectedRepository
        {
            get { return this.selectedRepository; }
            set
            {
                // Raises the Cocoa key-value change notifications around the write, so bound
                // controls refresh even when the value is set from code, as the constructor does.
                this.WillChangeValue(nameof(this.SelectedRepository));
                this.selectedRepository = value;
                this.DidChangeValue(nameof(this.SelectedRepository));
            }
        }

        /// <summary>
        /// Private, but exported under this key so the nib's bindings can reach it. It has no field
        /// of its own; it reads and writes Action.
        /// </summary>
        [Export("deleteSessions")]
        private bool deleteSessions
        {
            // Both Move and NoDeletion read as false here.
            get { return this.Action == RepositoryDeleteAction.All; }
            set
            {
                // nameof gives "deleteSessions", which matches the exported key, so observers of
                // that key are notified.
                this.WillChangeValue(nameof(this.deleteSessions));
                this.Action = value ? RepositoryDeleteAction.All : RepositoryDeleteAction.Move;
                this.DidChangeValue(nameof(this.deleteSessions));
            }
        }

        [Export("repositories")]
        private Client.Scaffolds.RepositoryEntityModel[] repositoriesArray => this.repositories;

        public DeleteRepositoryConfirmationViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DeleteRepositoryConfirmationViewController(NSCoder coder) : base(coder)
        {
        }

        public DeleteRepositoryConfirmationViewController(ISecurityManager manager, RepositoryEntity repository) : base("DeleteRepositoryConfirmationViewController", NSBundle.MainBundle)
        {
            this.repository = repository;
            this.manager = manager;
            // Starting at All means the deleteSessions binding starts out true.
            this.Action = RepositoryDeleteAction.All;

            // Leaves out the repository being deleted. If it is the only repository, the array is
            // empty.
            this.repositories = this.manager.GetAllRepositories().Where(i => i.ID != this.repository.ID).OrderBy(i => i.Name).Select(i => new Client.Scaffolds.RepositoryEntityModel(i)).ToArray();
            // Yields null when no entry has an empty ID, for example when the array is empty.
            this.SelectedRepository = repositories.FirstOrDefault(i => i.Repository.ID == Guid.Empty);
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = Properties.UIResources.FrmRepository_WizardTitle;
            this.headerView.Image = ImageResources.RibbonRepositoryLarge;
        }

        protected override bool OnBeforeCancelClick()
        {
            // If the base class vetoes the cancel, Action keeps whatever value it had.
            if (!base.OnBeforeCancelClick())
            {
                return false;
            }

            this.Action = RepositoryDeleteAction.NoDeletion;
            return true;
        }
    }
}
