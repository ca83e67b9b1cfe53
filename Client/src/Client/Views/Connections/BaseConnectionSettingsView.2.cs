/*
 * Base class for connection settings pages. It holds the connection being edited and records its
 * group at construction, so later checks can tell whether the group changed. It also exposes
 * edit-mode flags that derived pages read. Save hands the page's own Connection to the abstract
 * SaveInConnection, and SetViewOnly walks the widget tree to lock the inputs. CanSaveInGroup
 * checks a target group against department, move, root and add rights, showing a message before
 * any refusal. When either the old or the new group string contains ";" it switches to per-group
 * checks instead. EditEmbeddedCredentialEntry edits credentials on a trimmed clone and copies them
 * back only when the editor is accepted.
 */
using Client.Views.Controls;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Pango;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Client.Views.Connections;

public abstract class BaseConnectionSettingsView : CustomContainer, Client.Interfaces.IConnectionSettingPage
{
    #region Fields
    
    /// <summary>
    /// Recorded once in the constructor and never updated, so HasGroupChanged always compares
    /// against the group the connection had when the page was built, even if Connection is
    /// reassigned later.
    /// </summary>
    private readonly string oldGroup;
    
    #endregion
    
    #region Constructors    

    protected BaseConnectionSettingsView(Connection connection, ConnectionEditMode connectionEditMode = ConnectionEditMode.Design, [CallerFilePath] string path = null) : base(path)
    {
        Connection = connection;
        // With a null connection, oldGroup is null, so any non-null group later counts as changed.
        oldGroup = Connection?.Group;
        ConnectionEditMode = connectionEditMode;
    }

    #endregion
    
    #region Properties

    public virtual string DefaultName => string.Empty;
    public Connection Connection { get; set; }
    /// <summary>
    /// When true always disable the group of a connect independently of the rights granted to the user
    /// </summary>
    public bool DisableGroup { get; set; }
    protected ConnectionEditMode ConnectionEditMode { get; set; }
    /// <summary>
    /// Resolved again from the current Connection on every access rather than cached.
    /// </summary>
    protected ConnectionEngine Engine => EngineCurrencyManager.EngineOrDefault(Connection);
    /// <summary>
    /// Every condition must hold, and Connection must be non-null. A new entry that is not a
    /// duplicate may pick a group even when the role cannot move it. A sub-connection, view mode or
    /// DisableGroup always disables the group, as does a cross-department group when department
    /// filters are active.
    /// </summary>
    protected bool IsGroupEnabled => !IsViewMode
                                     && ConnectionEditMode != ConnectionEditMode.ManageFolderAccessRights
                                     && (Engine.Role.CanMove(Connection) || IsNewButNotDuplicate)
                                     && !Connection.IsSubConnection
                                     && !DisableGroup
                                     && (!ConnectionManager.DataSource.Filters.HasDepartments
                                         || !GroupConnectionTypeManager.IsCrossDepartment(Connection.Group));
    public bool IsDuplicate { get; set; }
    public bool IsNew { get; set; }
    /// <summary>
    /// A duplicate is flagged as new but does not get the new-entry exemption from the move right
    /// in IsGroupEnabled.
    /// </summary>
    public bool IsNewButNotDuplicate => IsNew && !IsDuplicate;
    public bool IsPrivateConnection => PrivateConnectionService.IsCurrent;

    protected bool IsViewMode => ConnectionEditMode == ConnectionEditMode.View;
    protected virtual bool UseHostRepository { get; set; }
    protected virtual bool UseCredentialRepository { get; set; }
    /// <summary>
    /// True only for the three listed modes. BaseGeneralSettingsView uses it to show and edit the
    /// template name instead of the entry name.
    /// </summary>
    protected bool IsTemplateOrDefaultSettingsMode =>
        ConnectionEditMode is ConnectionEditMode.ShareTemplate
            or ConnectionEditMode.ManageFolder or ConnectionEditMode.ShareMachine;
    #endregion

    #region Methods

    #region Protected Member

    /// <summary>
    /// A null or empty id gives None. Known ids are matched by exact, case-sensitive string
    /// comparison, and two distinct ids both give Repository. Any other non-empty id falls through
    /// to Embedded.
    /// </summary>
    protected CredentialSourceMode GetCredentialSource(string id)
    {
        if (string.IsNullOrEmpty(id))
            return CredentialSourceMode.None;

        switch (id)
        {
            case "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA":
                return CredentialSourceMode.ActiveDirectory;
            case "E2CC9029-CA3A-4308-BA54-16D5029BC8ED":
            case "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF":
                return CredentialSourceMode.Repository;
            case "9F3C3BCF-068A-4927-B996-CA52154CAE3B":
                return CredentialSourceMode.CyberArk;
            case "245A4245-48E7-4DF5-9C4C-11861D8E1F81":
                return CredentialSourceMode.Keeper;
            case "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F":
                return CredentialSourceMode.HashiCorpVault;
            case "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC":
                return CredentialSourceMode.GlobalRepository;
            case "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE":
                return CredentialSourceMode.DelineaSecretServer;
            case "0BCD4B51-1E29-4FCF-9B01-15684E1FA033":
                return CredentialSourceMode.OnePassword;

            default:
                return CredentialSourceMode.Embedded;
        }
    }
    
