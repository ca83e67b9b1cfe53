/*
 * Edits the data source's vault templates, kept as a working list of Connection objects in
 * `templates`. The list is read once from the data source settings and copied back into
 * VaultTemplates when OK is accepted. If the data source supports entries inside vault templates,
 * tcTemplates shows it as a tree, with each vault's TemplateGroup entries nested by ParentID.
 * Otherwise acTemplates shows a flat table where only whole templates can be added, edited or
 * deleted. Tree actions change the list in memory, then RefreshGlobalVault refreshes the template
 * engine and rebuilds the tree. AwakeFromNib must run first: it adds the buttons, computes the
 * access flags, starts selection observation and does the first load.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AppKit;
    using Client;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;
    using Foundation;
    using ObjCRuntime;

    [Register("DataSourceSettingsVaultTemplateViewController")]
    public partial class DataSourceSettingsVaultTemplateViewController : BgalvoTecSourceSettingsViewController
    {
        private string addEntryLabel = string.Empty;
        /// <summary>
        /// Computed once in AwakeFromNib together with isSharedTemplateSupported and never
        /// refreshed, so a role change while the sheet is open is not reflected in the enablement.
        /// </summary>
        private bool canAccessTemplates = false;
        private bool canAddEntry;
        private bool canAddTemplate;
        private bool canDelete;
        private bool canEdit;
        private bool isSharedTemplateSupported;
        private bool mustExpand = false;
        /// <summary>
        /// Stays null until LoadTemplates runs, which happens only with template access; while
        /// null, OnBeforeOKClick leaves the stored VaultTemplates untouched and LegacyAddTemplate
        /// does nothing.
        /// </summary>
        private List<Connection> templates;

        public DataSourceSettingsVaultTemplateViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsVaultTemplateViewController(NSCoder coder) : base(coder)
        {
        }

        public DataSourceSettingsVaultTemplateViewController(ConnectionEngine engine) : base(engine, "DataSourceSettingsVaultTemplateView", NSBundle.MainBundle)
        {
        }

        public new DataSourceSettingsVaultTemplateView View
        {
            get { return (DataSourceSettingsVaultTemplateView)base.View; }
        }

        /// <summary>
        /// Uses only the first selected object, so with several rows selected, edit and add-entry
        /// act on the first one; null when nothing is selected.
        /// </summary>
        private TemplateTreeNode SelectedNode
        {
            get
            {
                if (ArrayUtils.IsNullOrEmpty(this.tcTemplates.SelectedNodes))
                {
                    return null;
                }

                return this.tcTemplates.SelectedObjects[0] as TemplateTreeNode;
            }
        }

        /// <summary>
        /// Each setter wraps the change in WillChangeValue/DidChangeValue with the exported key, so
        /// controls bound to that key in AwakeFromNib update their enabled state or title
        /// immediately.
        /// </summary>
        [Export("addEntryLabel")]
        private string AddEntryLabel
        {
            get { return this.addEntryLabel; }
            set
            {
                this.WillChangeValue("addEntryLabel");
                this.addEntryLabel = value;
                this.DidChangeValue("addEntryLabel");
            }
        }

        /// <summary>
        /// The exported key string must match the key passed to Bind in AwakeFromNib; renaming one
        /// without the other silently breaks the binding.
        /// </summary>
        [Export("canAddEntry")]
        private bool CanAddEntry
        {
            get { return this.canAddEntry; }
            set
            {
                this.WillChangeValue("canAddEntry");
                this.canAddEntry = value;
                this.DidChangeValue("canAddEntry");
            }
        }

        [Export("canAddTemplate")]
        private bool CanAddTemplate
        {
            get { return this.canAddTemplate; }
            set
            {
                this.WillChangeValue("canAddTemplate");
                this.canAddTemplate = value;
                this.DidChangeValue("canAddTemplate");
            }
        }

        [Export("canDelete")]
        private bool CanDelete
        {
            get { return this.canDelete; }
            set
            {
                this.WillChangeValue("canDelete");
                this.canDelete = value;
                this.DidChangeValue("canDelete");
            }
        }

        [Export("canEdit")]
        private bool CanEdit
        {
            get { return this.canEdit; }
            set
            {
                this.WillChangeValue("canEdit");
                this.canEdit = value;
                this.DidChangeValue("canEdit");
            }
        }

        /// <summary>
        /// Table-mode counterpart of SelectedNode: reads the first selected row of acTemplates, or
        /// null when none is selected.
        /// </summary>
        private TemplatesModel SelectedTemplate
        {
            get
            {
                if (ArrayUtils.IsNullOrEmpty(this.acTemplates.SelectedObjects))
                {
                    return null;
                }

                return this.acTemplates.SelectedObjects[0] as TemplatesModel;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Chooses the UI once: tree actions on treeActionBar for data sources that hold
            // entries in vault templates, otherwise add, delete and edit on acBar for the flat
            // table.
            if (this.Engine.DataSource.SupportsEntriesInVaultTemplates)
            {
                Client.Controls.ActionBar.MenuItem mnAddTemplate = new Client.Controls.ActionBar.MenuItem(Properties.UIResources.lblAddVaultTemplate, this.mnuAddVaultTemplate_Click);
                mnAddTemplate.NativeItem.Bind("enabled", this, "canAddTemplate", null);

                Client.Controls.ActionBar.MenuItem mnAddEntry = new Client.Controls.ActionBar.MenuItem(Properties.UIResources.lblAddEntryToVaultTemplate, this.mnuAddEntrytoVaultTemplate_Click);
                mnAddEntry.NativeItem.Bind("enabled", this, "canAddEntry", null);

                // Both menu items share one add button, and each item's enabled state follows its
                // own bound flag.
                this.treeActionBar.AddMenuButton(NSImage.ImageNamed("NSAddTemplate"), new[] { mnAddTemplate, mnAddEntry });

                NSButton btEditTemplate = this.treeActionBar.AddActionButton(this.butEditTemplate_Click, NSImage.ImageNamed(NSImageName.ActionTemplate), Properties.UIResources.lblEdit);
                btEditTemplate.Bind("enabled", this, "canEdit", null);

                NSButton btDeleteTemplate = this.treeActionBar.AddActionButton(this.butDeleteTemplate_Click, NSImage.ImageNamed(NSImageName.RemoveTemplate), Properties.UIResources.lblDelete);
                btDeleteTemplate.Bind("enabled", this, "canDelete", null);
            }
            else
            {
                this.acBar.AddActionButton(this.LegacyAddTemplate, NSImage.ImageNamed(NSImageName.AddTemplate), Properties.UIResources.lblAdd);
                this.acBar.AddActionButton(this.LegacyDeleteTemplate, NSImage.ImageNamed(NSImageName.RemoveTemplate), Properties.UIResources.lblDelete);
                this.acBar.AddActionButton(this.LegacyEditTemplate, NSImage.ImageNamed(NSImageName.ActionTemplate), Properties.UIResources.lblEdit);
            }

            this.canAccessTemplates = this.Engine.Role.HasAccess(SecurityRoleDataSourceRight.Templates);
            this.isSharedTemplateSupported = TemplateManager.IsSharedTemplateSupported(this.Engine);

            // The Initial option invokes SelectionIndexesChanged right away, so the bound flags
            // are correct before the user selects anything.
            ObservingHandler.StartObserving(this.tcTemplates, "selectionIndexPaths", NSKeyValueObservingOptions.Initial, this.SelectionIndexesChanged);

            if (this.canAccessTemplates)
            {
                this.LoadTemplates();
            }
        }

        /// <summary>
        /// Returns false without touching the settings if the base validation fails. Otherwise it
        /// copies the working list into the settings as a new array.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (this.templates != null)
            {
                this.DataSourceSettingsModel.DataSourceSettings.VaultTemplates = this.templates.ToArray();
            }

            return true;
        }

        /// <summary>
        /// VaultID is the IDString of the top-level vault template the node belongs to, so this
        /// finds the owning vault for entry nodes as well as vault nodes; null if that vault is no
        /// longer in the list.
        /// </summary>
        private Connection FindCurrentVaultTemplate(TemplateTreeNode node)
        {
            var templateConnection = this.templates.FirstOrDefault(t => t.IDString == node.VaultID);
            return templateConnection;
        }

        /// <summary>
        /// Splits the selection into vault nodes (Id equals VaultID) and entry nodes. Example:
        /// selecting vault A and entry e1 of vault B deletes A after confirmation and removes e1
        /// (and its descendants) from B's TemplateGroup.
        /// </summary>
        private void DeleteSelection()
        {
            if (ArrayUtils.IsNullOrEmpty(this.tcTemplates.SelectedObjects))
            {
                return;
            }

            var selectedObjects = this.tcTemplates.SelectedObjects;
            List<TemplateTreeNode> treeNodes = new List<TemplateTreeNode>();
            foreach (var selectedObject in selectedObjects)
            {
                var node = selectedObject as TemplateTreeNode;
                if (node != null)
                {
                    treeNodes.Add(node);
                }
            }

            var vaultNodes = treeNodes.Where(n => n.Id == n.VaultID).ToArray();

            TemplateTreeNode[] entryNodes;
            if (!ArrayUtils.IsNullOrEmpty(vaultNodes))
            {
                // Entry nodes under a vault that DeleteVault has just removed find no vault in
                // DeleteEntries and are skipped.
                entryNodes = treeNodes.Except(vaultNodes).ToArray();
            }
            else
            {
                entryNodes = treeNodes.ToArray();
            }

            if (!ArrayUtils.IsNullOrEmpty(vaultNodes))
            {
                this.DeleteVault(vaultNodes);
            }

            if (!ArrayUtils.IsNullOrEmpty(entryNodes))
            {
                this.DeleteEntries(entryNodes);
            }

            this.RefreshGlobalVault();
        }

        private void butDeleteTemplate_Click(object sender, EventArgs e)
        {
            this.DeleteSelection();
        }

        /// <summary>
        /// Filters again to vault nodes, so it is correct even if called with mixed nodes. It asks
        /// one confirmation, naming the template when there is only one, and stops entirely on
        /// anything but Yes.
        /// </summary>
        private void DeleteVault(TemplateTreeNode[] nodes)
        {
            nodes = nodes.Where(n => n.Id == n.VaultID).ToArray();

            if (nodes.Length == 1)
            {
                if (Managers.UIManager.ShowYesNoQuestionMessage(string.Format(Properties.MsgResources.DoYouReallyWantToDeleteTheTemplateX, nodes[0].TemplateName), false) != System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }
            }
            else
            {
                if (Managers.UIManager.ShowYesNoQuestionMessage(Properties.MsgResources.DoYouReallyWantToDeleteAllSelectedTemplates, false) != System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }
            }

            foreach (var treeNode in nodes)
            {
                // Matches on the node's own Id, which for vault nodes equals the vault's IDString;
                // templates already gone from the list are skipped.
                var template = this.templates.FirstOrDefault(t => t.IDString == treeNode.Id);
                if (template == null)
                {
                    continue;
                }

                template.TemplateGroup = Array.Empty<Connection>();
                this.templates.Remove(template);
            }

            this.RefreshGlobalVault();
        }

        /// <summary>
        /// For each entry node, finds its vault, collects the entry plus every descendant linked
        /// through ParentID, and rebuilds the vault's TemplateGroup without them. Example: group g
        /// with child c and grandchild d: deleting g removes g, c and d.
        /// </summary>
        private void DeleteEntries(TemplateTreeNode[] nodes)
        {
            List<TemplateTreeNode> templatesToRemove = new List<TemplateTreeNode>();
            templatesToRemove.AddRange(nodes);

            foreach (var template in templatesToRemove)
            {
                var entryListToDelete = new List<Connection>();
                var tmpTemplate = this.templates.FirstOrDefault(t => t.IDString == template.VaultID);
                Connection tmpConnection = template.NodeConnection;

                // Skips nodes whose vault was removed or that carry no connection; nothing is
                // reported for them.
                if (tmpTemplate == null || tmpConnection == null)
                {
                    continue;
                }

                entryListToDelete.Add(tmpConnection);
                this.GetChildrenToDelete(tmpTemplate.TemplateGroup, tmpConnection.IDString, entryListToDelete);

                // Except compares the collected Connection objects with the group's members, so
                // removal relies on these being the same instances found in TemplateGroup.
                tmpTemplate.TemplateGroup = tmpTemplate.TemplateGroup.Except(entryListToDelete).ToArray();
            }
        }

        private void butEditTemplate_Click(object sender, EventArgs e)
        {
            TemplateTreeNode node = this.SelectedNode;
            if (node == null)
            {
                return;
            }

            // A node is a vault template exactly when its Id equals its VaultID, as set up by
            // BuildTree.
            bool isVaultTemplate = node.Id == node.VaultID;
            this.Edit(node, isVaultTemplate);
            this.RefreshGlobalVault();
        }

        /// <summary>
        /// Asks the user to pick one entry type, fills in group, repository and parent from the
        /// selected node, opens the template editor, and on OK adds the entry to the selected
        /// node's vault. Cancel at either dialog leaves the list unchanged.
        /// </summary>
        private void AddEntryToVault()
        {
            var node = this.SelectedNode;
            if (node == null)
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.VaultTemplateWasNotFound);
                return;
            }

            var connectionEngine = this.Engine;
            // Null if the vault was removed from the list; the ParentID fallback and the final
            // update below read it.
            var vaultTemplate = this.FindCurrentVaultTemplate(node);
            if (vaultTemplate == null)
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.VaultTemplateWasNotFound);
                return;
            }

            // For a vault node this is the vault connection itself, so the new entry's ParentID is
            // the vault ID and it becomes a top-level entry.
            var currentConnection = node.NodeConnection;

            // Template types and import types are excluded, so a vault template cannot be nested
            // inside another.
            var listModel = new ConnectionItemListViewModel(connectionEngine)
            {
                CanLoadCredentialTypes = true,
                CanLoadDataEntryTypes = true,
                CanLoadGroupTypes = true,
                CanLoadImportTypes = false,
                CanLoadSessionScriptToolTypes = ApplicationManager.IsRemoteDesktopManager,
                CanLoadSessionTypes = ApplicationManager.IsRemoteDesktopManager,
                CanLoadSyncTypes = true,
                CanLoadTemplates = false,
                CanLoadDocumentTypes = true,
                CanLoadVPNTypes = ApplicationManager.IsRemoteDesktopManager,
                AddOnly = true,
                FromTemplate = true
            };

            var addEntryController = new AddConnectionViewController(connectionEngine, listModel)
            {
                Title = Properties.UIResources.lblAddEntryToVaultTemplate,
            };

            if (DialogHelper.RunSheetForController(addEntryController, true) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            var entries = addEntryController.GetList();
            if (ArrayUtils.IsNullOrEmpty(entries))
            {
                return;
            }

            // Only the first returned entry is used.
            Connection newTemplate = entries[0];

            newTemplate.RepositoryID = ConnectionDefinitionManager.GlobalRepositoryID.ToString();

            // Example: selected entry in group "A\B". A new group named "C" gets Group "A\B\C" and
            // GroupMain "C". Any other entry gets Group "A\B" and, as GroupMain, the last piece
            // SplitGroup returns.
            string currentGroup = currentConnection?.Group ?? string.Empty;

            if (newTemplate.ConnectionType == ConnectionType.Group)
            {
                newTemplate.Group = string.IsNullOrEmpty(currentGroup) ? newTemplate.Name : $"{currentGroup}\\{newTemplate.Name}";
                newTemplate.GroupMain = newTemplate.Name;
            }
            else
            {
                newTemplate.Group = currentGroup;
                newTemplate.GroupMain = GroupConnectionManager.SplitGroup(currentGroup, true).LastOrDefault() ?? string.Empty;
            }

            // BuildTree nests entries by ParentID, so this places the new entry under the selected
            // node.
            newTemplate.ParentID = currentConnection?.IDString ?? vaultTemplate.IDString;

            var parms = new ConnectionEditorParameters
            {
                Connection = newTemplate,
                ConnectionEditMode = ConnectionEditMode.Template
            };

            if (ActionManager.ShowConnectionEditor(this.Engine, parms) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // Any entry with the same ID is dropped before appending, so the entry is never
            // duplicated and ends up last; a null group is treated as empty.
            vaultTemplate.TemplateGroup = (vaultTemplate.TemplateGroup ?? Array.Empty<Connection>())
                .Where(t => t.ID != newTemplate.ID)
                .Concat(new[] { newTemplate }).ToArray();

            this.RefreshGlobalVault();
        }

        /// <summary>
        /// Drives the add-entry label: true when an entry is selected, or when the selected vault
        /// node's connection is not a Group.
        /// </summary>
        private bool IsConnection()
        {
            TemplateTreeNode node = this.SelectedNode;
            if (node == null || node.NodeConnection == null)
            {
                return false;
            }

            Connection template = node.NodeConnection;
            return node.Id != node.VaultID || template.ConnectionType != ConnectionType.Group;
        }

        private void mnuAddEntrytoVaultTemplate_Click(object sender, EventArgs args)
        {
            this.AddEntryToVault();
        }

        /// <summary>
        /// Ignored while the engine is offline.
        /// </summary>
        private void mnuAddVaultTemplate_Click(object sender, EventArgs args)
        {
            if (this.Engine.IsOffline)
            {
                return;
            }

            this.AddVaultTemplate();
        }

        /// <summary>
        /// Table mode: creates a new VaultTemplate connection, edits it in Add mode, and appends it
        /// on OK. BuildTable then shows the row, with no global refresh.
        /// </summary>
        private void LegacyAddTemplate(object sender, EventArgs args)
        {
            if (this.templates == null)
            {
                return;
            }

            var connection = ConnectionManager.CreateConnectionInstance(this.Engine, ConnectionType.VaultTemplate, false, true);
            var parms = new ConnectionEditorParameters
            {
                Connection = connection,
                ConnectionEditMode = ConnectionEditMode.Add
            };

            if (ActionManager.ShowConnectionEditor(this.Engine, parms) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            this.templates.Add(connection);
            this.BuildTable();
        }

        /// <summary>
        /// Tree-mode counterpart of LegacyAddTemplate. It rebuilds the tree directly instead of
        /// calling RefreshGlobalVault.
        /// </summary>
        private void AddVaultTemplate()
        {
            var connection = ConnectionManager.CreateConnectionInstance(this.Engine, ConnectionType.VaultTemplate, false, true);
            var parms = new ConnectionEditorParameters
            {
                Connection = connection,
                ConnectionEditMode = ConnectionEditMode.Add
            };

            if (ActionManager.ShowConnectionEditor(this.Engine, parms) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            this.templates.Add(connection);
            this.BuildTree();
        }

        /// <summary>
        /// Deletes only the first selected row, after a confirmation, by matching its ID in the
        /// working list.
        /// </summary>
        private void LegacyDeleteTemplate(object sender, EventArgs args)
        {
            if (this.SelectedTemplate == null)
            {
                return;
            }

            if (Kernel.UIService.ShowYesNoQuestionMessage(Properties.MsgResources.DoYouReallyWantToDeleteTheSelectedTemplates) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            var template = this.templates.FirstOrDefault(t => t.IDString == this.SelectedTemplate.ID);
            if (template == null)
            {
                return;
            }

            this.templates.Remove(template);

            this.BuildTable();
        }

        /// <summary>
        /// Edits a clone so that cancelling leaves the list untouched. An entry is edited in
        /// Template mode and then replaces its old copy in the vault's TemplateGroup by ID, moving
        /// it to the end. A vault is edited in Add mode and replaces the old object at the same
        /// index, keeping its position. Access is checked again at edit time.
        /// </summary>
        private void Edit(TemplateTreeNode node, bool editVaultTemplate)
        {
            var oldTemplate = this.templates.FirstOrDefault(t => t.IDString == node.VaultID);
            // NodeConnection is cloned before the vault lookup, so the node must carry a
            // connection.
            var newTemplate = node.NodeConnection.Clone(true, false);

            if (oldTemplate == null || newTemplate == null)
            {
                return;
            }

            if (!this.Engine.Role.HasAccess(SecurityRoleDataSourceRight.Templates))
            {
                return;
            }

            if (!editVaultTemplate)
            {
                var parms = new ConnectionEditorParameters
                {
                    Connection = newTemplate,
                    ConnectionEditMode = ConnectionEditMode.Template,
                    ConnectionEditMethod = ConnectionEditMethod.UpdateTree
                };

                if (ActionManager.ShowConnectionEditor(this.Engine, parms) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                oldTemplate.TemplateGroup = oldTemplate.TemplateGroup
                    .Where(e => e.ID != newTemplate.ID)
                    .Concat(new[] { newTemplate }).ToArray();
            }
            else
            {
                var vaultTemplate = oldTemplate.Clone(true, false);
                var parms = new ConnectionEditorParameters
                {
                    Connection = vaultTemplate,
                    ConnectionEditMode = ConnectionEditMode.Add
                };
                // On cancel nothing is replaced, but the refresh below still runs.
                if (ActionManager.ShowConnectionEditor(this.Engine, parms) == System.Windows.Forms.DialogResult.OK)
                {
                    var index = this.templates.IndexOf(oldTemplate);
                    this.templates.RemoveAt(index);
                    this.templates.Insert(index, vaultTemplate);
                }
            }

            this.mustExpand = true;
            this.RefreshGlobalVault();
        }

        /// <summary>
        /// The selection indexes are captured before the edit and restored after BuildTable,
        /// because replacing the array controller's Content resets its selection.
        /// </summary>
        private void LegacyEditTemplate(object sender, EventArgs args)
        {
            var selectedTemplate = this.SelectedTemplate;
            var indexes = this.acTemplates.SelectionIndexes;

            if (selectedTemplate == null)
            {
                return;
            }

            var oldTemplate = this.templates.FirstOrDefault(t => t.IDString == selectedTemplate.ID);
            if (oldTemplate == null)
            {
                return;
            }

            // Store a copy, in case of canceling.
            var newTemplate = oldTemplate.Clone(true, false);

            var parms = new ConnectionEditorParameters
            {
                Connection = newTemplate,
                ConnectionEditMode = ConnectionEditMode.Add,
            };

            if (ActionManager.ShowConnectionEditor(this.Engine, parms) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // Replacing at the same index keeps the edited template in its original position in
            // the list and in the saved VaultTemplates.
            var index = this.templates.IndexOf(oldTemplate);
            this.templates.RemoveAt(index);
            this.templates.Insert(index, newTemplate);

            this.BuildTable();
            this.acTemplates.SelectionIndexes = indexes;
        }

        /// <summary>
        /// Reads the data source settings only on the first call. Later calls, including those from
        /// RefreshGlobalVault, only rebuild the view from the in-memory list, so unsaved edits
        /// survive a refresh.
        /// </summary>
        private void LoadTemplates()
        {
            if (this.templates == null)
            {
                this.templates = new List<Connection>();

                var dataSource = this.Engine.DataSource.GetDataSourceSettings();
                this.templates = dataSource.VaultTemplates.ToList();
            }

            // The view is rebuilt even for an empty list, so nothing from the last deletion keeps
            // showing.
            if (this.templates != null)
            {
                if (this.Engine.DataSource.SupportsEntriesInVaultTemplates)
                {
                    this.BuildTree();
                }
                else
                {
                    this.BuildTable();
                }
            }
        }

        /// <summary>
        /// Replaces the table content with one TemplatesModel per template, in list order; the
        /// models copy their values, so any change needs another BuildTable.
        /// </summary>
        private void BuildTable()
        {
            NSMutableArray data = new NSMutableArray();

            foreach (var template in this.templates)
            {
                data.Add(new TemplatesModel(template));
            }

            this.acTemplates.Content = data;
        }

        /// <summary>
        /// Starts each root node with VaultID equal to its own ID, which is how vault nodes are
        /// recognised. Entries whose ParentID equals the vault ID become its top-level children.
        /// </summary>
        private void BuildTree()
        {
            this.tcTemplates.Content = new NSMutableArray();

            foreach (var template in this.templates)
            {
                var node = new TemplateTreeNode(template, this.Engine);
                node.AddChildren(template.TemplateGroup, this.Engine, template.IDString, template.IDString);
                this.tcTemplates.AddObject(node);
            }
        }

        /// <summary>
        /// Depth-first: appends every entry whose ParentID is parentID, then recurses into each of
        /// them, so toDelete receives all descendants and never the starting entry itself.
        /// </summary>
        private void GetChildrenToDelete(Connection[] templateGroup, string parentID, List<Connection> toDelete)
        {
            var childrens = templateGroup.Where(t => t.ParentID == parentID).ToArray();
            if (!ArrayUtils.IsNullOrEmpty(childrens))
            {
                toDelete.AddRange(childrens);
                foreach (var children in childrens)
                {
                    this.GetChildrenToDelete(templateGroup, children.IDString, toDelete);
                }
            }
        }

        /// <summary>
        /// True only when the selected entry's parent, looked up in the same vault's TemplateGroup,
        /// exists and is not a Group. Example: a credential entry under a session entry returns
        /// true, so adding a further entry there is disabled.
        /// </summary>
        private bool IsSubConnection()
        {
            TemplateTreeNode node = this.SelectedNode;
            if (node == null)
            {
                return false;
            }

            if (node.Id == node.VaultID)
            {
                return false;
            }

            var entry = node.NodeConnection;
            if (entry == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(entry.ParentID))
            {
                return false;
            }

            var vaultTemplate = this.templates.FirstOrDefault(t => t.IDString == node.VaultID);
            if (vaultTemplate?.TemplateGroup == null)
            {
                return false;
            }

            var parent = vaultTemplate.TemplateGroup.FirstOrDefault(e => e.IDString == entry.ParentID);
            return parent != null && parent.ConnectionType != ConnectionType.Group;
        }

        /// <summary>
        /// Refreshes the global connection manager through the engine's template engine, then
        /// rebuilds the view from the working list without reloading it from the data source.
        /// </summary>
        private void RefreshGlobalVault()
        {
            ConnectionEngine tempEngine;
            this.Engine.GetTemplateEngine(out tempEngine);

            GlobalConnectionManager.Refresh(tempEngine);
            this.LoadTemplates();
        }

        /// <summary>
        /// Editing requires template access, an online engine and shared-template support. Edit
        /// needs exactly one selected node and delete needs at least one. Add-template needs
        /// nothing selected, and add-entry is off under a non-group parent.
        /// </summary>
        private void SelectionIndexesChanged()
        {
            var some = this.tcTemplates.SelectedObjects.Count() > 0;
            var one = this.tcTemplates.SelectedObjects.Count() == 1;
            var canEdit = this.canAccessTemplates && !this.Engine.IsOffline && this.isSharedTemplateSupported;

            this.AddEntryLabel = this.IsConnection() ? Properties.UIResources.lblAddSubEntry : Properties.UIResources.lblAddEntry;
            this.CanAddEntry = canEdit && !this.IsSubConnection();
            this.CanAddTemplate = canEdit;
            this.CanEdit = canEdit && one;
            this.CanDelete = canEdit && some;
        }

        /// <summary>
        /// acBar and acTemplates serve the table mode; tcTemplates, ovTemplates and treeActionBar
        /// serve the tree mode.
        /// </summary>
        [Outlet]
        private Client.Controls.ActionBar acBar { get; set; }

        [Outlet]
        private NSArrayController acTemplates { get; set; }

        [Outlet]
        private NSOutlineView ovTemplates { get; set; }

        [Outlet]
        private NSTreeController tcTemplates { get; set; }

        [Outlet]
        private Client.Controls.ActionBar treeActionBar { get; set; }

        /// <summary>
        /// Nib actions reach the same code paths as the action-bar buttons.
        /// </summary>
        [Action("AddEntry:")]
        private void AddEntry(NSObject sender)
        {
            this.AddEntryToVault();
        }

        [Action("Delete:")]
        private void Delete(NSObject sender)
        {
            this.DeleteSelection();
        }

        [Action("Edit:")]
        private void Edit(NSObject sender)
        {
            TemplateTreeNode node = this.SelectedNode;
            if (node == null)
            {
                return;
            }

            bool isVaultTemplate = node.Id == node.VaultID;
            this.Edit(node, isVaultTemplate);
        }

        /// <summary>
        /// Disposes each outlet and sets it to null; the null checks make repeated calls harmless.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.acBar != null)
            {
                this.acBar.Dispose();
                this.acBar = null;
            }

            if (this.acTemplates != null)
            {
                this.acTemplates.Dispose();
                this.acTemplates = null;
            }

            if (this.ovTemplates != null)
            {
                this.ovTemplates.Dispose();
                this.ovTemplates = null;
            }

            if (this.tcTemplates != null)
            {
                this.tcTemplates.Dispose();
                this.tcTemplates = null;
            }

            if (this.treeActionBar != null)
            {
                this.treeActionBar.Dispose();
                this.treeActionBar = null;
            }
        }
    }
}
