/*
 * Runs a dialog that lists either the users or the roles assigned to one repository and saves the
 * changes when OK is pressed. The mode flag given to the constructor picks users or roles, both
 * when the list is loaded in AwakeFromNib and when it is saved in OnBeforeOKClick. Each fetched
 * entry is wrapped in a model and added to an array controller, sorted by name. The repository ID
 * is shown as an extra read-only dialog control. The two view classes at the end are empty types
 * registered so nib files can name them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Daldevel.Utils;

using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager {
    [Register("RepositoryAssignViewController")]
    public class RepositoryAssignViewController : BaseViewController {
        #region Constructors
        public RepositoryAssignViewController(IntPtr handle)
            : base(handle) {
        }

        [Export("initWithCoder:")]
        public RepositoryAssignViewController(NSCoder coder)
            : base(coder) {
        }

        /// <summary>
        /// Only stores the repository, mode and manager here; the list is fetched later in
        /// AwakeFromNib, when the "RepositoryAssignView" nib from the main bundle loads.
        /// </summary>
        public RepositoryAssignViewController(RepositoryEntityModel repository, bool userMode, ISecurityManager manager)
            : base("RepositoryAssignView", NSBundle.MainBundle) {
            m_repository = repository;
            m_userMode = userMode;
            m_manager = manager;
        }
        #endregion Constructors

        #region Properties
        private readonly ISecurityManager m_manager;
        private readonly RepositoryEntityModel m_repository;
        private readonly bool m_userMode;
        /// <summary>
        /// Stays null until AwakeFromNib runs; the same array object is passed to the update call
        /// on OK.
        /// </summary>
        private RepositoryAssignmentEntity[] m_roles;
        /// <summary>
        /// Created with the controller, set up in AwakeFromNib, and handed to the dialog through
        /// AdditionalDialogControls.
        /// </summary>
        private readonly NSTextField tb_connection = new NSTextField();

        [Outlet]
        private NSArrayController acValues { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        public override IEnumerable<NSControl> AdditionalDialogControls {
            get {
                return new[] { tb_connection };
            }
        }

        public new RepositoryAssignView View {
            get {
                return (RepositoryAssignView)base.View;
            }
        }

        /// <summary>
        /// Exported under the key "model" so nib bindings can reach the repository through
        /// key-value coding.
        /// </summary>
        [Export("model")]
        private RepositoryEntityModel Model {
            get {
                return m_repository;
            }
        }

        public override void AwakeFromNib() {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.DashboardRolesLarge;
            hvHeaderView.Title = UIResources.FrmRepositoryAssign_WizardTitle;

            tb_connection.Editable = false;
            tb_connection.Selectable = true;
            tb_connection.Bordered = false;
            tb_connection.DrawsBackground = false;
            // Shows Model.ID in upper case, while the fetch and save calls below use
            // Model.Repository.ID.
            tb_connection.StringValue = Model.ID.ToUpper();
            tb_connection.SizeToFit();

            m_roles = m_userMode ? m_manager.GetRepositoryUsers(Model.Repository.ID) : m_manager.GetRepositoryRoles(Model.Repository.ID);
            // Each entity gets its own wrapper model in the array controller; m_roles keeps the
            // unwrapped entities.
            m_roles.ForEach(role => { acValues.AddObject(new RepositoryAssignmentEntityModel(role)); });

            // Sorts ascending on the "Name" key, so entries named "beta" and "Alpha" appear as
            // Alpha then beta under the default string comparison.
            acValues.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("Name", true) };
        }

        /// <summary>
        /// If the base check returns false, nothing is saved and the dialog stays open; otherwise
        /// the update call follows the same mode flag that chose the fetch.
        /// </summary>
        public override bool OnBeforeOKClick() {
            if (!base.OnBeforeOKClick())
                return false;

            if (m_userMode)
                m_manager.UpdateRepositoryUsers(Model.Repository.ID, m_roles);
            else
                m_manager.UpdateRepositoryRoles(Model.Repository.ID, m_roles);

            return true;
        }
        #endregion Properties

        #region Events
        [Action("butSelectAllClick:")]
        private void OnSelectAllClick(NSObject sender) {
            SetValue(true);
        }

        [Action("butUnselectAllClick:")]
        private void OnUnselectAllClick(NSObject sender) {
            SetValue(false);
        }
        #endregion Events

        /// <summary>
        /// Works on ArrangedObjects, meaning the items as the controller currently arranges them.
        /// An empty or null list returns early. Administrators are skipped, so their IsMember value
        /// never changes. Objects of any other type are dropped by OfType.
        /// </summary>
        private void SetValue(bool value) {
            var items = acValues.ArrangedObjects();

            if (items == null || items.Length == 0)
                return;

            items.OfType<RepositoryAssignmentEntityModel>().Where(item => !item.IsAdministrator).ForEach(item => item.IsMember = value);
        }

        /// <summary>
        /// Disposes each outlet that is set and clears it to null, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets() {
            if (acValues != null) {
                acValues.Dispose();
                acValues = null;
            }

            if (hvHeaderView != null) {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }
    }

    /// <summary>
    /// A dummy view to have a custom class within the nib file
    /// </summary>
    [Register("RepositoryAssignView")]
    public class RepositoryAssignView : BaseView {
        public RepositoryAssignView(IntPtr handle)
            : base(handle) {
        }

        [Export("initWithCoder:")]
        public RepositoryAssignView(NSCoder coder)
            : base(coder) {
        }

        private void ReleaseDesignerOutlets() {
        }
    }

    /// <summary>
    /// An empty view type registered under this name; both constructors only pass their argument to
    /// BaseView.
    /// </summary>
    [Register("WebDavConnectionSettingsView")]
    public class WebDavConnectionSettingsView : BaseView {
        public WebDavConnectionSettingsView(IntPtr handle)
            : base(handle) {
        }

        [Export("initWithCoder:")]
        public WebDavConnectionSettingsView(NSCoder coder)
            : base(coder) {
        }

        private void ReleaseDesignerOutlets() {
        }
    }
}