    #endregion
    /// <summary>
    /// Derived pages implement the actual validation and copying in SaveInConnection; false means
    /// the page rejected its input.
    /// </summary>
    public bool Save()
    {
        return SaveInConnection(Connection);
    }

    public virtual void SetViewOnly()
    {
        SetWidgetViewOnly(this);
    }

    /// <summary>
    /// Only the listed layout types are descended into. TextView and Entry are made non-editable
    /// rather than insensitive, so their content stays readable. Any other widget, including a
    /// container type not in the list, is made insensitive as a whole. PasswordVisibilityButton is
    /// skipped so it stays usable in view-only mode.
    /// </summary>
    private void SetWidgetViewOnly(Gtk.Widget containerWidget)
    {
        if (!(containerWidget is Container parent))
            return;

        foreach (Gtk.Widget childWidget in parent.Children)
        {
            if (childWidget is PasswordVisibilityButton)
                continue;

            if (childWidget is ScrolledWindow or Grid or Box or Frame or Viewport or Notebook or Stack or Alignment)
                SetWidgetViewOnly(childWidget);
            else if (childWidget is TextView textView)
                textView.Editable = false;
            else if (childWidget is Entry entry)
                entry.IsEditable = false;
            else
                childWidget.Sensitive = false;
        }
    }

    public abstract bool SaveInConnection(Connection connectionToSave);
    #endregion

    public virtual void Initialize()
    {
    }
    
    /// <summary>
    /// Works on a clone kept to its important data and typed as a credential entry, so the live
    /// Connection changes only when the user accepts.
    /// </summary>
    protected void EditEmbeddedCredentialEntry()
    {
        var conn = Connection.Clone(keepOnlyImportantData: true);
        conn.ConnectionType = ConnectionType.CredentialEntry;

        // With no embedded credentials yet, the user first picks a credential type. Cancelling
        // that window returns with nothing changed.
        if (Connection.Credentials.IsEmptyEmbeddedCredentials)
        {
            using (var addWnd = new AddConnectionWindow(Engine) { IsChildLegacy = false, CanLoadImportTypes = false, AddConnectionType = AddConnectionType.CredentialEntry })
            {
                if (addWnd.Run() == (int)Gtk.ResponseType.Accept)
                {
                    conn.Credentials.CredentialType = addWnd.SelectedConnection.Credentials.CredentialType;
                    conn.Credentials.ConnectionSubType = addWnd.SelectedConnection.Credentials.ConnectionSubType;
                }
                else
                {
                    return;
                }
            }
        }

        using (var wnd = ConnectionEditorManager.GetEditor(conn, ConnectionEditMode.Design, ConnectionEditMethod.Modal, embedded: true))
        {
            if (wnd.Run() == (int)Gtk.ResponseType.Accept)
            {
                // Replaces the whole Credentials object with the clone's, not individual fields.
                Connection.Credentials = conn.Credentials;
            }
        }
    }
    
    #region Group
    
