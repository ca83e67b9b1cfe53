/*
 * Shows the entries from a PermissionsResult in one notebook tab per right: add, edit, move, view
 * password and view sensitive information. Each tab has a heading built from the
 * lblYouDontHaveTheXPermissionForTheFollowingEntries text. The constructor takes all its data from
 * the result, hides each tab that has nothing to list, and writes each remaining entry's expanded
 * name. It then chooses the buttons from the optional action message. The Hide…Tab properties only
 * flip the visibility of the tab page containers, and the caller can also set them after
 * construction.
 */
using System.Collections.Generic;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows.Permissions
{
    public class PermissionResultWindow : BaseModalDialog
    {
        /// <summary>
        /// Shown only when the result's CanView is false.
        /// </summary>
        [UI] private readonly Label lblYouDontHaveTheViewRightForOneOrMoreEntries = null;
        [UI] private readonly Notebook notebook = null;
        [UI] private readonly Container tpAdd = null;
        [UI] private readonly Container tpEdit = null;
        [UI] private readonly Container tpMove = null;
        [UI] private readonly Container tpViewPassword = null;
        [UI] private readonly Container tpViewSensitiveInformation = null;
        [UI] private readonly Label lblYouDontHaveTheAddPermissionForTheFollowingEntries = null;
        [UI] private readonly Label lblYouDontHaveTheEditPermissionForTheFollowingEntries = null;
        [UI] private readonly Label lblYouDontHaveTheMovePermissionForTheFollowingEntries = null;
        [UI] private readonly Label lblYouDontHaveTheViewPasswordPermissionForTheFollowingEntries = null;
        [UI] private readonly Label lblYouDontHaveTheViewSensitiveInformationPermissionForTheFollowingEntries = null;
        [UI] private readonly TextView txtAddConnections = null;
        [UI] private readonly TextView txtEditConnections = null;
        [UI] private readonly TextView txtMoveConnections = null;
        [UI] private readonly TextView txtViewPasswordConnections = null;
        [UI] private readonly TextView txtViewSensitiveInformationConnections = null;
        [UI] private readonly Button butOk = null;
        [UI] private readonly Button butCancel = null;

        /// <summary>
        /// Empty by default. When it is empty, the dialog offers a single button instead of an
        /// action button.
        /// </summary>
        private readonly string actionMessage;
        /// <summary>
        /// Edit is reported differently from the other rights: a flag decides whether its tab
        /// shows, and CanEditList supplies the names.
        /// </summary>
        private readonly CanEditResult canEditResult;
        /// <summary>
        /// These fields hold the result's own list references, not copies.
        /// </summary>
        private readonly List<Connection> canAddList;
        private readonly List<Connection> canMoveList;
        private readonly List<Connection> canViewPasswordList;
        private readonly List<Connection> canViewSensitiveInformationList;

        public PermissionResultWindow(ConnectionEngine engine, PermissionsResult permissionsResult, string actionMessage = "") : base(engine)
        {
            // The colon is appended to the template before formatting, so each heading ends with
            // ":". The lowercased right name is passed as the format argument.
            this.lblYouDontHaveTheAddPermissionForTheFollowingEntries.Text =
                string.Format(UIResources.lblYouDontHaveTheXPermissionForTheFollowingEntries + ":",
                    BusinessResources.SecurityRoleRight_Add.ToLower());
            this.lblYouDontHaveTheEditPermissionForTheFollowingEntries.Text =
                string.Format(UIResources.lblYouDontHaveTheXPermissionForTheFollowingEntries + ":",
                    BusinessResources.SecurityRoleRight_Edit.ToLower());
            this.lblYouDontHaveTheMovePermissionForTheFollowingEntries.Text =
                string.Format(UIResources.lblYouDontHaveTheXPermissionForTheFollowingEntries + ":",
                    BusinessResources.SecurityRoleRight_Move.ToLower());
            this.lblYouDontHaveTheViewPasswordPermissionForTheFollowingEntries.Text =
                string.Format(UIResources.lblYouDontHaveTheXPermissionForTheFollowingEntries + ":",
                    BusinessResources.SecurityRoleRight_ViewPassword.ToLower());
            this.lblYouDontHaveTheViewSensitiveInformationPermissionForTheFollowingEntries.Text =
                string.Format(UIResources.lblYouDontHaveTheXPermissionForTheFollowingEntries + ":",
                    BusinessResources.SecurityRoleRight_ViewSensitiveInformation.ToLower());

            this.canAddList = permissionsResult.CanAddList;
            this.canEditResult = permissionsResult.CanEditResult;
            this.canMoveList = permissionsResult.CanMoveList;
            this.canViewPasswordList = permissionsResult.CanViewPasswordList;
            this.canViewSensitiveInformationList = permissionsResult.CanViewSensitiveInformationList;

            this.actionMessage = actionMessage;

            // CanView true hides this label, and false shows it.
            this.lblYouDontHaveTheViewRightForOneOrMoreEntries.Visible = !this.canEditResult.CanView;

            // A tab is hidden when its list is empty. Count is never negative, so this is a plain
            // emptiness test.
            if (this.canAddList.Count <= 0)
            {
                this.HideAddTab = true;
            }

            // The edit tab is hidden when CanEdit is true, not when CanEditList is empty. A true
            // CanEdit hides it even if the list has names.
            if (this.canEditResult.CanEdit)
            {
                this.HideEditTab = true;
            }
            
            if (this.canMoveList.Count <= 0)
            {
                this.HideMoveTab = true;
            }
            
            if (this.canViewPasswordList.Count <= 0)
            {
                this.HideViewPasswordTab = true;
            }
            
            if (this.canViewSensitiveInformationList.Count <= 0)
            {
                this.HideViewSensitiveInformationTab = true;
            }
            
            // Every list is written, hidden tabs included, and an empty list adds nothing. Each
            // name is followed by "\n", so three entries give three lines and a trailing newline.
            foreach (var con in this.canAddList)
                this.txtAddConnections.Buffer.Text += con.GetNameExpanded(this.Engine) + "\n";
            foreach (var con in this.canEditResult.CanEditList)
                this.txtEditConnections.Buffer.Text += con.GetNameExpanded(this.Engine) + "\n";
            foreach (var con in this.canMoveList)
                this.txtMoveConnections.Buffer.Text += con.GetNameExpanded(this.Engine) + "\n";
            foreach (var con in this.canViewPasswordList)
                this.txtViewPasswordConnections.Buffer.Text += con.GetNameExpanded(this.Engine) + "\n";
            foreach (var con in this.canViewSensitiveInformationList)
                this.txtViewSensitiveInformationConnections.Buffer.Text += con.GetNameExpanded(this.Engine) + "\n";

            // Example: with actionMessage "Delete", the OK button reads "Delete" and Cancel keeps
            // its label. With the default "", OK is hidden and Cancel takes the OK text, leaving
            // one visible button.
            if (!string.IsNullOrEmpty(this.actionMessage))
            {
                this.butOk.Label = this.actionMessage;
            }
            else
            {
                this.butOk.Visible = false;
                this.butCancel.Label = UIResources.butOk;
            }
        }

        /// <summary>
        /// Each Hide…Tab property is the inverse of its page container's Visible. Setting it to
        /// true hides the page, and the getter reads the current visibility, so it also reflects
        /// changes made elsewhere.
        /// </summary>
        public bool HideAddTab
        {
            get => !this.tpAdd.Visible;
            set => this.tpAdd.Visible = !value;
        }

        public bool HideEditTab
        {
            get => !this.tpEdit.Visible;
            set => this.tpEdit.Visible = !value;
        }

        public bool HideMoveTab
        {
            get => !this.tpMove.Visible;
            set => this.tpMove.Visible = !value;
        }

        public bool HideViewPasswordTab
        {
            get => !this.tpViewPassword.Visible;
            set => this.tpViewPassword.Visible = !value;
        }

        public bool HideViewSensitiveInformationTab
        {
            get => !this.tpViewSensitiveInformation.Visible;
            set => this.tpViewSensitiveInformation.Visible = !value;
        }
    }
}
