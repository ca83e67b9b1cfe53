/*
 * Base for the pages of a connection editor. It holds the connection being edited, the edit mode
 * and the group the connection had when the page was built, and gives subclasses the checks they
 * share. Save hands the connection to the subclass's SaveInConnection, and SetViewOnly walks the
 * widget tree and locks it. CanSaveInGroup compares a requested group with that starting group and
 * asks the engine's role and security objects whether the move or add is allowed, showing an error
 * dialog and returning false at the first refusal. EditEmbeddedCredentialEntry edits a clone of
 * the connection in a nested editor and assigns only its credentials back when the user accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Interfaces;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Client.Windows.Select;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections
{
    public abstract class BaseConnectionSettingsView : BaseView, IConnectionSettingPage
    {
        /// <summary>
        /// Read once in the constructor and never updated. Every group-change check compares
        /// against it, so it stays the group the entry started in even after Connection.Group is
        /// edited. It may hold several groups separated by semicolons.
        /// </summary>
        private readonly string oldGroup;

        protected BaseConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode = ConnectionEditMode.Edit, [System.Runtime.CompilerServices.CallerFilePath] string path = null)
            : base(engine, path)
        {
            this.Connection = connection;
            // With a null connection this is null, so any later group string, even an empty one,
            // counts as changed because "" differs from null.
            this.oldGroup = this.Connection?.Group;
            this.ConnectionEditMode = connectionEditMode;
        }

        /// <summary>
        /// Settings page on the current UI engine (BaseView takes it when no engine is given).
        /// </summary>
        protected BaseConnectionSettingsView(Connection connection = null, ConnectionEditMode connectionEditMode = ConnectionEditMode.Edit, [System.Runtime.CompilerServices.CallerFilePath] string path = null)
            : this(null, connection, connectionEditMode, path)
        {
        }

        public virtual string DefaultName => string.Empty;

        public Connection Connection { get; set; }

        /// <summary>
        /// Callers can set this to force IsGroupEnabled to false whatever the user's rights are.
        /// </summary>
        public bool DisableGroup { get; set; } = false;

        protected ConnectionEditMode ConnectionEditMode { get; set; }

        /// <summary>
        /// Group selection is editable only when all of these hold: the page is not in view mode or
        /// batch edit, the role may move this connection or it is a fresh entry, the connection is
        /// not a sub-connection, DisableGroup is off, and, when department filters exist, the
        /// current group is not cross-department. It reads Connection directly, so a connection
        /// must be set.
        /// </summary>
        protected bool IsGroupEnabled => !this.IsViewMode && this.ConnectionEditMode != ConnectionEditMode.BatchEdit && (this.Engine.Role.CanMove(this.Connection) || this.IsNewButNotDuplicate) && !this.Connection.IsSubConnection && !this.DisableGroup && (!ConnectionManager.DataSource.Filters.HasDepartments || !GroupConnectionTypeManager.IsCrossDepartment(this.Connection.Group));

        public bool IsDuplicate { get; set; }

        public bool IsNew { get; set; }

        /// <summary>
        /// True only when IsNew is set and IsDuplicate is not. The group checks treat such an entry
        /// as having no existing group to move from.
        /// </summary>
        public bool IsNewButNotDuplicate => this.IsNew && !this.IsDuplicate;

        /// <summary>
        /// When the engine is private, both CanSaveInGroup variants allow any group without further
        /// checks.
        /// </summary>
        public bool IsPrivateConnection => this.Engine.IsPrivate;

        protected bool IsViewMode => this.ConnectionEditMode == ConnectionEditMode.View;

        protected virtual bool UseHostRepository { get; set; } = false;

        protected virtual bool UseCredentialRepository { get; set; } = false;

        /// <summary>
        /// In these modes the general page labels its name field as a template name.
        /// </summary>
        protected bool IsTemplateOrDefaultSettingsMode => this.ConnectionEditMode == ConnectionEditMode.Template || this.ConnectionEditMode == ConnectionEditMode.MyAccountSettings || this.ConnectionEditMode == ConnectionEditMode.MyAccountSettingsCredential;

        /// <summary>
        /// Virtual so that the general page can also disable and clear its group combo when this is
        /// set.
        /// </summary>
        public virtual bool IsDuplicateAndMissingViewPassRights { get; set; }

        /// <summary>
        /// Maps a stored credential connection id to the mode shown to the user. A fixed set of
        /// identifier strings selects specific modes, and an empty id selects Basic. Any other id
        /// takes the default branch, which gives Repository when repoId is null or empty and
        /// Dispatcher otherwise. A null id matches no case, so GetCredentialSource(null) returns
        /// Repository.
        /// </summary>
        protected CredentialSourceMode GetCredentialSource(string credentialConnectionId, string repoId = null)
        {
            switch (credentialConnectionId)
            {
                case "":
                    return CredentialSourceMode.Basic;
                case "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA":
                    return CredentialSourceMode.CredentialRepository;
                case "E2CC9029-CA3A-4308-BA54-16D5029BC8ED":
                case "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF":
                    return CredentialSourceMode.ThyoticCP;
                case "9F3C3BCF-068A-4927-B996-CA52154CAE3B":
                    return CredentialSourceMode.KeeperSecurity;
                case "245A4245-48E7-4DF5-9C4C-11861D8E1F81":
                    return CredentialSourceMode.CyberArkAAM;
                case "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F":
                    return CredentialSourceMode.CyberArkPSM;
                case "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC":
                    return CredentialSourceMode.ThycotSecretServer;
                case "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE":
                    return CredentialSourceMode.WindowsCredentialManager;
                case "0BCD4B51-1E29-4FCF-9B01-15684E1FA033":
                    return CredentialSourceMode.BeyondTrust;
                case "96F36952-FA6D-42DF-BB25-3316A9CD9498":
                    return CredentialSourceMode.OnePassword;
                default:
                    return string.IsNullOrEmpty(repoId) ? CredentialSourceMode.Repository : CredentialSourceMode.Dispatcher;
            }
        }

        /// <summary>
        /// Writes the page's controls into the connection being edited. A false result is the
        /// subclass's validation refusal, and the caller must not go on with the save.
        /// </summary>
        public bool Save()
        {
            return this.SaveInConnection(this.Connection);
        }

        /// <summary>
        /// Subclasses copy their widget values into connectionToSave and return false after showing
        /// a validation message. The connection passed in need not be Connection.
        /// </summary>
        public abstract bool SaveInConnection(Connection connectionToSave);

        /// <summary>
        /// Locks the whole page, starting from the view itself as the root container.
        /// </summary>
        public virtual void SetViewOnly()
        {
            this.SetWidgetViewOnly(this);
        }

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Edits the connection's embedded credentials on a clone whose type is set to
        /// EmbeddedCredentialEntry. For an empty embedded credential it first shows an add-only
        /// type picker and copies the chosen credential type and sub-type into the clone.
        /// Cancelling the picker returns before any editor opens.
        /// </summary>
        protected void EditEmbeddedCredentialEntry()
        {
            var newConnection = this.Connection.Clone(true);
            newConnection.ConnectionType = ConnectionType.EmbeddedCredentialEntry;

            // Initialize properties if it's an empty credential (new embedded credential)
            if (this.Connection.Credentials.IsEmptyEmbeddedCredentials)
            {
                using AddConnectionWindow w = new AddConnectionWindow(this.Engine);
                w.IsChildLegacy = false;
                w.CanLoadImportTypes = false;
                w.AddConnectionType = AddConnectionType.AddOnly;
                if (w.Run() != (int)ResponseType.Accept)
                {
                    return;
                }
                newConnection.Credentials.CredentialType = w.SelectedConnection.Credentials.CredentialType;
                newConnection.Credentials.ConnectionSubType = w.SelectedConnection.Credentials.ConnectionSubType;
            }

            // The nested editor works on the clone. Only when it returns Accept is the clone's
            // Credentials object assigned to Connection.
            var credentialWindow = ConnectionEditorManager.GetEditor(this.Engine, newConnection, ConnectionOverrideMode.OverrideLoggingPartially, ConnectionEditMode.Edit, ConnectionEditMethod.Template, false, false, true);
            try
            {
                if (credentialWindow.Run() != (int)ResponseType.Accept)
                {
                    return;
                }
                this.Connection.Credentials = newConnection.Credentials;
            }
            finally
            {
                // Disposes the editor after both Accept and cancel, including the early return.
                credentialWindow?.Dispose();
            }
        }

        /// <summary>
        /// Overload that uses the page's own IsNewButNotDuplicate flag as isNew.
        /// </summary>
        protected bool CanSaveInGroup(string group)
        {
            return this.CanSaveInGroup(group, this.IsNewButNotDuplicate);
        }

        /// <summary>
        /// As CanSaveInGroup(group), with the caller saying whether the entry is new (and not a
        /// duplicate).
        /// </summary>
        protected bool CanSaveInGroup(string group, bool isNew)
        {
            // Only Edit mode on a non-private engine is checked. View, batch, template and
            // account-settings modes pass at once.
            if (this.ConnectionEditMode != ConnectionEditMode.Edit || this.IsPrivateConnection)
            {
                return true;
            }

            // A semicolon in either the new or the starting group means several groups, which are
            // checked set-wise. For example, going from "A" to "A;B" checks only B.
            if ((group != null && group.Contains(";")) || (this.oldGroup != null && this.oldGroup.Contains(";")))
            {
                return this.CanSaveInGroupWithShortcuts(group, isNew);
            }

            SaveMode mode;

            // With department filters, the root is always refused, and an unchanged group passes
            // before any cross-department test.
            if (ConnectionManager.DataSource.Filters.HasDepartments)
            {
                if (string.IsNullOrEmpty(group))
                {
                    UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                    return false;
                }

                if (!this.HasGroupChanged(group, isNew))
                {
                    return true;
                }

                if (GroupConnectionTypeManager.IsCrossDepartment(group))
                {
                    UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Edit, CanSaveResult.ValidationError.CrossDepartment));
                    return false;
                }
            }

            // mode only labels the RootGroup error shown below.
            mode = this.IsNew ? SaveMode.Add : SaveMode.Edit;

            // An existing, non-duplicate entry whose group equals the starting one needs no
            // further rights.
            if ((!this.IsNew && !this.IsDuplicate) && !this.HasGroupChanged(group, false))
            {
                return true;
            }

            // An existing entry moved to another group needs move rights. A duplicate kept in its
            // original group skips this check but still falls through to the add-rights checks
            // below.
            if (!isNew && this.HasGroupChanged(group, isNew) && !this.Engine.Role.CanMove(this.Connection))
            {
                UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                return false;
            }

            // An empty or null group is the root, which is allowed only when the role has
            // CanAddInRoot.
            if (string.IsNullOrEmpty(group))
            {
                if (!Engine.Role.CanAddInRoot)
                {
                    UIManager.ShowAccessDenied(
                        new CanSaveResult(mode, CanSaveResult.ValidationError.RootGroup));
                    return false;
                }

                return true;
            }

            // For any other target group, the group's add rights decide. On refusal, the result
            // itself is passed to the access-denied dialog.
            CanSaveResult canSaveResult = this.Engine.Security.CanAddInGroup(group);
            if (canSaveResult.Result)
            {
                return true;
            }

            UIManager.ShowAccessDenied(canSaveResult);
            return false;
        }

        /// <summary>
        ///     Set all editable widget as not editable.
        /// </summary>
        /// <param name="containerWidget">Root widget</param>
        private void SetWidgetViewOnly(Widget containerWidget)
        {
            // A widget that is not a container has no children to walk, so the recursion stops
            // here.
            if ((containerWidget is Container container) == false)
            {
                return;
            }

            foreach (Widget child in container.Children)
            {
                // A PasswordVisibilityButton is skipped entirely, so it stays sensitive and the
                // password can still be revealed on a read-only page.
                if (child is PasswordVisibilityButton)
                {
                    continue;
                }

                // Layout containers are walked instead of being desensitized, because an
                // insensitive GTK container greys out all of its children, including the skipped
                // button.
                if (child is ScrolledWindow or Grid or Box or Frame or Viewport or Notebook or Stack or Alignment)
                {
                    this.SetWidgetViewOnly(child);
                }
                else if (child is TextView textView)
                {
                    // Text widgets stay sensitive but read-only, so their text can still be
                    // selected and copied.
                    textView.Editable = false;
                }
                else if (child is Entry textEntry)
                {
                    textEntry.IsEditable = false;
                }
                else
                {
                    // Any other widget, including containers not named above, is desensitized as a
                    // whole.
                    child.Sensitive = false;
                }
            }
        }

        /// <summary>
        /// Compares the new and starting groups as semicolon-separated lists and checks only the
        /// differences. Each group left behind needs edit rights. Each group added needs, in turn,
        /// the department rules, move rights for an existing entry, the root rule, and add rights,
        /// plus edit rights when the entry is not being added. Groups present in both lists are not
        /// checked.
        /// </summary>
        private bool CanSaveInGroupWithShortcuts(string groups, bool isNew)
        {
            if (this.ConnectionEditMode != ConnectionEditMode.Edit || this.IsPrivateConnection)
            {
                return true;
            }

            if ((!isNew && !this.IsDuplicate) && !this.HasGroupChanged(groups, false))
            {
                return true;
            }

            // A null value becomes the single empty group, which is the root.
            // StringSplitOptions.None keeps empty parts, so "A;" yields "A" and "", and the empty
            // part goes through the root checks.
            string[] newGroups = (groups ?? string.Empty).Split(new string[] { ";" }, StringSplitOptions.None);
            // A null starting group gives an empty list, so no group counts as removed and every
            // new group counts as added.
            string[] oldGroups = this.oldGroup?.Split(new string[] { ";" }, StringSplitOptions.None) ?? Array.Empty<string>();

            // Check that user has edit right for removed groups
            foreach (string oldGroup in oldGroups)
            {
                // Matching is exact and case-sensitive, so "a" and "A" are different groups.
                if (!newGroups.Contains(oldGroup))
                {
                    CanSaveResult canSaveResult = this.Engine.Security.CanEditInGroup(oldGroup);
                    if (!canSaveResult.Result)
                    {
                        UIManager.ShowAccessDenied(canSaveResult);
                        return false;
                    }
                }
            }

            // Check that user has move or edit right for new groups
            foreach (string newGroup in newGroups)
            {
                if (!oldGroups.Contains(newGroup))
                {
                    if (ConnectionManager.DataSource.Filters.HasDepartments)
                    {
                        if (string.IsNullOrEmpty(newGroup))
                        {
                            UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                            return false;
                        }

                        if (GroupConnectionTypeManager.IsCrossDepartment(newGroup))
                        {
                            UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Edit, CanSaveResult.ValidationError.CrossDepartment));
                            return false;
                        }
                    }

                    // mode follows the IsNew property. Add asks only for add rights, while Edit
                    // asks for add rights and then edit rights.
                    SaveMode mode = this.IsNew ? SaveMode.Add : SaveMode.Edit;
                    // For an existing entry, any added group counts as a move.
                    if (!isNew && !this.Engine.Role.CanMove(this.Connection))
                    {
                        UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                        return false;
                    }

                    if (string.IsNullOrEmpty(newGroup))
                    {
                        if (!Engine.Role.CanAddInRoot)
                        {
                            UIManager.ShowAccessDenied(
                                new CanSaveResult(mode, CanSaveResult.ValidationError.RootGroup));
                            return false;
                        }
                    }
                    else
                    {
                        CanSaveResult canSaveResult;
                        if (mode == SaveMode.Add)
                        {
                            canSaveResult = this.Engine.Security.CanAddInGroup(newGroup);
                        }
                        else
                        {
                            canSaveResult = this.Engine.Security.CanAddInGroup(newGroup);
                            if (!canSaveResult.Result)
                            {
                                UIManager.ShowAccessDenied(canSaveResult);
                                return false;
                            }

                            canSaveResult = this.Engine.Security.CanEditInGroup(newGroup);
                        }

                        if (!canSaveResult.Result)
                        {
                            UIManager.ShowAccessDenied(canSaveResult);
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A new entry always counts as changed. Otherwise this is an exact string comparison, so
        /// "B;A" against a starting "A;B" counts as a change.
        /// </summary>
        private bool HasGroupChanged(string group, bool isNew)
        {
            return isNew || group != this.oldGroup;
        }
    }
}
