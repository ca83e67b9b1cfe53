/*
 * Confirmation dialog shown before a repository is deleted, letting the user either delete its
 * sessions or move them into another repository. The dialog constructor builds the list of target
 * repositories, leaving out the one being deleted, and sets defaults. The repositories,
 * selectedRepository and deleteSessions keys are exported for key-value coding so the nib can
 * reach them. After the dialog closes, the caller reads Action and SelectedRepository, and
 * cancelling sets Action to Cancel.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DeleteRepositoryConfirmationViewController : BaseViewController
    {
        #region Constructors

        public DeleteRepositoryConfirmationViewController(System.IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public DeleteRepositoryConfirmationViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Use this constructor to show the dialog: it loads the nib of the same name from the main
        /// bundle, while the two constructors above only wrap an existing native object and leave
        /// the fields unset.
        /// </summary>
        public DeleteRepositoryConfirmationViewController(ISecurityManager manager, RepositoryEntity repository) : base("DeleteRepositoryConfirmationViewController", NSBundle.MainBundle)
        {
            this.repository = repository;
            this.securityManager = manager;

            this.Action = RepositoryDeleteAction.DeleteSessionsOnly;

            // Targets are all repositories from the security manager except the one being deleted,
            // sorted by name and wrapped in models for display and selection.
            var repositories = this.securityManager.GetAllRepositories().Where(c => c.ID != this.repository.ID).OrderBy(c => c.Name);
            this.repositories = repositories.Select(c => new RepositoryEntityModel(c)).ToArray();
            // Preselects the entry whose ID equals Guid.Empty; if no entry matches, FirstOrDefault
            // leaves the selection null.
            this.SelectedRepository = this.AvailableRepositories.FirstOrDefault(c => c.Repository.ID == Guid.Empty);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Result read by the caller: DeleteSessionsOnly or MoveSessions from the checkbox state,
        /// or Cancel after the cancel button.
        /// </summary>
        public RepositoryDeleteAction Action { get; private set; }

        [Export("selectedRepository")]
        public RepositoryEntityModel SelectedRepository
        {
            get => this.selectedRepository;
            set
            {
                // Will/DidChangeValue bracket the write so key-value observers and bindings on
                // selectedRepository pick up the new value.
                WillChangeValue("selectedRepository");
                this.selectedRepository = value;
                DidChangeValue("selectedRepository");
            }
        }

        public new DeleteRepositoryConfirmationView View => (DeleteRepositoryConfirmationView)base.View;

        /// <summary>
        /// Two-state view of Action for the checkbox: true maps to DeleteSessionsOnly and false to
        /// MoveSessions; when Action is Cancel it reads false.
        /// </summary>
        [Export("deleteSessions")]
        private bool deleteSessions
        {
            get => this.Action == RepositoryDeleteAction.DeleteSessionsOnly;
            set
            {
                WillChangeValue("deleteSessions");
                this.Action = value ? RepositoryDeleteAction.DeleteSessionsOnly : RepositoryDeleteAction.MoveSessions;
                DidChangeValue("deleteSessions");
            }
        }

        [Export("repositories")]
        private RepositoryEntityModel[] AvailableRepositories => this.repositories;

        #endregion

        #region UI

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmRepository_WizardTitle;
            this.headerView.Image = ImageResources.RibbonRepositoryLarge;
        }

        #endregion

        #region Events

        /// <summary>
        /// The base check runs first, and only if it allows the cancel does Action become Cancel,
        /// so a vetoed cancel keeps the earlier choice.
        /// </summary>
        protected override bool OnBeforeCancelClick()
        {
            if (base.OnBeforeCancelClick() == false) return false;

            this.Action = RepositoryDeleteAction.Cancel;
            return true;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Set only by the dialog constructor; the native-object constructors leave these null.
        /// </summary>
        private readonly ISecurityManager securityManager;
        private readonly RepositoryEntityModel[] repositories;
        private readonly RepositoryEntity repository;
        private RepositoryEntityModel selectedRepository;

        #endregion
    }
}
