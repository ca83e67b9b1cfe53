/*
 * Provides the general page for a group: its name, parent folder, jump label, image and credential
 * frame. The constructor records whether the group is new, replaces the folder combo with an
 * autocomplete version, and enables folder selection only for a new group the role may move. It
 * then fills the folder list, labels the jump button and loads the credential frame.
 * SaveInConnection runs its checks in order and returns false at the first failure. Only when
 * every check passes does it write the image, the name or template name, and the credentials.
 */
using Client.Interfaces;
using Client.Utils;
using Client.ViewModels;
using Client.Views.Connections.Base;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Gtk;
using System;
using System.Drawing;
using System.Linq;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.GroupSettings
{
    /// <summary>
    /// The code-behind class for the GroupGeneralSettingsView Gtk 3.24 widget.
    /// </summary>
    public class GroupGeneralSettingsView : BaseGeneralSettingsView
    {
        #region constants
        private const int COLUMN_CREDENTIAL_VALUE = 1;
        private const int COLUMN_CREDENTIAL_SOURCE_VALUE = 1;
        #endregion
        #region Widgets

        /// <summary>
        /// The <see cref="Button"/> representing the 'btnJump' widget.
        /// </summary>
        [UI]
        private readonly Button btnJump;

        /// <summary>
        /// The <see cref="ComboBox"/> representing the 'cbFolderList' widget.
        /// </summary>
        [UI]
        private readonly ComboBox cbFolderList;

        /// <summary>
        /// The <see cref="Button"/> representing the 'butBrowseFolder' widget.
        /// </summary>
        [UI]
        private readonly Button butBrowseFolder;

        /// <summary>
        /// The <see cref="CheckButton"/> representing the 'chkAllowCredsReveal' widget.
        /// </summary>
        [UI]
        private readonly CheckButton chkAllowCredsReveal;

        /// <summary>
        /// The <see cref="CheckButton"/> representing the 'chkAllowAddEntryInGroup' widget.
        /// </summary>
        [UI]
        private readonly CheckButton chkAllowAddEntryInGroup;

        /// <summary>
        /// The <see cref="Entry"/> representing the 'txtUserVaultSearch' widget.
        /// </summary>
        [UI]
        private readonly Entry txtUserVaultSearch;

        /// <summary>
        /// The <see cref="CredentialSettingsView"/> representing the 'frameCredentialSettings' widget.
        /// </summary>
        [UI]
        private readonly CredentialSettingsView frameCredentialSettings;

        /// <summary>
        /// Whether we are creating a new Group.
        /// </summary>
        private bool IsNew { get; set; }

        #region Permissions

        /// <summary>
        /// Setting this re-applies the constructor's rule. The folder can change only for a new
        /// group that the role may move, and only when view-password rights are not missing.
        /// </summary>
        public sealed override bool IsDuplicateAndMissingViewPassRights
        {
            get => base.IsDuplicateAndMissingViewPassRights;
            set
            {
                base.IsDuplicateAndMissingViewPassRights = value;
                cbFolderList.Sensitive = butBrowseFolder.Sensitive = IsNew && Engine.Role.CanMove(Connection) && !IsDuplicateAndMissingViewPassRights;
            }
        }
        #endregion

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Public constructor for the GroupGeneralSettingsView class.
        /// </summary>
        public GroupGeneralSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode, bool isNew)
            : base(engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/GroupSettings/GroupGeneralSettingsView.cs")
        {
            IsNew = isNew;

            // Rebinds the field to an AutoCompleteComboBox over the same native handle before any
            // other use, so all later calls go through the wrapper.
            cbFolderList = new AutoCompleteComboBox(cbFolderList.OwnedHandle);

            cbFolderList.Sensitive = butBrowseFolder.Sensitive = isNew && Engine.Role.CanMove(Connection) && !IsDuplicateAndMissingViewPassRights;
            // Blocks on the asynchronous permission check through Result.
            chkAllowAddEntryInGroup.Active = Engine.Security.CanAddInGroup(connection.Group).Result;

            LoadGroups();

            // None shows the Off label and Inherit the Inherited label. Any other type looks up
            // the jump connection by ID in the current UI engine and falls back to the session
            // label when none is found.
            switch (connection.Jump.JumpType)
            {
                case JumpType.None:
                    btnJump.Label = UIResources.lblOff;
                    break;
                case JumpType.Inherit:
                    btnJump.Label = UIResources.lblInherited;
                    break;
                default:
                    var jumpConnection = EngineCurrencyManager.CurrentUIEngine.FindConnection(connection.Jump.ConnectionID);
                    btnJump.Label = jumpConnection?.GetNameExpanded(Engine) ?? UIResources.lblSession;
                    break;
            }


            // Aligns the credential frame with bpe, then loads it from the edited connection.
            frameCredentialSettings.AlignTo(bpe);
            frameCredentialSettings.Load(Engine, Connection, false);
        }
        #endregion
        #region Functions

        /// <summary>
        /// The raw parent-folder text, untrimmed, as passed to CanSaveInGroup.
        /// </summary>
        private string Group => cbFolderList.Entry.Text;

        /// <summary>
        /// Joins the parent folder and the trimmed name with a backslash. For example, folder
        /// "Servers" and name "Web\ " give "Servers\Web", while an empty folder gives just "Web".
        /// </summary>
        private string GroupName
        {
            get
            {
                var groupName = TrimName(bpd.Text);
                var group = cbFolderList.Entry.Text;

                if (!string.IsNullOrEmpty(group))
                {
                    group += "\\";
                }

                return group + groupName;
            }
        }

        /// <summary>
        /// Saves any changes to the connection.
        /// </summary>
        /// <param name="connectionToSave">The connection to save.</param>
        /// <returns><c>true</c> if there were no validation errors; otherwise, <c>false</c>.</returns>
        public override bool SaveInConnection(Business.Connection connectionToSave)
        {
            // Semicolons and backslashes are rejected in the raw name, since the backslash is the
            // separator GroupName uses to join folder and name.
            if (bpd.Text.Contains(';'))
            {
                UIManager.ShowValidationMessage(string.Format(MsgResources.TheGroupNameContainsTheFollowingInvalidCharacters, @"';'"));
                return false;
            }

            if (bpd.Text.Contains('\\'))
            {
                UIManager.ShowValidationMessage(string.Format(MsgResources.TheGroupNameContainsTheFollowingInvalidCharacters, @"'\'"));
                return false;
            }

            // Group is assigned before the duplicate check, which reads it from the connection. A
            // later failure returns false with Group already changed.
            connectionToSave.Group = GroupName;

            if (GroupConnectionTypeManager.IsDuplicate(Engine, connectionToSave, false, false))
            {
                return false;
            }

            // Emptiness is tested after trimming, so a name of only spaces is refused.
            if (string.IsNullOrEmpty(TrimName(bpd.Text)))
            {
                UIManager.ShowValidationMessage(MsgResources.GroupNameIsRequired);
                return false;
            }

            // The chosen parent folder must accept a new group, or the save stops here.
            if (!CanSaveInGroup(Group))
            {
                return false;
            }

            ImagePanel.SaveConnectionFromControls(connectionToSave, false);

            // Template or default-settings mode stores the trimmed name as TemplateName and clears
            // Name; otherwise the reverse happens, so only one of the two is set.
            if (IsTemplateOrDefaultSettingsMode)
            {
                connectionToSave.TemplateName = TrimName(bpd.Text);
                connectionToSave.Name = string.Empty;
            }
            else
            {
                connectionToSave.TemplateName = string.Empty;
                connectionToSave.Name = TrimName(bpd.Text);
            }

            frameCredentialSettings.Save(connectionToSave);

            return true;
        }

        public override void SetViewOnly()
        {
            // The base view-only handling runs first, then the image panel is switched to view
            // mode as well.
            base.SetViewOnly();

            ImagePanel.IsViewMode = true;
        }

        /// <summary>
        /// The default large image depends on both the group type and its sub-type.
        /// </summary>
        protected override Daldevel.Drawing.Image GetDefaultLargeImage()
        {
            return ImageManager.GetDefaultLargeImage(Engine, Connection.GroupDetails.GroupType, Connection.GroupDetails.ConnectionSubType);
        }

        /// <summary>
        /// Removes trailing whitespace, then backslashes at both ends, then trailing whitespace
        /// again. For example, "\Web\ " becomes "Web", and null becomes an empty string.
        /// </summary>
        private static string TrimName(string name)
        {
            return StringUtils.NullToEmpty(name).TrimEnd().Trim(new[] { '\\' }).TrimEnd();
        }

        /// <summary>
        /// Builds the full path from the folder entry and the trimmed connection name. For example,
        /// folder "A" and name "B" give "A\B", but when the folder text equals the name, the name
        /// alone is returned.
        /// </summary>
        private string GetCompleteGroupName()
        {
            var groupName = Group;

            if (groupName == TrimName(Connection.Name))
            {
                return TrimName(Connection.Name);
            }

            if (!string.IsNullOrEmpty(groupName))
            {
                groupName += "\\";
            }

            return groupName + TrimName(Connection.Name);
        }

        /// <summary>
        /// Load all the groups from the connections.
        /// </summary>
        private void LoadGroups()
        {
            var connections = EngineCurrencyManager.CurrentUIEngine.Connections;

            object[] list;

            // With virtual groups allowed, every distinct group across all connections is offered.
            // Otherwise only groups available to this connection are offered, deduplicated and
            // sorted, plus the root (empty string) if it is missing and the role may add in root.
            if (ConnectionManager.DataSourceSettings.AllowVirtualGroups)
            {
                list = ConnectionManager.DistinctGroupList(connections).Cast<object>().ToArray();
            }
            else
            {
                list = GroupConnectionManager.GetAvailableGroups(Engine, connections, Connection).Select(c => c.GroupMain).Distinct().OrderBy(s => s).Cast<object>().ToArray();

                if (!list.Contains(string.Empty) && Engine.Role.CanAddInRoot)
                {
                    list = list.Concat(new string[] { string.Empty }).ToArray();
                }
            }

            // Each group becomes a one-column row. If the model is not a ListStore, nothing is
            // appended.
            foreach (var group in list)
            {
                (cbFolderList.Model as ListStore)?.AppendValues(new object[] { group });
            }

            // A new group shows Connection.Group as is. An existing group shows only its directory
            // part, since a saved Group ends with the group's own name (see GroupName).
            cbFolderList.Entry.Text = IsNew ? Connection.Group : FileManager.GetDirectoryName(Connection.Group);
            // Recorded last, once the folder entry holds its loaded value.
            OldGroup = CurrentGroup;
        }

        private void OnConfigureJump(object sender, EventArgs args)
        {

        }
        #endregion
    }
}
