/*
 * Lets the user pick a group from a vault's tree of connections in a modal dialog, optionally
 * choosing the vault first. The constructor sets single selection and group filtering. When vault
 * selection is shown, it fills the combo so that each change reloads the tree from SelectedEngine.
 * LoadConnectionList clears and refills the tree from the given connections, group entries derived
 * from the group string and the shared tempGroups, then selects that group and remembers it for
 * the current-group button. RepositoryInformation pairs each combo entry's repository with its
 * engine.
 */
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;


namespace Client.Windows.Select;

public partial class SelectGroupWindow : BaseModalDialog
{
    /// <summary>
    /// Static, so these group names are shared by every instance; LoadConnectionList adds any that
    /// are missing from the tree.
    /// </summary>
    static readonly List<string> tempGroups = [];
#pragma warning disable CS0649
    [Builder.Object]
    readonly Button butOk;
    [Builder.Object]
    readonly Button butCurrentGroup;
    [Builder.Object]
    readonly Label lblTitle;
    [Builder.Object]
    readonly ComboBox cbVaultSelection;
#pragma warning restore CS0649
    readonly Views.Controls.ConnectionTreeView treeVault;

    /// <summary>
    /// Group passed to the last LoadConnectionList call, which OnCurrentGroup selects again.
    /// </summary>
    string loadedGroup;

    public SelectGroupWindow(ConnectionEngine engine, bool showVaultSelection = false,
        bool showSessionGroupOnly = false, bool showCredentialGroupOnly = false, bool showCurrentGroupButton = true) :
        base(engine)
    {
        treeVault = new Views.Controls.ConnectionTreeView(default(ConnectionSourceContext), Builder.GetRawOwnedObject("treeVault"));
        treeVault.Selection.Mode = SelectionMode.Single;
        treeVault.OnDoubleClick += OnDoubleClick;
        treeVault.ShowCredentialGroupOnly = showCredentialGroupOnly;
        treeVault.ShowSessionGroupOnly = showSessionGroupOnly;

        butCurrentGroup.Visible = showCurrentGroupButton;
        cbVaultSelection.Visible = showVaultSelection;
        if (showVaultSelection)
        {
            LoadVaultSelection();
        }
    }

    public string CurrentGroup => treeVault.CurrentGroup;

    public string Title
    {
        get => lblTitle.Text;
        set => lblTitle.Text = value;
    }

    public ConnectionEngine SelectedEngine
    {
        get
        {
            var repo = SelectedRepository;
            // Falls back to the dialog's own engine when the combo has no selection, for example
            // when vault selection is hidden.
            return repo == null ? Engine : repo.Engine;
        }
    }

    RepositoryInformation SelectedRepository
    {
        get { return cbVaultSelection.GetSelectedValue<RepositoryInformation>(); }
    }

    void LoadVaultSelection()
    {
        // The handler is attached before the combo is filled, so activating the matching entry at
        // the end loads the tree for that vault.
        cbVaultSelection.Changed += (_, _) =>
        {
            treeVault.LoadConnectionEngine(SelectedEngine, ConnectionViewMode.Disabled);
        };

        cbVaultSelection.ClearStore();
        // For a private engine the user's vault is listed first, and its repository is renamed to
        // the localized user-vault label.
        if (Engine.IsPrivate)
        {
            var engineUser = Engine.UserEngine;
            var rep = engineUser.Repository;
            rep.Name = UIResources.gbUserVault;
            cbVaultSelection.AppendValues(rep.Name, new RepositoryInformation(engineUser, rep));
        }

        foreach (var repository in Engine.Context.Repositories)
        {
            cbVaultSelection.AppendValues(repository.Name, new RepositoryInformation(Engine, repository));
        }

        // Activates the entry whose repository name matches the engine's current repository;
        // returning true stops the walk at the first match.
        cbVaultSelection.Model.Foreach((model, _, iter) =>
        {
            if (model.GetValue(iter, 1) is not RepositoryInformation repoInfo)
            {
                return false;
            }

            if (repoInfo.Repository.Name != Engine.Repository.Name)
            {
                return false;
            }

            cbVaultSelection.SetActiveIter(iter);
            return true;
        });
    }

    public void LoadConnectionList(string group, Connection[] connections, bool showSessionGroupOnly,
        bool showCredentialGroupOnly, bool showCurrentGroupButton = true,
        ConnectionViewMode viewMode = default)
    {
        treeVault.Clear();
        // A null list leaves the tree empty and keeps the loadedGroup from an earlier call.
        if (connections == null)
        {
            return;
        }

        treeVault.ShowSessionGroupOnly = showSessionGroupOnly;
        treeVault.ShowCredentialGroupOnly = showCredentialGroupOnly;
        loadedGroup = group;

        treeVault.LoadConnectionList(Engine, connections, viewMode);

        var connectionsList = new List<Connection>(connections);

        // Adds a group connection for each non-empty group from GetMultiGroups, so the requested
        // groups appear even when no connection belongs to them.
        foreach (var item in GroupConnectionTypeManager.GetMultiGroups(group))
        {
            if (!string.IsNullOrEmpty(item))
            {
                var groupConnection = ConnectionManager.CreateGroupConnection(Engine, item);
                connectionsList.Add(groupConnection);
            }
        }

        treeVault.LoadGroups(connectionsList.ToArray());

        foreach (var item in tempGroups)
        {
            // Only groups that are not already found in the tree are added.
            if (treeVault.FindItem(item).Equals(TreeIter.Zero))
            {
                var iter = treeVault.LoadGroup(item, false);
                treeVault.ExpandRow(treeVault.Model.GetPath(iter), false);
            }
        }


        // Everything is collapsed first, then the loaded group is selected.
        treeVault.CollapseAll();
        treeVault.SelectGroup(group, ConnectionRootType.Group);

        butCurrentGroup.Visible = showCurrentGroupButton;
    }

    void OnDoubleClick(IConnectionSource source)
    {
        butOk.Click();
    }

    void OnExpandAll(object sender, EventArgs args)
    {
        treeVault.ExpandAll();
    }

    void OnCollapseAll(object sender, EventArgs args)
    {
        treeVault.CollapseAll();
    }

    void OnCurrentGroup(object sender, EventArgs args)
    {
        treeVault.SelectGroup(loadedGroup, ConnectionRootType.Group);
    }
}

/// <summary>
/// Pairs a repository with the engine that serves it, and ToString gives the repository name.
/// </summary>
public class RepositoryInformation(ConnectionEngine engine, RepositoryEntity repository)
{
    public RepositoryEntity Repository { get; set; } = repository;

    public ConnectionEngine Engine { get; set; } = engine;

    public override string ToString()
    {
        return Repository.Name;
    }
}
