/*
 * Shows a modal picker for the kind of entry to add: a category tree on the left narrows a flow
 * box of type tiles, and the chosen tile yields a new connection object for the caller. Callers
 * set the CanLoad flags (directly or through AddConnectionType or AddConnectionTypes), plus
 * IsChildLegacy, IsSubConnection and IsAddTemplateMode, before the dialog is shown, because
 * nothing is loaded until the Shown event. On show, LoadTreeView appends category rows to
 * sourceStore and each loader method fills the flow box from a descriptor registry. Each row's
 * visibility column is then set to whether anything was loaded for it. Tiles are refiltered
 * through CanAdd and IsFiltered whenever the category, search text or check boxes change, and OK
 * saves the chosen category and item so the next opening restores them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Resources.Images;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Dialogs;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Connections.ITAssetManagement;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Application = Gtk.Application;
using Builder = Gtk.Builder;
using ColumnType = Daldevel.RemoteDesktopManager.Connections.ITAssetManagement.ColumnType;
using FlowBox = Gtk.FlowBox;
using ItemTypeEnum = Daldevel.RemoteDesktopManager.ItemTypeEnum;
using OperationSystem = Daldevel.RemoteDesktopManager.Connections.ITAssetManagement.OperationSystem;

namespace Client.Windows
{
    /// <summary>
    /// Derives from BaseModalDialog; after an Ok response the caller reads SelectedConnection,
    /// CurrentConnections, SelectedConnections or GetList.
    /// </summary>
    public class AddConnectionWindow : BaseModalDialog
    {
        /// <summary>
        /// Gets a builder from BuilderHelper and chains to the private constructor, which needs the
        /// builder both for the base window object and for binding the fields.
        /// </summary>
        public AddConnectionWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The base class receives the raw window object named after this class; Autoconnect then
        /// binds the [UI] fields and handlers, so none of the fields below can be used before it
        /// runs.
        /// </summary>
        private AddConnectionWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(AddConnectionWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The check boxes start from the saved options, and their toggle handlers write
            // changes back to the same options.
            chkShowDeprecatedEntry.Active = OptionManager.Options.ShowDeprecatedEntry;
            chkShowSubTypes.Active = OptionManager.Options.IncludeSubConnectionsInFilter;

            // This must run before the Find call below, because it is what assigns
            // vaultContentType; reversing them would look up the descriptor for the field's
            // default value.
            this.SetVaultContentTypePanel();

            this.vaultContentTypeDescriptor = VaultContentTypeManager.Find(this.vaultContentType);
            // Column 3 of sourceStore holds each category's visibility flag, so the tree shows
            // only rows whose flag is true; OnShown sets that flag once the tiles are loaded.
            this.filterCategory.VisibleColumn = 3;

            // All loading waits for the Shown event, so the CanLoad flags and mode properties the
            // caller sets after construction still take effect.
            this.Shown += OnShown;
            // The flow box calls these for each child: FilterConnections decides whether a tile
            // shows and SortConnections orders the tiles; InvalidateFilter makes it rerun the
            // filter.
            this.fbConnectionTypes.FilterFunc = this.FilterConnections;
            this.fbConnectionTypes.SortFunc = this.SortConnections;
        }

        /// <summary>
        /// Orders tiles by name with an ordinal, case-sensitive comparison, so "RDP" sorts before
        /// "Rdp". A child that is not a ConnectionTypeEntry is pushed after the entries: a
        /// non-entry first argument returns 1, and a non-entry second argument returns -1.
        /// </summary>
        private int SortConnections(FlowBoxChild child1, FlowBoxChild child2)
        {
            if (child1 is not ConnectionTypeEntry item1)
            {
                return 1;
            }

            if (child2 is not ConnectionTypeEntry item2)
            {
                return -1;
            }

            return string.Compare(item1.Name, item2.Name, StringComparison.Ordinal);
        }

        /// <summary>
        /// A tile is visible only if it is a ConnectionTypeEntry and CanAdd accepts it for the
        /// category selected now.
        /// </summary>
        private bool FilterConnections(FlowBoxChild child) => child is ConnectionTypeEntry item && this.CanAdd(item);

        /// <summary>
        /// Restores the saved category by walking the rows of the tree's model and comparing column
        /// 2 (the item type) with the saved value; returning true from the callback stops the walk
        /// at the first match.
        /// </summary>
        private void SelectTreeNode(ItemTypeEnum selectedNewEntryNode)
        {
            bool nodeSelected = false;

            this.tvCategory.Model.Foreach((model, _, iter) =>
            {
                if ((ItemTypeEnum)model.GetValue(iter, 2) != selectedNewEntryNode)
                {
                    return false;
                }

                nodeSelected = true;
                this.tvCategory.Selection.SelectIter(iter);

                return true;
            });

            // No row carried the saved type, for example because that category was not added this
            // time, so the first row is selected instead; an empty model leaves nothing selected.
            if (nodeSelected == false)
            {
                if (this.tvCategory.Model.GetIterFirst(out var iter))
                {
                    this.tvCategory.Selection.SelectIter(iter);
                }
            }
        }

        /// <summary>
        /// Setting this narrows loading to one kind of entry. Default turns every CanLoad flag on;
        /// any other value turns them all off and then turns one back on. For example, Credential
        /// leaves only CanLoadCredentialTypes true, so the tree shows Credentials (if the usage
        /// profile allows) plus All. Set it before the dialog is shown; it overwrites flags set by
        /// AddConnectionTypes or set directly.
        /// </summary>
        public AddConnectionType AddConnectionType
        {
            get
            {
                return this.addConnectionType;
            }

            set
            {
                this.addConnectionType = value;

                if (value == AddConnectionType.Default)
                {
                    this.InitializeCanLoadTypes(canLoad: true);
                    return;
                }

                // For every non-Default value, sync types, templates and the Popular category stay
                // off, since no case below turns them back on; a value without a case leaves all
                // flags off.
                this.InitializeCanLoadTypes(canLoad: false);

                switch (value)
                {
                    case AddConnectionType.Group:
                        this.CanLoadGroupTypes = true;
                        break;

                    case AddConnectionType.DataEntry:
                        this.CanLoadDataEntryTypes = true;
                        break;

                    case AddConnectionType.SessionTool:
                        this.CanLoadSessionToolTypes = true;
                        break;

                    case AddConnectionType.Contact:
                        this.CanLoadContactTypes = true;
                        break;

                    case AddConnectionType.Document:
                        this.CanLoadDocumentTypes = true;
                        break;

                    case AddConnectionType.Credential:
                        this.CanLoadCredentialTypes = true;
                        break;

                    case AddConnectionType.Session:
                        this.CanLoadSessionTypes = true;
                        break;

                    case AddConnectionType.Import:
                        this.CanLoadImportTypes = true;
                        break;

                    case AddConnectionType.VPN:
                        this.CanLoadVPNTypes = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Asks TemplateManager for a connection built from the entry's default template and
        /// sub-template; when that yields null, the entry's own prototype connection is returned
        /// instead.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Connection CreateDefaultConnection(ConnectionTypeEntry item)
        {
            var sessionConn = TemplateManager.CreateDefaultTypeTemplate(this.Engine, item.DefaultTemplateId, item.SubTemplateId, true);
            return sessionConn ?? item.Connection;
        }

        /// <summary>
        /// Appends a category row: column 0 the icon, column 1 the label, column 2 the ItemTypeEnum
        /// used by the filter and the saved options, column 3 the visibility flag, which starts
        /// true until OnShown knows whether the category has tiles.
        /// </summary>
        private Gtk.TreeIter AddCategory(string text, ItemTypeEnum itemType, string svgName)
        {
            return this.sourceStore.AppendValues(ImageResources.GetSvgSmallImage(svgName).ToPixbuf(), text, itemType, true);
        }

        /// <summary>
        /// Decides which connection a tile stands for. Entries without a default template id, such
        /// as template tiles, return their own connection. Otherwise the default-template
        /// connection is returned in template mode, when the add-entry mode is neither Application
        /// nor UserPreferenceMode, or when shared templates are not supported.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Connection GetConnectionFromItem(ConnectionTypeEntry item)
        {
            if (string.IsNullOrEmpty(item.DefaultTemplateId))
            {
                return item.Connection;
            }

            var session = this.CreateDefaultConnection(item);

            if (this.IsAddTemplateMode)
            {
                return session;
            }

            if (TemplateManager.AddEntryMode(this.Engine) != AddEntryMode.Application && TemplateManager.AddEntryMode(this.Engine) != AddEntryMode.UserPreferenceMode)
            {
                return session;
            }

            if (TemplateManager.IsSharedTemplateSupported(Engine) == false)
            {
                return session;
            }

            // Trace: in Application mode, no templates returns the default connection and exactly
            // one returns that template, while two or more fall through. In UserPreferenceMode, no
            // templates returns the default connection. Every other case reaches the null at the
            // end.
            var templates = TemplateManager.GetAddTemplates(this.Engine, item.Connection);

            if (TemplateManager.AddEntryMode(this.Engine) == AddEntryMode.Application)
            {
                if (templates.IsNullOrEmpty())
                {
                    return session;
                }

                if (templates.Length == 1)
                {
                    return templates[0];
                }
            }

            if (TemplateManager.AddEntryMode(this.Engine) == AddEntryMode.UserPreferenceMode && templates.IsNullOrEmpty())
            {
                return session;
            }

            return null;
        }

        /// <summary>
        /// Creates one contact tile for each descriptor that is not excluded for this engine and
        /// that the vault's content type supports. Each tile gets a new ContactRemoteDesktop
        /// connection carrying the descriptor's contact type and subtype. Returns whether at least
        /// one tile was added, which OnShown stores as the Contact row's visibility.
        /// </summary>
        private bool AddContactTypes()
        {
            var hasItems = false;

            if (this.CanLoadContactTypes == false)
            {
                return false;
            }

            foreach (ContactTypeDescriptor connectionTypeDescriptor in ContactTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(this.Engine, connectionTypeDescriptor))
                {
                    continue;
                }

                if (!this.vaultContentTypeDescriptor.IsSupportedType(connectionTypeDescriptor.ConnectionType))
                {
                    continue;
                }

                var item = new ConnectionTypeEntry(ItemTypeEnum.Contact, connectionTypeDescriptor.UniversalCategory)
                {
                    Connection = ConnectionManager.CreateConnectionInstance(this.Engine, ConnectionType.ContactRemoteDesktop, addDefaultTemplate: true),
                };

                item.Connection.MetaInformation.ContactType = connectionTypeDescriptor.ConnectionType;
                item.Connection.MetaInformation.ConnectionSubType = connectionTypeDescriptor.SubType;

                this.AddEntryItem(item, connectionTypeDescriptor);
                // Replaces the image that AddEntryItem just set with a direct Pixbuf cast of the
                // same descriptor image, so this line only takes effect while it stays after
                // AddEntryItem; the other loaders repeat this order.
                item.Image = (Pixbuf)connectionTypeDescriptor.GetLargeImage();
                this.LoadItemInFlowBox(item);
                hasItems = true;
            }

            return hasItems;
        }

        /// <summary>
        /// Credential tiles, each with a new Credential connection carrying the descriptor's
        /// credential type and subtype, and the credentials label as its suffix. Returns whether
        /// any tile was added.
        /// </summary>
        private bool AddCredentialTypes()
        {
            var hasItems = false;

            if (this.CanLoadCredentialTypes == false)
            {
                return false;
            }

            foreach (CredentialResolverConnectionTypeDescriptor connectionTypeDescriptor in CredentialTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(this.Engine, connectionTypeDescriptor))
                {
                    continue;
                }

                // When the usage profile disables credential management, UseLoggedOnCredentials is
                // the only credential type still offered.
                if (connectionTypeDescriptor.ConnectionType != CredentialResolverConnectionType.UseLoggedOnCredentials
                    && this.usageProfile.CredentialManagementTypeEnabled == false)
                {
                    continue;
                }

                if (this.vaultContentTypeDescriptor.IsSupportedType(connectionTypeDescriptor.ConnectionType))
                {
                    var item = new ConnectionTypeEntry(connectionTypeDescriptor.Category, connectionTypeDescriptor.UniversalCategory)
                    {
                        Suffix = UIResources.lblCredentials,
                        Connection = ConnectionManager.CreateConnectionInstance(this.Engine, ConnectionType.Credential, addDefaultTemplate: true),
                    };

                    item.Connection.Credentials.CredentialType = connectionTypeDescriptor.ConnectionType;
                    item.Connection.Credentials.ConnectionSubType = connectionTypeDescriptor.SubType;

                    this.AddEntryItem(item, connectionTypeDescriptor);
                    item.Image = (Pixbuf)connectionTypeDescriptor.GetLargeImage();
                    this.LoadItemInFlowBox(item);
                    hasItems = true;
                }
            }

            return hasItems;
        }

        /// <summary>
        /// Information tiles; returns whether any were added, which becomes the information row's
        /// visibility.
        /// </summary>
        private bool AddDataEntryTypes()
        {
            var hasItems = false;

            if (this.CanLoadDataEntryTypes == false)
            {
                return false;
            }

            foreach (DataEntryConnectionTypeDescriptor connectionTypeDescriptor in DataEntryConnectionTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(this.Engine, connectionTypeDescriptor))
                {
                    continue;
                }

                if (!this.vaultContentTypeDescriptor.IsSupportedType(connectionTypeDescriptor.ConnectionType))
                {
                    continue;
                }

                var item = new ConnectionTypeEntry(connectionTypeDescriptor.Category, connectionTypeDescriptor.UniversalCategory)
                {
                    Connection = ConnectionManager.CreateConnectionInstance(this.Engine, ConnectionType.DataEntry, addDefaultTemplate: true),
                };

                // Each new DataEntry connection starts with one type entry pairing the
                // descriptor's type and subtype.
                item.Connection.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(connectionTypeDescriptor.ConnectionType, connectionTypeDescriptor.SubType));

                this.AddEntryItem(item, connectionTypeDescriptor);
                item.Image = (Pixbuf)connectionTypeDescriptor.GetLargeImage();
                this.LoadItemInFlowBox(item);
                hasItems = true;
            }

            return hasItems;
        }

        /// <summary>
        /// Document tiles. Unlike the other loaders, the descriptors come from
        /// Kernel.DocumentTypeService and the exclusion check is asked of the engine rather than of
        /// ConnectionManager.
        /// </summary>
        private bool AddDocumentTypes()
        {
            var hasItems = false;

            if (this.CanLoadDocumentTypes == false)
            {
                return false;
            }

            var descriptors = Kernel.DocumentTypeService.Descriptors;

            foreach (DocumentTypeDescriptor connectionTypeDescriptor in descriptors)
            {
                if (this.Engine.IsExcludedType(connectionTypeDescriptor))
                {
                    continue;
                }

                if (!this.vaultContentTypeDescriptor.IsSupportedType(connectionTypeDescriptor.ConnectionType))
                {
                    continue;
                }

                var item = new ConnectionTypeEntry(connectionTypeDescriptor.Category, connectionTypeDescriptor.UniversalCategory)
                {
                    Connection = ConnectionManager.CreateConnectionInstance(this.Engine, ConnectionType.Document, addDefaultTemplate: true),
                };

                item.Connection.Document.DocumentType = connectionTypeDescriptor.ConnectionType;
                item.Connection.Document.ConnectionSubType = connectionTypeDescriptor.SubType;

                this.AddEntryItem(item, connectionTypeDescriptor);
                item.Image = (Pixbuf)connectionTypeDescriptor.GetLargeImage();
                this.LoadItemInFlowBox(item);
                hasItems = true;
            }

            return hasItems;
        }

        /// <summary>
        /// Folder tiles, each with a new Group connection and the folder label as suffix. This
        /// loader has no vault content-type check, so group types are offered for every kind of
        /// vault.
        /// </summary>
        private bool AddGroupTypes()
        {
            var hasItems = false;

            if (this.CanLoadGroupTypes == false)
            {
                return false;
            }

            foreach (GroupConnectionTypeDescriptor connectionTypeDescriptor in GroupConnectionTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(this.Engine, connectionTypeDescriptor))
                {
                    continue;
                }

                var item = new ConnectionTypeEntry(connectionTypeDescriptor.Category, connectionTypeDescriptor.UniversalCategory)
                {
                    Suffix = UIResources.lblFolder,
                    Connection = ConnectionManager.CreateConnectionInstance(this.Engine, ConnectionType.Group, addDefaultTemplate: true),
                };

                item.Connection.GroupDetails.GroupType = connectionTypeDescriptor.ConnectionType;
                item.Connection.GroupDetails.ConnectionSubType = connectionTypeDescriptor.SubType;

                this.AddEntryItem(item, connectionTypeDescriptor);
                item.Image = (Pixbuf)connectionTypeDescriptor.GetLargeImage();
                this.LoadItemInFlowBox(item);
                hasItems = true;
            }

            return hasItems;
        }

        /// <summary>
        /// Macro, script and tool tiles, each with a new SessionTool connection whose Tools section
        /// gets the descriptor's type and subtype.
        /// </summary>
        private bool AddSessionToolTypes()
        {
            var hasItems = false;

            if (this.CanLoadSessionToolTypes == false)
            {
                return false;
            }

            foreach (SessionToolConnectionTypeDescriptor connectionTypeDescriptor in SessionToolTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(this.Engine, connectionTypeDescriptor))
                {
                    continue;
                }

                if (!this.vaultContentTypeDescriptor.IsSupportedType(connectionTypeDescriptor.ConnectionType))
                {
                    continue;
                }

                var item = new ConnectionTypeEntry(connectionTypeDescriptor.Category, connectionTypeDescriptor.UniversalCategory)
                {
                    Suffix = UIResources.gbMacroScriptTool,
                    Connection = ConnectionManager.CreateConnectionInstance(this.Engine, ConnectionType.SessionTool, addDefaultTemplate: true)
                };

                item.Connection.Tools.ConnectionType = connectionTypeDescriptor.ConnectionType;
                item.Connection.Tools.ConnectionSubType = connectionTypeDescriptor.SubType;

                this.AddEntryItem(item, connectionTypeDescriptor);
                item.Image = (Pixbuf)connectionTypeDescriptor.GetLargeImage();
                this.LoadItemInFlowBox(item);
                hasItems = true;
            }

            return hasItems;
        }

        /// <summary>
        /// Loads session tiles and, unlike the other loaders, returns the entries themselves,
        /// because OnShown derives the visibility of three rows (Session, IT asset and
        /// Miscellaneous) from this one list. With CanLoadSessionTypes off, the empty list makes
        /// all three flags false.
        /// </summary>
        private IEnumerable<ConnectionTypeEntry> AddSessionTypes()
        {
            var list = new List<ConnectionTypeEntry>();
            
            if (this.CanLoadSessionTypes == false)
            {
                return list;
            }

            foreach (ConnectionTypeDescriptor connectionTypeDescriptor in ConnectionTypeManager.Descriptors)
            {
                // System, unsupported and removed descriptors are never offered, and the check
                // below leaves out tool-category sessions entirely.
                if (connectionTypeDescriptor.IsSystem || connectionTypeDescriptor.IsSupported == false || connectionTypeDescriptor.IsRemoved)
                {
                    continue;
                }

                if (connectionTypeDescriptor.ConnectionCategory == ConnectionCategory.Tool)
                {
                    continue;
                }

                // When the usage profile disables session types, LocalDisplay is the only session
                // type still loaded.
                if (connectionTypeDescriptor.ConnectionType != ConnectionType.LocalDisplay && this.usageProfile.SessionTypeEnabled == false)
                {
                    continue;
                }

                if (!this.vaultContentTypeDescriptor.IsSupportedType(connectionTypeDescriptor.ConnectionType))
                {
                    continue;
                }

                // Repository descriptors also need RepositoryManager support on this engine.
                if (connectionTypeDescriptor is RepositoryConnectionTypeDescriptor && !RepositoryManager.IsSupported(Engine))
                {
                    continue;
                }

                connectionTypeDescriptor.GetLargeImage();

                var session = ConnectionManager.CreateConnectionInstance(this.Engine, connectionTypeDescriptor.ConnectionType, addDefaultTemplate: true);

                if (ConnectionManager.IsExcludedType(this.Engine, connectionTypeDescriptor))
                {
                    continue;
                }

                var item = new ConnectionTypeEntry(connectionTypeDescriptor.ConnectionCategory, connectionTypeDescriptor.UniversalCategory)
                {
                    Connection = session
                };

                this.AddEntryItem(item, connectionTypeDescriptor);
                // The subtype is set on the connection after AddEntryItem, and the tile keeps the
                // image AddEntryItem converted, with no second cast as in the other loaders.
                item.Connection.ConnectionSubType = connectionTypeDescriptor.SubType;

                this.LoadItemInFlowBox(item);

                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Decides whether a tile counts toward the Session category: tool, credential and macro
        /// connection categories and the Document universal category do not. OnShown hides the
        /// Session row when only such tiles were loaded.
        /// </summary>
        private static bool IsIncludedInSession(ConnectionTypeEntry item)
        {
            if (item.ConnectionCategory == ConnectionCategory.Tool
                || item.ConnectionCategory == ConnectionCategory.Credential
                || item.ConnectionCategory == ConnectionCategory.Macro)
            {
                return false;
            }

            return item.UniversalCategory != ConnectionUniversalCategory.Document;
        }

        /// <summary>
        /// Copies the descriptor's display data onto the tile. DefaultTemplateId takes the
        /// descriptor's TypeID, which GetConnectionFromItem and CreateDefaultConnection later use;
        /// the deprecated, add-on and free-edition flags feed IsFiltered, and the keywords feed the
        /// search.
        /// </summary>
        private void AddEntryItem(ConnectionTypeEntry item, IConnectionTypeDescriptor connectionTypeDescriptor)
        {
            item.Name = connectionTypeDescriptor.Name;
            item.DefaultTemplateId = connectionTypeDescriptor.TypeID;
            item.Image = connectionTypeDescriptor.GetLargeImage().ToPixbuf();
            item.Keywords = connectionTypeDescriptor.Keywords;

            item.IsAddOn = connectionTypeDescriptor.IsAddOn;
            item.IsDeprecated = connectionTypeDescriptor.IsDeprecated;
            item.IsExcludedFromFree = connectionTypeDescriptor.IsExcludedFromFree;
        }

        /// <summary>
        /// Sync tiles. CanLoadSyncTypes is turned on only by InitializeCanLoadTypes(true) or a
        /// direct set, so a non-Default AddConnectionType leaves this loader empty; CanAdd also
        /// hides sync tiles on non-enterprise data sources in most categories.
        /// </summary>
        private bool AddSyncTypes()
        {
            var hasItems = false;

            if (this.CanLoadSyncTypes == false)
            {
                return false;
            }

            foreach (SyncTypeDescriptor connectionTypeDescriptor in SyncTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(this.Engine, connectionTypeDescriptor))
                {
                    continue;
                }

                if (!this.vaultContentTypeDescriptor.IsSupportedType(connectionTypeDescriptor.ConnectionType))
                {
                    continue;
                }

                var item = new ConnectionTypeEntry(ItemTypeEnum.Sync, connectionTypeDescriptor.UniversalCategory)
                {
                    Suffix = UIResources.lblSynchronizer,
                    Connection = ConnectionManager.CreateConnectionInstance(this.Engine, ConnectionType.Sync, addDefaultTemplate: true)
                };

                item.Connection.Sync.SyncType = connectionTypeDescriptor.ConnectionType;
                item.Connection.Sync.ConnectionSubType = connectionTypeDescriptor.SubType;

                this.AddEntryItem(item, connectionTypeDescriptor);
                item.Image = (Pixbuf)connectionTypeDescriptor.GetLargeImage();
                this.LoadItemInFlowBox(item);
                hasItems = true;
            }

            return hasItems;
        }

        /// <summary>
        /// Adds one tile per stored template, using the template connection itself rather than a
        /// new instance and leaving DefaultTemplateId empty, so GetConnectionFromItem returns that
        /// connection unchanged.
        /// </summary>
        private bool AddTemplates()
        {
            var hasItems = false;

            if (this.CanLoadTemplates == false)
            {
                return false;
            }

            foreach (Daldevel.RemoteDesktopManager.Business.Connection connection in TemplateManager.Templates(this.Engine))
            {
                // Template tiles always pass IsFiltered's child-legacy rule because their item
                // type is Template, so document, sync and group templates have to be removed here.
                if (this.IsChildLegacy && (ConnectionDefinitionManager.IsDocumentType(connection) || ConnectionDefinitionManager.IsSyncType(connection) || ConnectionDefinitionManager.IsGroupType(connection)))
                {
                    continue;
                }

                if (connection.Template.UseInAdd == false)
                {
                    continue;
                }

                if (UsageProfileManager.SupportType(Engine, connection) == false)
                {
                    continue;
                }

                var descriptor = ConnectionTypeManager.GetDescriptor(Engine, connection);

                if (!this.vaultContentTypeDescriptor.IsSupportedTypeByDescriptor(descriptor))
                {
                    continue;
                }

                // Inside a sub-connection, group templates are skipped, matching how IsFiltered
                // hides group tiles there.
                if (this.IsSubConnection && ConnectionDefinitionManager.IsGroupType(connection))
                {
                    continue;
                }

                if (connection.Template.UseInAdd == false)
                {
                    continue;
                }

                var name = TemplateManager.GetTemplateName(connection);

                var item = new ConnectionTypeEntry(ItemTypeEnum.Template, ConnectionUniversalCategory.None)
                {
                    Image = ImageManager.GetLargeImage(Engine, connection).ToPixbuf(),
                    Name = name,
                    Connection = connection,
                    Suffix = UIResources.lblTemplate
                };

                this.LoadItemInFlowBox(item);
                hasItems = true;
            }

            return hasItems;
        }

        /// <summary>
        /// VPN tiles, each with a new VPN connection whose application and application subtype come
        /// from the descriptor. Returns whether any were added.
        /// </summary>
        private bool AddVPNTypes()
        {
            var hasItems = false;

            if (this.CanLoadVPNTypes == false)
            {
                return false;
            }

            foreach (var connectionTypeDescriptor in VPNManager.Descriptors)
            {
                // Descriptors marked Existing are skipped along with excluded types.
                if (connectionTypeDescriptor.Existing || VPNManager.IsExcludedType(this.Engine, connectionTypeDescriptor))
                {
                    continue;
                }

                // With no data source, this check is skipped and the type is kept.
                if (this.Engine.DataSource != null && this.Engine.DataSource.IsVPNTypeSupported(connectionTypeDescriptor) == false)
                {
                    continue;
                }

                // Vault support is checked against the VPN application rather than against a
                // connection type.
                if (!this.vaultContentTypeDescriptor.IsSupportedType(connectionTypeDescriptor.Application))
                {
                    continue;
                }

                if (!SupportManager.IsSupported(connectionTypeDescriptor))
                {
                    continue;
                }

                var item = new ConnectionTypeEntry(connectionTypeDescriptor.Category, connectionTypeDescriptor.UniversalCategory)
                {
                    Connection = ConnectionManager.CreateConnectionInstance(this.Engine, ConnectionType.VPN, addDefaultTemplate: true),
                };

                item.Connection.VPN.Application = connectionTypeDescriptor.Application;
                item.Connection.VPN.ApplicationSubType = connectionTypeDescriptor.ApplicationSubType;

                this.AddEntryItem(item, connectionTypeDescriptor);
                item.Image = (Pixbuf)connectionTypeDescriptor.GetLargeImage();
                this.LoadItemInFlowBox(item);
                hasItems = true;
            }

            return hasItems;
        }

        /// <summary>
        /// The per-category filter rule, run for every tile whenever the filter is invalidated.
        /// Popular and Misc show only general or miscellaneous tiles, but while search text is
        /// present they search every tile that passes IsFiltered. Every path that can return true
        /// also passes IsFiltered.
        /// </summary>
        private bool CanAdd(ConnectionTypeEntry item)
        {
            var nodeType = this.SelectedCategory;

            if (nodeType == ItemTypeEnum.Popular)
            {
                if (!string.IsNullOrEmpty(this.txtSearchFilter.Text))
                {
                    return !this.IsFiltered(item);
                }

                return item.IsGeneral && !this.IsFiltered(item);
            }

            if (nodeType == ItemTypeEnum.Misc)
            {
                if (!string.IsNullOrEmpty(this.txtSearchFilter.Text))
                {
                    return !this.IsFiltered(item);
                }

                return item.IsMisc && !this.IsFiltered(item);
            }

            // IT asset gathers credential-category tiles, inventory tiles and IT asset information
            // entries whatever their item type; search text does not widen it.
            if (nodeType == ItemTypeEnum.ITAsset)
            {
                if (item.ConnectionCategory == ConnectionCategory.Credential || item.UniversalCategory == ConnectionUniversalCategory.Inventory || item.DataEntryCategory == DataEntryCategory.ITAssetManagement)
                {
                    return !this.IsFiltered(item);
                }

                return false;
            }

            // This check comes after the three categories above, so hiding sync tiles on
            // non-enterprise data sources applies only to All, Session and the type-specific
            // categories.
            if (!DataSourceManager.IsEnterpriseDataSource(this.Engine) && item.ItemType == ItemTypeEnum.Sync)
            {
                return false;
            }

            // All shows every kind of tile except templates and imports.
            if (nodeType == ItemTypeEnum.All)
            {
                if (item.ItemType == ItemTypeEnum.Template || item.ItemType == ItemTypeEnum.Import)
                {
                    return false;
                }

                return !this.IsFiltered(item);
            }

            // Session shows only session tiles outside the tool category.
            if (nodeType == ItemTypeEnum.Session)
            {
                if (item.ItemType != ItemTypeEnum.Session)
                {
                    return false;
                }

                if (item.ConnectionCategory == ConnectionCategory.Tool)
                {
                    return false;
                }

                return !this.IsFiltered(item);
            }

            // The Import category never shows tiles.
            if (nodeType == ItemTypeEnum.Import)
            {
                return false;
            }

            // The folder category also shows tiles whose universal category is Document, which
            // LoadItemInFlowBox tags with the folder label.
            if (nodeType == ItemTypeEnum.Group)
            {
                if (item.ItemType == ItemTypeEnum.Group || item.UniversalCategory == ConnectionUniversalCategory.Document)
                {
                    return !this.IsFiltered(item);
                }

                return false;
            }

            // Example: an information entry with DataEntryCategory ITAssetManagement is rejected
            // here and appears under IT asset; one whose DataEntryCategory has no value is
            // rejected as well.
            if (nodeType == ItemTypeEnum.DataEntry)
            {
                if (item.ItemType == ItemTypeEnum.DataEntry)
                {
                    if (item.UniversalCategory != ConnectionUniversalCategory.Tool && item.DataEntryCategory.HasValue && item.DataEntryCategory != DataEntryCategory.ITAssetManagement)
                    {
                        return !this.IsFiltered(item);
                    }
                }

                return false;
            }

            // The remaining categories (Contact, Credential, Document, VPN, Sync, macro tools,
            // Template) need an exact item-type match.
            return item.ItemType == nodeType && !this.IsFiltered(item);
        }

        /// <summary>
        /// Maps the category a tile is filed under to the label stored in its Tag; types without a
        /// case, such as Session or Macro, fall through to the session label.
        /// </summary>
        private string GetItemTypeEnumText(ItemTypeEnum itemItemType)
        {
            switch (itemItemType)
            {
                case ItemTypeEnum.Contact:
                    return Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Contact;
                case ItemTypeEnum.Credential:
                    return Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Credential;
                case ItemTypeEnum.Document:
                    return Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Document;
                case ItemTypeEnum.Group:
                    return Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Group;
                case ItemTypeEnum.DataEntry:
                    return Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_DataEntry;
                case ItemTypeEnum.MacroScriptTool:
                    return Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_SessionTool;
                case ItemTypeEnum.Template:
                    return Daldevel.RemoteDesktopManager.Properties.UIResources.lblTemplate;
                case ItemTypeEnum.Import:
                    return Daldevel.RemoteDesktopManager.Properties.UIResources.lblImport;
                case ItemTypeEnum.VPN:
                    return Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_VPN;
                case ItemTypeEnum.Sync:
                    return Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Sync;
                case ItemTypeEnum.Misc:
                    return Daldevel.RemoteDesktopManager.Properties.UIResources.lblMiscellaneous;
                case ItemTypeEnum.ITAsset:
                    return Daldevel.RemoteDesktopManager.Properties.UIResources.gbInventoryManagement;
                default:
                    return Daldevel.RemoteDesktopManager.Properties.UIResources.lblSession;
            }
        }

        /// <summary>
        /// Sets the twelve stored CanLoad flags to one value; CanLoadMisc follows
        /// CanLoadSessionTypes and is not stored.
        /// </summary>
        private void InitializeCanLoadTypes(bool canLoad)
        {
            this.CanLoadContactTypes = canLoad;
            this.CanLoadCredentialTypes = canLoad;
            this.CanLoadDataEntryTypes = canLoad;
            this.CanLoadDocumentTypes = canLoad;
            this.CanLoadGeneral = canLoad;
            this.CanLoadGroupTypes = canLoad;
            this.CanLoadImportTypes = canLoad;
            this.CanLoadSessionToolTypes = canLoad;
            this.CanLoadSessionTypes = canLoad;
            this.CanLoadSyncTypes = canLoad;
            this.CanLoadTemplates = canLoad;
            this.CanLoadVPNTypes = canLoad;
        }

        /// <summary>
        /// Returns true to hide a tile. The checks run in order: deprecated entries unless their
        /// check box is on, free-edition exclusions on non-enterprise sources, add-ons when policy
        /// disables them, child-legacy and sub-connection limits, sub-templates unless shown, and
        /// last the search text.
        /// </summary>
        private bool IsFiltered(ConnectionTypeEntry item)
        {
            if (item.IsDeprecated && !this.chkShowDeprecatedEntry.Active)
            {
                return true;
            }

            if (item.IsExcludedFromFree && !DataSourceManager.IsEnterpriseDataSource(this.Engine))
            {
                return true;
            }

            if (PolicyManager.Policy.DisableAddOn || PolicyManager.Policy.DisableAddOnEntries)
            {
                if (item.IsAddOn)
                {
                    return true;
                }
            }

            // In child-legacy mode only session, information, contact, template, sync, macro tool
            // and credential tiles remain.
            if (this.IsChildLegacy && item.ItemType != ItemTypeEnum.Session && item.ItemType != ItemTypeEnum.DataEntry
                && item.ItemType != ItemTypeEnum.Contact && item.ItemType != ItemTypeEnum.Template && item.ItemType != ItemTypeEnum.Sync && item.ItemType != ItemTypeEnum.MacroScriptTool && item.ItemType != ItemTypeEnum.Credential)
            {
                return true;
            }

            if (this.IsSubConnection && item.ItemType == ItemTypeEnum.Group)
            {
                return true;
            }
            if (item.IsSubTemplate && !this.chkShowSubTypes.Active)
            {
                return true;
            }

            // An empty search keeps every tile that passed the rules above.
            if (string.IsNullOrEmpty(this.txtSearchFilter.Text))
            {
                return false;
            }

            // The search matches anywhere in the name, ignoring case, and then any keyword the
            // same way; for example "ssh" keeps a tile named "Secure Shell" whose keywords include
            // "SSH". With no match and no keywords the tile is hidden.
            if (item.Name.Contains(this.txtSearchFilter.Text, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (item.Keywords != null)
            {
                return !item.Keywords.Any(k => k.Contains(this.txtSearchFilter.Text, StringComparison.OrdinalIgnoreCase));
            }

            return true;
        }

        /// <summary>
        /// Tags the tile with the label of the category it is shown under and adds it to the flow
        /// box. Universal Tool, Inventory and Document map to Miscellaneous, IT asset and Folder;
        /// credential-category and IT asset information entries go to IT asset, and macros to
        /// Macro. Everything else uses its own item type, matching CanAdd's Misc, ITAsset and Group
        /// rules.
        /// </summary>
        private void LoadItemInFlowBox(ConnectionTypeEntry item)
        {
            ItemTypeEnum categoryType;

            if (item.UniversalCategory is ConnectionUniversalCategory.Tool or ConnectionUniversalCategory.Inventory or ConnectionUniversalCategory.Document)
            {
                categoryType = item.UniversalCategory switch
                {
                    ConnectionUniversalCategory.Tool => ItemTypeEnum.Misc,
                    ConnectionUniversalCategory.Inventory => ItemTypeEnum.ITAsset,
                    ConnectionUniversalCategory.Document => ItemTypeEnum.Group,
                    _ => item.ItemType
                };
            }
            else if (item.ConnectionCategory == ConnectionCategory.Credential)
            {
                categoryType = ItemTypeEnum.ITAsset;
            }
            else if (item.ConnectionCategory == ConnectionCategory.Macro)
            {
                categoryType = ItemTypeEnum.Macro;
            }
            else if (item.DataEntryCategory == DataEntryCategory.ITAssetManagement)
            {
                categoryType = ItemTypeEnum.ITAsset;
            }
            else
            {
                categoryType = item.ItemType;
            }

            item.Tag = this.GetItemTypeEnumText(categoryType);

            // Focusable so the tile can be reached and activated from the keyboard.
            item.CanFocus = true;

            this.fbConnectionTypes.Add(item);
        }

        /// <summary>
        /// Builds the category rows in a fixed display order and keeps each row's iterator; a row
        /// that is not added leaves its iterator null, so OnShown also skips loading its tiles. It
        /// also caches the usage profile, which AddCredentialTypes and AddSessionTypes read, so it
        /// must run before them.
        /// </summary>
        private void LoadTreeView()
        {
            this.usageProfile = UsageProfileManager.CurrentUsageProfile(this.Engine);

            // When policy limits a private vault to credentials, only the Credentials row and
            // possibly the Folder row are added and the method returns early, so no All row exists
            // in this mode.
            if (PolicyManager.Policy.OnlyAllowCredentialsInPrivateVault && PrivateConnectionManager.IsCurrent)
            {
                if (this.CanLoadCredentialTypes)
                {
                    this.iterCredentials = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Credential, ItemTypeEnum.Credential, SvgNames.Credentials);
                }

                if (!this.IsChildLegacy && !this.IsSubConnection && this.CanLoadGroupTypes)
                {
                    this.iterGroup = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Group, ItemTypeEnum.Group, SvgNames.Folder);
                }

                return;
            }

            // Popular appears only for the default vault content type.
            if (this.CanLoadGeneral && this.vaultContentType == VaultContentType.Default)
            {
                this.iterGeneral = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.UIResources.lblPopular, ItemTypeEnum.Popular, SvgNames.Popular);
            }

            if (this.CanLoadSessionTypes && this.usageProfile.SessionTypeEnabled)
            {
                this.iterSession = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Session, ItemTypeEnum.Session, SvgNames.Session);
            }

            if (this.CanLoadDataEntryTypes && this.usageProfile.InformationTypeEnabled)
            {
                this.iterDataEntry = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.UIResources.lblInformation, ItemTypeEnum.DataEntry, SvgNames.DataEntry);
            }

            if (this.CanLoadContactTypes && this.usageProfile.ContactTypeEnabled)
            {
                this.iterContact = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Contact, ItemTypeEnum.Contact, SvgNames.Contact);
            }

            if (this.CanLoadCredentialTypes)
            {
                // An explicit Credential request shows the Credentials row even when the usage
                // profile disables credential management.
                if (this.AddConnectionType == AddConnectionType.Credential || this.usageProfile.CredentialManagementTypeEnabled)
                {
                    this.iterCredentials = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Credential, ItemTypeEnum.Credential, SvgNames.Credentials);
                }
            }

            if (!this.IsChildLegacy && this.CanLoadDocumentTypes && this.usageProfile.DocumentTypeEnabled)
            {
                this.iterDocument = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Document, ItemTypeEnum.Document, SvgNames.Document);
            }

            if (this.CanLoadSyncTypes && this.usageProfile.SynchronizerTypeEnabled)
            {
                this.iterSynchronizer = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Sync, ItemTypeEnum.Sync, SvgNames.Sync);
            }

            if (this.CanLoadVPNTypes && this.usageProfile.VPNTypeEnabled)
            {
                this.iterVPN = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_VPN, ItemTypeEnum.VPN, SvgNames.VPN);
            }

            // IT asset tiles come from the session and information loaders, so the row appears
            // when either of them is enabled.
            if ((this.CanLoadSessionTypes || this.CanLoadDataEntryTypes) && this.usageProfile.ITAssetManagementTypeEnabled)
            {
                this.iterITAssetEntry = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.BusinessResources.DataEntryCategory_ITAssetManagement, ItemTypeEnum.ITAsset, SvgNames.ITAsset);
            }

            if (!this.IsChildLegacy && !this.IsSubConnection && this.CanLoadGroupTypes && this.usageProfile.FolderTypeEnabled)
            {
                this.iterGroup = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Group, ItemTypeEnum.Group, SvgNames.Folder);
            }

            if (this.CanLoadSessionToolTypes && this.usageProfile.MacroScriptToolTypeEnabled)
            {
                this.iterMacroScriptTool = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_SessionTool, ItemTypeEnum.MacroScriptTool, SvgNames.SessionTool);
            }

            if (this.CanLoadSessionTypes && this.usageProfile.MiscellaneousTypeEnabled)
            {
                this.iterMisc = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.UIResources.lblMiscellaneous, ItemTypeEnum.Misc, SvgNames.Category);
            }

            if (this.CanLoadTemplates && this.usageProfile.TemplateTypeEnabled)
            {
                this.iterTemplate = this.AddCategory(Daldevel.RemoteDesktopManager.Properties.UIResources.lblTemplate, ItemTypeEnum.Template, SvgNames.Template);
            }

            // All is appended last whenever the early return above is not taken; its iterator is
            // not kept, so its visibility flag stays true.
            this.AddCategory(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAll, ItemTypeEnum.All, SvgNames.Root);
        }

        /// <summary>
        /// Stores the vault content type and shows a matching label and icon for business,
        /// credential and secret vaults; for any other type the warning frame is hidden.
        /// </summary>
        private void SetVaultContentTypePanel()
        {
            this.vaultContentType = VaultContentTypeManager.GetVaultContentType(this.Engine);

            switch (this.vaultContentType)
            {
                case VaultContentType.Business:
                    this.lblVaultContentType.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.lblBusinessVault;
                    this.imgVaultContentType.Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.VaultBusiness, ImagePaletteType.Primary);
                    break;

                case VaultContentType.Credential:
                    this.lblVaultContentType.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.lblCredentialsVault;
                    this.imgVaultContentType.Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.VaultCredentials, ImagePaletteType.Primary);
                    break;

                case VaultContentType.Secret:
                    this.lblVaultContentType.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.lblSecretsVault;
                    this.imgVaultContentType.Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.VaultSecret, ImagePaletteType.Primary);
                    break;

                default:
                    this.frmContentWarning.Visible = false;
                    break;
            }
        }

        #region Handlers

        /// <summary>
        /// Saves the selected category and tile before responding, so the next opening restores
        /// them.
        /// </summary>
        private void OnOK(object sender, EventArgs args)
        {
            this.SaveOptions();
            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        /// <summary>
        /// Activating a tile clicks OK, so it takes the same path as the button.
        /// </summary>
        private void OnChildActivated(object sender, ChildActivatedArgs args)
        {
            this.butOk.Click();
        }

        /// <summary>
        /// Selects the first visible tile whose connection has the given type; ChildVisible is
        /// false for tiles the filter hides, so only tiles that pass the filter match. With no
        /// match, the selection is left as it was.
        /// </summary>
        private void SelectListItem(ConnectionType connectionType)
        {
            foreach (var child in this.fbConnectionTypes.Children)
            {
                if (child.IsVisible && child.ChildVisible && child is ConnectionTypeEntry item && item.Connection.ConnectionType == connectionType)
                {
                    this.fbConnectionTypes.UnselectAll();
                    this.fbConnectionTypes.SelectChild(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Restores the saved tile by id among the visible tiles; if none matches, it falls back to
        /// the remote desktop type or the data entry type, depending on the application.
        /// </summary>
        private void SelectListItem(string id)
        {
            foreach (var child in this.fbConnectionTypes.Children)
            {
                if (child.IsVisible && child.ChildVisible && child is ConnectionTypeEntry item && item.Id == id)
                {
                    this.fbConnectionTypes.UnselectAll();
                    this.fbConnectionTypes.SelectChild(item);
                    return;
                }
            }

            this.SelectListItem(ApplicationManager.IsRemoteDesktopManager ? ConnectionType.RemoteDesktop : ConnectionType.DataEntry);
        }

        /// <summary>
        /// Refilters first so ChildVisible reflects the new category, then selects the first
        /// visible tile.
        /// </summary>
        private void OnCategoryChanged(object sender, EventArgs args)
        {
            this.fbConnectionTypes.InvalidateFilter();
            this.SelectDefaultItem();
        }

        /// <summary>
        /// Selects the first child that is both shown and passes the filter; with no children, or
        /// none visible, the selection is unchanged.
        /// </summary>
        private void SelectDefaultItem()
        {
            if (this.fbConnectionTypes.Children.Length == 0)
            {
                return;
            }

            foreach (var child in this.fbConnectionTypes.Children)
            {
                if (child is FlowBoxChild item && child.IsVisible && child.ChildVisible)
                {
                    this.fbConnectionTypes.SelectChild(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps SelectedConnection in step with the first selected tile: a clone without
        /// credentials whose shared and local template flags are cleared and whose template data is
        /// reset, so it is a plain entry rather than a template. OK becomes enabled once a tile is
        /// selected, and nothing here disables it again.
        /// </summary>
        private void OnConnectionTypeChanged(object sender, EventArgs args)
        {
            var selected = this.fbConnectionTypes.SelectedChildren;

            if (selected.Length == 0)
            {
                return;
            }

            if (selected[0] is not ConnectionTypeEntry item)
            {
                return;
            }

            this.butOk.Sensitive = true;

            var clone = item.Connection.Clone(cloneCredentials: false);

            clone.SharedTemplate = false;
            clone.LocalTemplate = false;
            clone.Template.Reset();

            this.SelectedConnection = clone;
        }

        /// <summary>
        /// Builds separate copies of every selected tile's connection: a clone without
        /// sub-connections, then a clone of that with credentials, with the template flags cleared.
        /// When the tile has a sub-template, its descriptor is applied to the copy; the list holds
        /// the same object, so applying it after Add still changes the result.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection[] CurrentConnections
        {
            get
            {
                var selectedChildren = this.fbConnectionTypes.SelectedChildren;

                if (selectedChildren == null)
                {
                    return Array.Empty<Daldevel.RemoteDesktopManager.Business.Connection>();
                }

                var result = new List<Daldevel.RemoteDesktopManager.Business.Connection>();

                foreach (var child in selectedChildren)
                {
                    if (child is ConnectionTypeEntry item)
                    {
                        if (item.Connection != null)
                        {
                            var connection = item.Connection.Clone(includeSubConnections: false);
                            if (connection != null)
                            {
                                connection = connection.Clone(cloneCredentials: true);

                                connection.SharedTemplate = false;
                                connection.LocalTemplate = false;
                                connection.Template.Reset();

                                result.Add(connection);
                                if (!string.IsNullOrEmpty(item.SubTemplateId))
                                {
                                    item.SubTemplateDescriptor?.Apply(connection);
                                }
                            }
                        }
                    }                    
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Returns the tiles' own connection objects rather than copies, so any change the caller
        /// makes alters the prototypes this dialog still holds.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection[] SelectedConnections
        {
            get
            {
                if (this.fbConnectionTypes.SelectedChildren.Length == 0)
                {
                    return Array.Empty<Daldevel.RemoteDesktopManager.Business.Connection>();
                }

                var result = new List<Daldevel.RemoteDesktopManager.Business.Connection>();

                foreach (var child in this.fbConnectionTypes.SelectedChildren)
                {
                    if (child is ConnectionTypeEntry item)
                    {
                        if (item.Connection != null)
                        {
                            result.Add(item.Connection);
                        }
                    }
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// The same copies as CurrentConnections, with any null entries removed.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection[] GetList()
        {
            return this.CurrentConnections.Where(connection => connection != null).ToArray();
        }

        /// <summary>
        /// Only refilters the tiles; the selection is not changed here.
        /// </summary>
        private void OnSearchChanged(object sender, EventArgs args)
        {
            this.fbConnectionTypes.InvalidateFilter();
        }

        /// <summary>
        /// Stores the choice in the options, then refilters so deprecated tiles appear or
        /// disappear.
        /// </summary>
        private void OnShowDeprecatedToggled(object sender, EventArgs args)
        {
            OptionManager.Options.ShowDeprecatedEntry = this.chkShowDeprecatedEntry.Active;
            this.fbConnectionTypes.InvalidateFilter();
        }

        /// <summary>
        /// Loading sequence. LoadTreeView must come first because it decides which rows exist and
        /// sets usageProfile. Session tiles load whatever rows exist; every other loader runs only
        /// if its row exists, and each row's column 3 is set to whether it loaded anything, which
        /// hides empty categories. Popular is computed last because it scans all tiles already in
        /// the flow box.
        /// </summary>
        private void OnShown(object sender, EventArgs e)
        {
            this.LoadTreeView();

            var list = this.AddSessionTypes().ToArray();

            if (this.iterSession.HasValue)
            {
                // The Session row stays visible only when at least one loaded session tile passes
                // IsIncludedInSession.
                this.sourceStore.SetValue(this.iterSession.Value, 3, list.Any(IsIncludedInSession));
            }

            if (this.iterITAssetEntry.HasValue)
            {
                // IT asset visibility comes only from the session tiles here; the information and
                // credential loaders below do not update it.
                this.sourceStore.SetValue(this.iterITAssetEntry.Value, 3, list.Any(i =>
                {
                    return i.UniversalCategory == ConnectionUniversalCategory.Inventory || i.ConnectionCategory == ConnectionCategory.Credential || i.DataEntryCategory == DataEntryCategory.ITAssetManagement;
                }));
            }

            if (this.iterMisc.HasValue)
            {
                this.sourceStore.SetValue(this.iterMisc.Value, 3, list.Any(i => i.UniversalCategory == ConnectionUniversalCategory.Tool));
            }

            if (this.iterGroup.HasValue)
            {
                this.sourceStore.SetValue(this.iterGroup.Value, 3, this.AddGroupTypes());
            }

            if (this.iterDataEntry.HasValue)
            {
                this.sourceStore.SetValue(this.iterDataEntry.Value, 3, this.AddDataEntryTypes());
            }

            if (this.iterCredentials.HasValue)
            {
                this.sourceStore.SetValue(this.iterCredentials.Value, 3, this.AddCredentialTypes());
            }

            if (this.iterContact.HasValue)
            {
                this.sourceStore.SetValue(this.iterContact.Value, 3, this.AddContactTypes());
            }

            if (this.iterDocument.HasValue)
            {
                this.sourceStore.SetValue(this.iterDocument.Value, 3, this.AddDocumentTypes());
            }

            if (this.iterVPN.HasValue)
            {
                this.sourceStore.SetValue(this.iterVPN.Value, 3, this.AddVPNTypes());
            }

            if (this.iterSynchronizer.HasValue)
            {
                this.sourceStore.SetValue(this.iterSynchronizer.Value, 3, this.AddSyncTypes());
            }

            if (this.iterMacroScriptTool.HasValue)
            {
                this.sourceStore.SetValue(this.iterMacroScriptTool.Value, 3, this.AddSessionToolTypes());
            }

            if (this.iterTemplate.HasValue)
            {
                this.sourceStore.SetValue(this.iterTemplate.Value, 3, this.AddTemplates());
            }

            if (this.iterGeneral.HasValue)
            {
                // Popular is visible when any tile of any kind has the General universal category.
                this.sourceStore.SetValue(this.iterGeneral.Value, 3, this.fbConnectionTypes.Children.Any(w => w is ConnectionTypeEntry item && item.UniversalCategory == ConnectionUniversalCategory.General));
            }

            // The item lookup checks tile visibility, which depends on the selected category, so
            // the category is restored before the item.
            this.SelectTreeNode(OptionManager.Options.SelectedNewEntryNode);
            this.SelectListItem(OptionManager.Options.SelectedNewEntryItem);

            // Focus goes to the search box so typing filters the tiles at once.
            this.txtSearchFilter.GrabFocus();
        }

        private void OnShowSubTypes(object sender, EventArgs args)
        {
            OptionManager.Options.IncludeSubConnectionsInFilter = this.chkShowSubTypes.Active;
            this.fbConnectionTypes.InvalidateFilter();
        }

        /// <summary>
        /// Without a selected category neither option is saved, even if a tile is selected; the
        /// saved item id is null when no entry tile is selected.
        /// </summary>
        private void SaveOptions()
        {
            if (!this.tvCategory.Selection.GetSelected(out var model, out var iter))
            {
                return;
            }

            OptionManager.Options.SelectedNewEntryNode = (ItemTypeEnum)model.GetValue(iter, 2);
            OptionManager.Options.SelectedNewEntryItem = this.CurrentNewEntryItem;
        }

        public bool CanLoadContactTypes { get; set; }

        public bool CanLoadCredentialTypes { get; set; }

        public bool CanLoadDataEntryTypes { get; set; }

        public bool CanLoadDocumentTypes { get; set; }

        public bool CanLoadGeneral { get; set; }

        public bool CanLoadGroupTypes { get; set; }

        public bool CanLoadImportTypes { get; set; }

        /// <summary>
        /// Miscellaneous tiles come from the session loader, so this follows the session flag.
        /// </summary>
        public bool CanLoadMisc => this.CanLoadSessionTypes;

        public bool CanLoadSessionToolTypes { get; set; }

        public bool CanLoadSessionTypes { get; set; }

        public bool CanLoadSyncTypes { get; set; }

        public bool CanLoadTemplates { get; set; }

        public bool CanLoadVPNTypes { get; set; }

        /// <summary>
        /// Always 1; it has no setter.
        /// </summary>
        public int AddBatch { get; } = 1;

        public Daldevel.RemoteDesktopManager.Business.Connection CurrentConnectionForTemplates { get; set; }

        /// <summary>
        /// When true, GetConnectionFromItem returns the default-template connection without looking
        /// at templates.
        /// </summary>
        public bool IsAddTemplateMode { get; set; }

        /// <summary>
        /// Id of the first selected tile, or null when nothing is selected or the first selected
        /// child is not an entry; SaveOptions stores it.
        /// </summary>
        public string CurrentNewEntryItem
        {
            get
            {
                if (this.fbConnectionTypes.SelectedChildren.Length == 0)
                {
                    return null;
                }

                return this.fbConnectionTypes.SelectedChildren[0] is ConnectionTypeEntry item ? item.Id : null;
            }
        }

        /// <summary>
        /// Read while loading templates and tree rows and while filtering, so set it before the
        /// dialog is shown.
        /// </summary>
        public bool IsChildLegacy { get; set; }

        /// <summary>
        /// Hides folder rows, folder tiles and group templates when true; set it before the dialog
        /// is shown.
        /// </summary>
        public bool IsSubConnection { get; set; }

        /// <summary>
        /// Updated by OnConnectionTypeChanged on each selection change; null until a tile is
        /// selected.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection SelectedConnection { get; private set; }

        /// <summary>
        /// Column indexes in sourceStore; the same indexes appear as the literals 2 and 3 elsewhere
        /// in this class, so they must change together.
        /// </summary>
        private const int MODEL_COLUMN_TYPE = 2;

        private const int MODEL_COLUMN_VISIBLE = 3;

        /// <summary>
        /// Bound by Autoconnect in the constructor to the builder object with the same name, as are
        /// the other [UI] fields.
        /// </summary>
        [UI]
        private readonly Button butOk;

        [UI]
        private readonly CheckButton chkShowDeprecatedEntry;

        [UI]
        private readonly CheckButton chkShowSubTypes;

        [UI]
        private readonly Entry txtSearchFilter;

        [UI]
        private readonly TreeView tvCategory;

        /// <summary>
        /// Filter over sourceStore that shows only rows whose column 3 is true.
        /// </summary>
        [UI]
        private readonly TreeModelFilter filterCategory;

        /// <summary>
        /// Backing store of the category rows, filled by AddCategory and updated in OnShown.
        /// </summary>
        [UI]
        private readonly ListStore sourceStore;

        [UI]
        private readonly FlowBox fbConnectionTypes;

        [UI]
        private readonly Frame frmContentWarning;

        [UI]
        private readonly Label lblVaultContentType;

        [UI]
        private readonly Image imgVaultContentType;

        /// <summary>
        /// Decides which types the current vault accepts; set once in the constructor from
        /// vaultContentType.
        /// </summary>
        private readonly VaultContentTypeDescriptor vaultContentTypeDescriptor;

        private VaultContentType vaultContentType;

        /// <summary>
        /// Item type in column 2 of the selected category row, which CanAdd switches on.
        /// </summary>
        private ItemTypeEnum SelectedCategory => this.tvCategory.GetSelectedValue<ItemTypeEnum>(MODEL_COLUMN_TYPE);

        private AddConnectionType addConnectionType;

        private AddConnectionType[] addConnectionTypes;

        /// <summary>
        /// Multi-kind form of AddConnectionType: null or empty turns every flag on; otherwise all
        /// start off and each listed kind turns its flag on. Example: {Session, Credential} enables
        /// session and credential tiles, which also turns on CanLoadMisc and makes the IT asset row
        /// possible; sync, templates and Popular stay off.
        /// </summary>
        public AddConnectionType[] AddConnectionTypes
        {
            get
            {
                return this.addConnectionTypes;
            }

            set
            {
                this.addConnectionTypes = value;

                if (value.IsNullOrEmpty())
                {
                    this.InitializeCanLoadTypes(canLoad: true);
                    return;
                }

                this.InitializeCanLoadTypes(canLoad: false);

                foreach (var type in value)
                {
                    switch (type)
                    {
                        case AddConnectionType.Group:
                            this.CanLoadGroupTypes = true;
                            break;

                        case AddConnectionType.DataEntry:
                            this.CanLoadDataEntryTypes = true;
                            break;

                        case AddConnectionType.SessionTool:
                            this.CanLoadSessionToolTypes = true;
                            break;

                        case AddConnectionType.Contact:
                            this.CanLoadContactTypes = true;
                            break;

                        case AddConnectionType.Document:
                            this.CanLoadDocumentTypes = true;
                            break;

                        case AddConnectionType.Credential:
                            this.CanLoadCredentialTypes = true;
                            break;

                        case AddConnectionType.Session:
                            this.CanLoadSessionTypes = true;
                            break;

                        case AddConnectionType.Import:
                            this.CanLoadImportTypes = true;
                            break;

                        case AddConnectionType.VPN:
                            this.CanLoadVPNTypes = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Set by LoadTreeView when the dialog is shown; the credential and session loaders read
        /// it.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.BaseUsageProfile usageProfile;

        /// <summary>
        /// Iterators of the category rows added by LoadTreeView; null means the row was not added,
        /// and OnShown then skips that row's loader.
        /// </summary>
        private Gtk.TreeIter? iterContact;

        private Gtk.TreeIter? iterCredentials;

        private Gtk.TreeIter? iterDataEntry;

        private Gtk.TreeIter? iterDocument;

        private Gtk.TreeIter? iterGeneral;

        private Gtk.TreeIter? iterGroup;

        private Gtk.TreeIter? iterHeader;

        private Gtk.TreeIter? iterITAssetEntry;

        private Gtk.TreeIter? iterMacroScriptTool;

        private Gtk.TreeIter? iterMisc;

        private Gtk.TreeIter? iterSession;

        private Gtk.TreeIter? iterSynchronizer;

        private Gtk.TreeIter? iterTemplate;

        private Gtk.TreeIter? iterVPN;
        #endregion
    }
}