    /// <summary>
    /// Checks run in a fixed order. Outside Design mode, or in a private vault, everything is
    /// allowed. A ";" in the new or old group goes to the shortcut path. With departments, an empty
    /// group is refused even if unchanged, and a changed cross-department group is refused. An
    /// unchanged existing entry passes. A moved existing entry needs the move right. An empty group
    /// needs root-add rights. Otherwise Engine.Security.CanAddInGroup decides. Example: editing an
    /// entry from "A" to "B" needs CanMove, then CanAddInGroup("B").
    /// </summary>
    protected bool CanSaveInGroup(string group, bool isNew)
    {
        if (ConnectionEditMode != ConnectionEditMode.Design || IsPrivateConnection)
            return true;

        if ((group != null && group.Contains(";")) || (oldGroup != null && oldGroup.Contains(";")))
        {
            return CanSaveInGroupWithShortcuts(group, isNew);
        }
        
        // handle cross departement cases first
        if (ConnectionManager.DataSource.Filters.HasDepartments)
        {
            if (string.IsNullOrEmpty(group))
            {
                UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                return false;
            }

            if (!HasGroupChanged(group, isNew))
                return true;

            if (GroupConnectionTypeManager.IsCrossDepartment(group))
            {
                UIManager.ShowAccessDenied(
                    new CanSaveResult(SaveMode.Edit,
                        CanSaveResult.ValidationError.CannotDropFolderInThisDepartement));
                return false;
            }
        }

        // saveMode only affects the message shown for insufficient root rights.
        var saveMode = IsNew ? SaveMode.Add : SaveMode.Edit;

        if (!isNew && !HasGroupChanged(group, isNew: false))
            return true;
        
        // Reached only when the group changed or isNew is true; for new entries the move right is
        // not required.
        if (HasGroupChanged(group, isNew) && !isNew && !SecurityRoleManager.CanMove(Connection))
        {
            UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
            return false;
        }

        if (string.IsNullOrEmpty(group))
        {
            if (!RootConnectionManager.CanAddInRoot)
            {
                UIManager.ShowAccessDenied(
                    new CanSaveResult(saveMode, CanSaveResult.ValidationError.CurrentRoleHasInsufficientRights));
                return false;
            }

            return true;
        }

        var canSaveResult = Engine.Security.CanAddInGroup(group);

        if (canSaveResult.Result)
            return true;

        UIManager.ShowAccessDenied(canSaveResult);
        return false;
    }
    #endregion Group

    /// <summary>
    /// Example: old "A;B" and new "B;C". Removed group A needs CanEditInGroup. Added group C goes
    /// through the department, move and root checks, then needs CanAddInGroup, and also
    /// CanEditInGroup when editing. B appears in both and is not checked.
    /// </summary>
    bool CanSaveInGroupWithShortcuts(string groups, bool isNew)
    {
        if (ConnectionEditMode != ConnectionEditMode.Design || IsPrivateConnection)
            return true;

        if (!isNew && !HasGroupChanged(groups, isNew: false))
            return true;

        // StringSplitOptions.None keeps empty segments, so "A;;B" yields an empty entry that is
        // treated as the root. A null string becomes an empty list, so every old group counts as
        // removed.
        var allGroups = groups?.Split(new[] { ";" }, StringSplitOptions.None) ?? Array.Empty<string>();

        var oldGroups = oldGroup?.Split(new[] { ";" }, StringSplitOptions.None) ?? Array.Empty<string>();

        foreach (var group in oldGroups)
        {
            if (!allGroups.Contains(group))
            {
                var canSaveResult = Engine.Security.CanEditInGroup(group);

                if (!canSaveResult.Result)
                {
                    UIManager.ShowAccessDenied(canSaveResult);
                    return false;
                }
            }
        }

        foreach (var group in allGroups)
        {
            if (!oldGroups.Contains(group))
            {
                // handle cross departement cases first
                if (ConnectionManager.DataSource.Filters.HasDepartments)
                {
                    if (string.IsNullOrEmpty(group))
                    {
                        UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                        return false;
                    }
                    
                    if (GroupConnectionTypeManager.IsCrossDepartment(group))
                    {
                        UIManager.ShowAccessDenied(
                            new CanSaveResult(SaveMode.Edit,
                                CanSaveResult.ValidationError.CannotDropFolderInThisDepartement));
                        return false;
                    }
                }

                var saveMode = IsNew ? SaveMode.Add : SaveMode.Edit;

                if (!isNew && !SecurityRoleManager.CanMove(Connection))
                {
                    UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                    return false;
                }

                if (string.IsNullOrEmpty(group))
                {
                    if (!RootConnectionManager.CanAddInRoot)
                    {
                        UIManager.ShowAccessDenied(
                            new CanSaveResult(saveMode, CanSaveResult.ValidationError.CurrentRoleHasInsufficientRights));
                        return false;
                    }

                    // A root entry that passes the root-add check skips the group-level add and
                    // edit checks.
                    continue;
                }

                CanSaveResult canSaveResult;

                // An existing entry must be allowed both to add to and to edit in a newly added
                // group; a new entry needs only the add right.
                if (saveMode == SaveMode.Add)
                    canSaveResult = Engine.Security.CanAddInGroup(group);
                else
                {
                    canSaveResult = Engine.Security.CanAddInGroup(group);

                    if (!canSaveResult.Result)
                    {
                        UIManager.ShowAccessDenied(canSaveResult);
                        return false;
                    }

                    canSaveResult = Engine.Security.CanEditInGroup(group);
                }

                if (!canSaveResult.Result)
                {
                    UIManager.ShowAccessDenied(canSaveResult);
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// A plain string comparison, so reordering "A;B" to "B;A" counts as a change. A new entry
    /// always counts as changed.
    /// </summary>
    bool HasGroupChanged(string group, bool isNew)
    {
        return isNew || group != oldGroup;
    }
}
