/*
 * Presents a modal dialog where the user picks one or more entry types to add, shown as tiles
 * grouped under category rows. The constructor binds the widgets, restores two checkbox options,
 * sets the vault content panel and installs the tile filter and sort functions. Callers set the
 * AddConnectionType(s) and CanLoad flags before showing, because loading is deferred to the Shown
 * event. There, LoadTreeView appends category rows to sourceStore, the Add*Types methods fill the
 * FlowBox, and each row's visible column records whether its group produced tiles. Category,
 * search and checkbox changes re-run the FlowBox filter (CanAdd and IsFiltered), and OK persists
 * the chosen category and tile id before responding Accept.
 */
using Business = Daldevel.RemoteDesktopManager.Business;
namespace Client.Windows
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Business.Attributes;
    using Client.Helpers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Client.Utils;
    using Client.Views.Controls;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;
    using Daldevel.RemoteDesktopManager.Managers;
    using Gtk;
    using UI = Client.Utils.UI;

    /// <summary>
    /// Category rows, tiles and the CanLoad flags are all read only once, in OnShown, so any flag
    /// or mode property set after the dialog is shown has no effect on what is listed.
    /// </summary>
    public class AddConnectionWindow : BaseModalDialog
    {
        /// <summary>
        /// Column indexes into sourceStore; AddCategory appends values in the order icon, text,
        /// item type, visible flag, so the item type sits at index 2 and the visible flag at index
        /// 3.
        /// </summary>
        private const int MODEL_COLUMN_TYPE = 2;
        /// <summary>
        /// filterCategory uses this column as its visible column, so setting it to false in OnShown
        /// hides a category row without removing it from the store.
        /// </summary>
        private const int MODEL_COLUMN_VISIBLE = 3;

        /// <summary>
        /// These widget fields are bound to the builder objects by the Autoconnect call in the
        /// constructor, which has to run before anything reads them.
        /// </summary>
        [UI] private readonly Button butOk;
        [UI] private readonly CheckButton chkShowDeprecatedEntry;
        [UI] private readonly CheckButton chkShowSubTypes;
        [UI] private readonly Entry txtSearchFilter;
        [UI] private readonly TreeView tvCategory;
        [UI] private readonly TreeModelFilter filterCategory;
        [UI] private readonly ListStore sourceStore;
        [UI] private readonly FlowBox fbConnectionTypes;
        [UI] private readonly Frame frmContentWarning;
        [UI] private readonly Label lblVaultContentType;
        [UI] private readonly Image imgVaultContentType;

        /// <summary>
        /// Looked up once in the constructor from vaultContentType; every Add*Types method except
        /// AddGroupTypes asks it whether a type fits the current vault, so folders are offered in
        /// any vault.
        /// </summary>
        private readonly VaultContentTypeDescriptor vaultContentTypeDescriptor;
        private VaultContentType vaultContentType;

        AddConnectionType addConnectionType;
        AddConnectionType[] addConnectionTypes;
        /// <summary>
        /// Each iter is assigned by LoadTreeView only when it appends that category row; OnShown
        /// loads the tiles of most groups only when the matching iter is non-null, so a category
        /// absent from the tree also contributes no tiles to the All row.
        /// </summary>
        private TreeIter? iterContact;
        private TreeIter? iterCredentials;
        private TreeIter? iterDataEntry;
        private TreeIter? iterDocument;
        private TreeIter? iterGeneral;
        private TreeIter? iterGroup;
        private TreeIter? iterHeader;
        private TreeIter? iterITAssetEntry;
        private TreeIter? iterMacroScriptTool;
        private TreeIter? iterMisc;
        private TreeIter? iterSession;
        private TreeIter? iterSynchronizer;
        private TreeIter? iterTemplate;
        private TreeIter? iterVPN;
        private BaseUsageProfile usageProfile;

        /// <summary>
        /// A null engine is replaced by EngineCurrencyManager.CurrentUIEngine in the chained
        /// constructor, and a new builder is created for each dialog.
        /// </summary>
        public AddConnectionWindow(ConnectionEngine engine = null) :
            this(engine, BuilderHelper.CreateBuilder())
        {

        }

        /// <summary>
        /// The builder object named after this class becomes the dialog root handed to the base
        /// dialog.
        /// </summary>
        private AddConnectionWindow(ConnectionEngine engine, Builder builder)
            : base(engine ?? EngineCurrencyManager.CurrentUIEngine, builder.GetRawOwnedObject(nameof(AddConnectionWindow)))
        {
            // Autoconnect has to come first: every following line reads widget fields that are
            // unset until it runs.
            builder.Autoconnect(this);
            this.Translate();

            // Both checkboxes start from persisted options, and their toggle handlers write the
            // new state back to the same options.
            this.chkShowDeprecatedEntry.Active = OptionManager.Options.ShowDeprecatedEntry;
            this.chkShowSubTypes.Active = OptionManager.Options.IncludeSubConnectionsInFilter;

            // SetVaultContentTypePanel assigns vaultContentType, so it must run before the
            // descriptor lookup on the next line, which would otherwise use the enum's default
            // value.
            this.SetVaultContentTypePanel();

            this.vaultContentTypeDescriptor = VaultContentTypeManager.Find(this.vaultContentType);

            this.filterCategory.VisibleColumn = MODEL_COLUMN_VISIBLE;

            // Tile loading waits for Shown so that properties set between construction and
            // showing, such as AddConnectionType or IsChildLegacy, are already in place.
            this.Shown += this.OnShown;
            // The filter and sort functions are installed before any tile exists, so every tile
            // added later in OnShown is filtered and sorted as it arrives.
            this.fbConnectionTypes.FilterFunc = this.FilterConnections;
            this.fbConnectionTypes.SortFunc = this.SortConnections;
        }

        /// <summary>
        /// Setting a single type first clears every CanLoad flag and then enables only the matching
        /// one. General, Templates and Sync stay off for any value other than All and Entry. An enum value
        /// with no case below leaves every flag false, and the dialog then shows only the All
        /// category.
        /// </summary>
        public AddConnectionType AddConnectionType
        {
            get => this.addConnectionType;
            set
            {
                this.addConnectionType = value;

                // All, and Entry (the Add button's entry of any kind), enable every category, including Popular,
                // templates and synchronizers.
                if (value is AddConnectionType.All or AddConnectionType.Entry)
                {
                    this.InitializeCanLoadTypes(true);
                    return;
                }

                // Example: value Folder clears every flag and then sets only CanLoadGroupTypes;
                // LoadTreeView then adds the Folders row (when the usage profile allows folders
                // and the dialog is neither child legacy nor sub-connection) and the All row.
                this.InitializeCanLoadTypes(false);
                switch (value)
                {
                    case AddConnectionType.Contact:
                        this.CanLoadContactTypes = true;
                        break;
                    case AddConnectionType.Credential:
                        this.CanLoadCredentialTypes = true;
                        break;
                    case AddConnectionType.DataEntry:
                        this.CanLoadDataEntryTypes = true;
                        break;
                    case AddConnectionType.Document:
                        this.CanLoadDocumentTypes = true;
                        break;
                    case AddConnectionType.Group:
                    // Group and Folder both map to the same group flag.
                    case AddConnectionType.Folder:
                        this.CanLoadGroupTypes = true;
                        break;
                    case AddConnectionType.Import:
                        this.CanLoadImportTypes = true;
                        break;
                    case AddConnectionType.SessionTool:
                        this.CanLoadSessionToolTypes = true;
                        break;
                    case AddConnectionType.Session:
                        this.CanLoadSessionTypes = true;
                        break;
                    case AddConnectionType.VPN:
                        this.CanLoadVPNTypes = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the load flags to the union of the listed types, starting from all false; a null or
        /// empty array instead enables every flag, the same as AddConnectionType.All. Values with
        /// no case in the switch add nothing. Unlike the single-type setter, this one leaves the
        /// addConnectionType field untouched, so the Credential check in LoadTreeView does not see
        /// types set here.
        /// </summary>
        public AddConnectionType[] AddConnectionTypes
        {
            get => this.addConnectionTypes;
            set
            {
                this.addConnectionTypes = value;
                if (ArrayUtils.IsNullOrEmpty(value))
                {
                    this.InitializeCanLoadTypes(true);
                    return;
                }

                this.InitializeCanLoadTypes(false);
                foreach (AddConnectionType addConnectionType in value)
                {
                    switch (addConnectionType)
                    {
                        case AddConnectionType.Contact:
                            this.CanLoadContactTypes = true;
                            break;
                        case AddConnectionType.Credential:
                            this.CanLoadCredentialTypes = true;
                            break;
                        case AddConnectionType.DataEntry:
                            this.CanLoadDataEntryTypes = true;
                            break;
                        case AddConnectionType.Document:
                            this.CanLoadDocumentTypes = true;
                            break;
                        case AddConnectionType.Group:
                            this.CanLoadGroupTypes = true;
                            break;
                        case AddConnectionType.Import:
                            this.CanLoadImportTypes = true;
                            break;
                        case AddConnectionType.SessionTool:
                            this.CanLoadSessionToolTypes = true;
                            break;
                        case AddConnectionType.Session:
                            this.CanLoadSessionTypes = true;
                            break;
                        case AddConnectionType.VPN:
                            this.CanLoadVPNTypes = true;
                            break;
                    }
                }
            }
        }

        public int AddBatch => 1;

        public bool CanLoadContactTypes { get; set; }

        public bool CanLoadCredentialTypes { get; set; }

        public bool CanLoadDataEntryTypes { get; set; }

        public bool CanLoadDocumentTypes { get; set; }

        public bool CanLoadGeneral { get; set; }

        public bool CanLoadGroupTypes { get; set; }

        public bool CanLoadImportTypes { get; set; }

        /// <summary>
        /// Derived from the session flag, matching LoadTreeView, where the Miscellaneous row also
        /// depends on CanLoadSessionTypes.
        /// </summary>
        public bool CanLoadMisc => this.CanLoadSessionTypes;

        public bool CanLoadSessionToolTypes { get; set; }

        public bool CanLoadSessionTypes { get; set; }

        public bool CanLoadSyncTypes { get; set; }

        public bool CanLoadTemplates { get; set; }

        public bool CanLoadVPNTypes { get; set; }

        public Connection CurrentConnectionForTemplates { get; set; }

        /// <summary>
        /// When true, GetConnectionFromItem returns the default template connection without
        /// consulting add-entry modes or shared templates.
        /// </summary>
        public bool IsAddTemplateMode { get; set; }

        /// <summary>
        /// Id of the first selected tile, or null when nothing is selected or that child is not a
        /// ConnectionTypeEntry; SaveOptions persists it and SelectListItem(string) looks for it on
        /// the next show.
        /// </summary>
        public string CurrentNewEntryItem
        {
            get
            {
                if (this.fbConnectionTypes.SelectedChildren.Length == 0)
                {
                    return null;
                }

                return (this.fbConnectionTypes.SelectedChildren[0] as ConnectionTypeEntry)?.Id;
            }
        }

        /// <summary>
        /// When true, IsFiltered keeps only session, template, contact, data entry, sync, session
        /// tool and credential tiles, LoadTreeView omits the Documents and Folders rows, and
        /// AddTemplates skips document, sync and group templates.
        /// </summary>
        public bool IsChildLegacy { get; set; }

        /// <summary>
        /// When true, the Folders row is not added, group tiles are filtered out and group
        /// templates are skipped.
        /// </summary>
        public bool IsSubConnection { get; set; }


        /// <summary>
        /// Assigned by OnConnectionTypeChanged from the first selected tile; it stays null until a
        /// tile is selected and keeps its last value when the selection becomes empty.
        /// </summary>
        public Connection SelectedConnection { get; private set; }

        /// <summary>
        /// Builds the result from Clone calls rather than the tiles' own Connection objects, and
        /// clears the shared and local template flags and resets Template on each before use. Only
        /// tiles with a non-null Connection contribute, so the array can be shorter than the
        /// selection.
        /// </summary>
        public Connection[] CurrentConnections
        {
            get
            {
                FlowBoxChild[] selectedChildren = this.fbConnectionTypes.SelectedChildren;

                if (selectedChildren == null)
                {
                    return Array.Empty<Connection>();
                }

                List<Connection> res = new List<Connection>();


                foreach (FlowBoxChild child in selectedChildren)
                {
                    if (child is ConnectionTypeEntry entry && entry.Connection != null)
                    {
                        var connection = entry.Connection.Clone(false, false);

                        if (connection != null)
                        {
                            connection = connection.Clone(false, true);
                            connection.SharedTemplate = false;
                            connection.LocalTemplate = false;
                            connection.Template.Reset();
                            res.Add(connection);

                            // Sub-template tiles share their Connection with the base tile of the
                            // same type, so the sub-template differences come only from this
                            // Apply; it changes the object already added to res, and that change
                            // shows up in the returned array.
                            if (!string.IsNullOrEmpty(entry.SubTemplateId) && entry.SubTemplateDescriptor != null)
                            {
                                entry.SubTemplateDescriptor.Apply(connection);
                            }
                        }
                    }
                }

                return res.ToArray();
            }
        }

        /// <summary>
        /// Unlike CurrentConnections, returns the tiles' Connection objects themselves, with no
        /// clone and no template reset; a sub-template tile yields the same instance as its base
        /// tile.
        /// </summary>
        public Connection[] SelectedConnections
        {
            get
            {
                if (this.fbConnectionTypes.SelectedChildren.Length == 0)
                {
                    return Array.Empty<Connection>();
                }

                List<Connection> res = new List<Connection>();

                foreach (FlowBoxChild child in this.fbConnectionTypes.SelectedChildren)
                {
                    if (child is ConnectionTypeEntry entry && entry.Connection != null)
                    {
                        res.Add(entry.Connection);
                    }
                }

                return res.ToArray();
            }
        }

        /// <summary>
        /// Read once per tile on every filter pass through CanAdd.
        /// </summary>
        private ItemTypeEnum SelectedCategory => WidgetUtils.GetSelectedValue<ItemTypeEnum>(this.tvCategory, MODEL_COLUMN_TYPE);

        /// <summary>
        /// Used by OnShown to decide whether the Sessions row stays visible: it shows only if at
        /// least one loaded session tile is not a tool, asset management or mobile type and not a
        /// folder. Example: if every loaded session type is asset management, the Sessions row is
        /// hidden while the IT asset row can remain.
        /// </summary>
        private static bool IsIncludedInSession(ConnectionTypeEntry item) =>
            item.ConnectionCategory != ConnectionCategory.Tool
            && item.ConnectionCategory != ConnectionCategory.AssetManagement
            && item.ConnectionCategory != ConnectionCategory.Mobile
            && item.UniversalCategory != ConnectionUniversalCategory.Folder;

        /// <summary>
        /// Each call rebuilds the array from the current selection through CurrentConnections; the
        /// Where is a second guard, as that property already skips null connections.
        /// </summary>
        public Connection[] GetList()
        {
            return CurrentConnections.Where(connection => connection != null).ToArray();
        }

        /// <summary>
        /// Asks the template service for a default template built from the tile's template id and
        /// sub-template id; when it returns null, the tile's own Connection is used.
        /// </summary>
        private static Connection CreateDefaultConnection(ConnectionTypeEntry item)
        {
            return Kernel.TemplateService.CreateDefaultTypeTemplate(item.DefaultTemplateId, item.SubTemplateId, true, string.Empty) ?? item.Connection;
        }

        /// <summary>
        /// Appends a row with visible set to true; OnShown may later turn it off through the
        /// returned iter. Rows appear in the order LoadTreeView calls this method.
        /// </summary>
        private TreeIter AddCategory(string text, ItemTypeEnum itemType, string svgName)
        {
            TreeIter treeIter = this.sourceStore.AppendValues(ImageResources.GetSvgSmallImage(svgName, imagePaletteType: ImagePaletteType.TimDark).ToPixbuf(), text, itemType, true);
            return treeIter;
        }

        /// <summary>
        /// Picks the connection for a tile: a tile without a default template id returns its own
        /// Connection; template mode, an add-entry mode other than Direct or AskWhenMultiple, or no
        /// shared-template support return the default template. With the add templates list, Direct
        /// returns the default when the list is empty and the single template when it holds one;
        /// AskWhenMultiple returns the default when empty. Every remaining case, Direct with two or
        /// more templates or AskWhenMultiple with any, returns null.
        /// </summary>
        private Connection GetConnectionFromItem(ConnectionTypeEntry item)
        {
            if (string.IsNullOrEmpty(item.DefaultTemplateId))
            {
                return item.Connection;
            }

            Connection res = CreateDefaultConnection(item);

            if (this.IsAddTemplateMode)
            {
                return res;
            }

            if (TemplateManager.AddEntryMode(this.Engine) != AddEntryMode.Direct && TemplateManager.AddEntryMode(this.Engine) != AddEntryMode.AskWhenMultiple)
            {
                return res;
            }

            if (!TemplateManager.IsSharedTemplateSupported)
            {
                return res;
            }

            Connection[] list = TemplateManager.GetAddTemplates(item.Connection, this.Engine);

            if (TemplateManager.AddEntryMode(this.Engine) == AddEntryMode.Direct)
            {
                if (ArrayUtils.IsNullOrEmpty(list))
                {
                    return res;
                }

                if (list.Length == 1)
                {
                    return list[0];
                }
            }

            if (TemplateManager.AddEntryMode(this.Engine) == AddEntryMode.AskWhenMultiple && ArrayUtils.IsNullOrEmpty(list))
            {
                return res;
            }

            return null;
        }

        /// <summary>
        /// Returns whether at least one tile was added, which OnShown stores as the Contacts row's
        /// visibility. Every contact tile gets item type Contact, whatever the descriptor's
        /// category.
        /// </summary>
        private bool AddContactTypes()
        {
            var added = false;

            if (!this.CanLoadContactTypes)
            {
                return false;
            }

            foreach (ContactTypeDescriptor contactTypeDescriptor in ContactTypeManager.Descriptors)
            {
                if (!ConnectionManager.IsExcludedType(contactTypeDescriptor))
                {
                    if (!this.vaultContentTypeDescriptor.IsSupportedType(contactTypeDescriptor.ConnectionType))
                    {
                        continue;
                    }

                    ConnectionTypeEntry item = new ConnectionTypeEntry(ItemTypeEnum.Contact, contactTypeDescriptor.UniversalCategory);

                    this.AddEntryItem(item, contactTypeDescriptor);

                    item.Image = contactTypeDescriptor.GetLargeImage().ToPixbuf();

                    // Each tile gets its own connection of base type Contact, with the concrete
                    // contact type and subtype stored in its meta information; all contact tiles
                    // therefore report ConnectionType.Contact, which is what
                    // SelectListItem(ConnectionType) compares.
                    item.Connection = ConnectionManager.CreateConnectionInstance(ConnectionType.Contact);
                    item.Connection.MetaInformation.ContactType = contactTypeDescriptor.ConnectionType;
                    item.Connection.MetaInformation.ConnectionSubType = contactTypeDescriptor.SubType;

                    this.LoadItemInFlowBox(item);

                    added = true;
                }
            }

            return added;
        }

        /// <summary>
        /// Same pattern as AddContactTypes; the result becomes the Credentials row's visibility.
        /// </summary>
        private bool AddCredentialTypes()
        {
            var added = false;

            if (!this.CanLoadCredentialTypes)
            {
                return false;
            }

            foreach (CredentialResolverConnectionTypeDescriptor credentialDescriptor in CredentialTypeManager.Descriptors)
            {
                if (!ConnectionManager.IsExcludedType(credentialDescriptor))
                {
                    // When the usage profile disables credential management, only the
                    // TemporaryAccount type survives; this matters when an explicit Credential
                    // request shows the row anyway in LoadTreeView.
                    if (credentialDescriptor.ConnectionType != CredentialResolverConnectionType.TemporaryAccount && !UsageProfileManager.CurrentUsageProfile().CredentialManagementTypeEnabled)
                    {
                        continue;
                    }

                    if (!this.vaultContentTypeDescriptor.IsSupportedType(credentialDescriptor.ConnectionType))
                    {
                        continue;
                    }

                    ConnectionTypeEntry item = new ConnectionTypeEntry(credentialDescriptor.Category, credentialDescriptor.UniversalCategory);
                    this.AddEntryItem(item, credentialDescriptor);

                    item.Image = credentialDescriptor.GetLargeImage().ToPixbuf();

                    item.Connection = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential);
                    item.Connection.Credentials.CredentialType = credentialDescriptor.ConnectionType;
                    item.Connection.Credentials.ConnectionSubType = credentialDescriptor.SubType;
                    item.Suffix = UIResources.lblCredentials;

                    this.LoadItemInFlowBox(item);

                    added = true;
                }
            }

            return added;
        }

        /// <summary>
        /// Same pattern for information entries; the result drives the Information row, and OnShown
        /// may also turn on the IT asset row from these tiles.
        /// </summary>
        private bool AddDataEntryTypes()
        {
            var added = false;

            if (!this.CanLoadDataEntryTypes)
            {
                return false;
            }


            foreach (DataEntryConnectionTypeDescriptor dataEntryConnectionTypeDescriptor in DataEntryConnectionTypeManager.Descriptors)
            {
                if (!ConnectionManager.IsExcludedType(dataEntryConnectionTypeDescriptor))
                {
                    if (!this.vaultContentTypeDescriptor.IsSupportedType(dataEntryConnectionTypeDescriptor.ConnectionType))
                    {
                        continue;
                    }

                    ConnectionTypeEntry item = new ConnectionTypeEntry(dataEntryConnectionTypeDescriptor.Category, dataEntryConnectionTypeDescriptor.UniversalCategory);
                    this.AddEntryItem(item, dataEntryConnectionTypeDescriptor);

                    item.Image = dataEntryConnectionTypeDescriptor.GetLargeImage().ToPixbuf();

                    item.Connection = ConnectionManager.CreateConnectionInstance(ConnectionType.DataEntry);
                    // The data entry type and subtype are appended to the connection's type list
                    // rather than assigned to a single field.
                    item.Connection.DataEntry.ConnectionTypes.Add(
                        new DataEntryConnectionTypeInfo(dataEntryConnectionTypeDescriptor.ConnectionType, dataEntryConnectionTypeDescriptor.SubType));

                    this.LoadItemInFlowBox(item);

                    added = true;
                }
            }

            return added;
        }

        /// <summary>
        /// Same pattern for documents, except that exclusion is checked through the engine rather
        /// than ConnectionManager.
        /// </summary>
        private bool AddDocumentTypes()
        {
            var added = false;

            if (!this.CanLoadDocumentTypes)
            {
                return false;
            }

            foreach (DocumentTypeDescriptor documentTypeDescriptor in Kernel.DocumentTypeService.Descriptors)
            {

                if (this.Engine.IsExcludedType(documentTypeDescriptor))
                {
                    continue;
                }

                if (!this.vaultContentTypeDescriptor.IsSupportedType(documentTypeDescriptor.ConnectionType))
                {
                    continue;
                }


                ConnectionTypeEntry item = new ConnectionTypeEntry(documentTypeDescriptor.Category, documentTypeDescriptor.UniversalCategory);
                this.AddEntryItem(item, documentTypeDescriptor);

                item.Image = documentTypeDescriptor.GetLargeImage().ToPixbuf();

                item.Connection = ConnectionManager.CreateConnectionInstance(ConnectionType.Document);
                item.Connection.Document.DocumentType = documentTypeDescriptor.ConnectionType;
                item.Connection.Document.ConnectionSubType = documentTypeDescriptor.SubType;

                this.LoadItemInFlowBox(item);

                added = true;
            }

            return added;
        }

        /// <summary>
        /// Same pattern for folder types, with no vault content check, so these tiles are offered
        /// in every vault type.
        /// </summary>
        private bool AddGroupTypes()
        {
            var added = false;

            if (!this.CanLoadGroupTypes)
            {
                return false;
            }

            foreach (GroupConnectionTypeDescriptor groupTypeDescriptor in GroupConnectionTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(groupTypeDescriptor))
                {
                    continue;
                }

                ConnectionTypeEntry item = new ConnectionTypeEntry(groupTypeDescriptor.Category, groupTypeDescriptor.UniversalCategory);
                this.AddEntryItem(item, groupTypeDescriptor);

                item.Image = groupTypeDescriptor.GetLargeImage().ToPixbuf();
                item.Connection = ConnectionManager.CreateConnectionInstance(ConnectionType.Group);
                item.Connection.GroupDetails.GroupType = groupTypeDescriptor.ConnectionType;
                item.Connection.GroupDetails.ConnectionSubType = groupTypeDescriptor.SubType;
                item.Suffix = UIResources.lblFolder;

                this.LoadItemInFlowBox(item);

                added = true;
            }

            return added;
        }

        /// <summary>
        /// Same pattern for session tools; the result drives the macro, script and tool row.
        /// </summary>
        private bool AddSessionToolTypes()
        {
            var added = false;

            if (!this.CanLoadSessionToolTypes)
            {
                return false;
            }

            foreach (SessionToolConnectionTypeDescriptor sessionToolConnectionTypeDescriptor in SessionToolTypeManager.Descriptors)
            {

                if (ConnectionManager.IsExcludedType(sessionToolConnectionTypeDescriptor))
                {
                    continue;
                }

                if (!this.vaultContentTypeDescriptor.IsSupportedType(sessionToolConnectionTypeDescriptor.ConnectionType))
                {
                    continue;
                }

                ConnectionTypeEntry item = new ConnectionTypeEntry(sessionToolConnectionTypeDescriptor.Category, sessionToolConnectionTypeDescriptor.UniversalCategory);
                this.AddEntryItem(item, sessionToolConnectionTypeDescriptor);

                item.Image = sessionToolConnectionTypeDescriptor.GetLargeImage().ToPixbuf();
                item.Connection = ConnectionManager.CreateConnectionInstance(ConnectionType.SessionTool);
                item.Connection.Tools.ConnectionType = sessionToolConnectionTypeDescriptor.ConnectionType;
                item.Connection.Tools.ConnectionSubType = sessionToolConnectionTypeDescriptor.SubType;
                item.Suffix = UIResources.gbMacroScriptTool;

                this.LoadItemInFlowBox(item);

                added = true;
            }

            return added;
        }

        /// <summary>
        /// Returns the added tiles instead of a flag because OnShown derives the visibility of the
        /// Sessions, IT asset and Miscellaneous rows from their categories. It skips system,
        /// unsupported, removed and Tool category types; when the usage profile disables session
        /// types only AnyDesk passes; repository types also need repository support.
        /// </summary>
        private IEnumerable<ConnectionTypeEntry> AddSessionTypes()
        {
            List<ConnectionTypeEntry> list = new List<ConnectionTypeEntry>();

            if (!this.CanLoadSessionTypes)
            {
                return list;
            }

            foreach (ConnectionTypeDescriptor connectionTypeDescriptor in ConnectionTypeManager.Descriptors)
            {
                if (connectionTypeDescriptor.IsSystem ||
                    !connectionTypeDescriptor.IsSupported ||
                    connectionTypeDescriptor.IsRemoved)
                {
                    continue;
                }

                if (connectionTypeDescriptor.ConnectionCategory == ConnectionCategory.Tool)
                {
                    continue;
                }

                if (connectionTypeDescriptor.ConnectionType != ConnectionType.AnyDesk &&
                    !UsageProfileManager.CurrentUsageProfile().SessionTypeEnabled)
                {
                    continue;
                }

                if (!this.vaultContentTypeDescriptor.IsSupportedType(connectionTypeDescriptor.ConnectionType))
                {
                    continue;
                }

                if (connectionTypeDescriptor is RepositoryConnectionTypeDescriptor && !RepositoryManager.IsSupported())
                {
                    continue;
                }


                // The image and connection are created once per descriptor and shared by the base
                // tile and all of its sub-template tiles.
                var largeImage = connectionTypeDescriptor.GetLargeImage();
                Connection connection = ConnectionManager.CreateConnectionInstance(connectionTypeDescriptor.ConnectionType);

                // The base tile and its sub-templates are handled separately: an excluded base
                // type adds no base tile, and the sub-template loop below checks the same
                // exclusion again, so it adds none either.
                if (!ConnectionManager.IsExcludedType(connectionTypeDescriptor))
                {
                    ConnectionTypeEntry item = new ConnectionTypeEntry(connectionTypeDescriptor.ConnectionCategory, connectionTypeDescriptor.UniversalCategory);
                    this.AddEntryItem(item, connectionTypeDescriptor);

                    item.Connection = connection;
                    item.Connection.ConnectionSubType = connectionTypeDescriptor.SubType;

                    this.LoadItemInFlowBox(item);

                    list.Add(item);
                }

                if (ArrayUtils.IsNullOrEmpty(connectionTypeDescriptor.SubTemplateDescriptors))
                {
                    continue;
                }

                foreach (ConnectionSubTemplateDescriptor subTypeDescriptor in connectionTypeDescriptor.SubTemplateDescriptors)
                {
                    // The sub-template template id is the type id followed directly by the
                    // sub-template id, with no separator, and that combined id is checked against
                    // the exclusion list on its own.
                    string defaultTemplateId = connectionTypeDescriptor.TypeID + subTypeDescriptor.SubTemplateID;
                    if (ConnectionManager.IsExcludedType(defaultTemplateId) || ConnectionManager.IsExcludedType(connectionTypeDescriptor))
                    {
                        continue;
                    }

                    // Sub-template tiles are filled in here instead of by AddEntryItem, so their
                    // name comes from the sub-template descriptor and they count as deprecated
                    // when either the type or the sub-template is deprecated.
                    ConnectionTypeEntry item = new ConnectionTypeEntry(connectionTypeDescriptor.ConnectionCategory, connectionTypeDescriptor.UniversalCategory)
                    {
                        Image = largeImage.ToPixbuf(),
                        Name = subTypeDescriptor.Name,
                        Connection = connection,
                        Keywords = connectionTypeDescriptor.Keywords,
                        IsAddOn = connectionTypeDescriptor.IsAddOn,
                        IsDeprecated = connectionTypeDescriptor.IsDeprecated || subTypeDescriptor.IsDeprecated,
                        IsExcludedFromFree = connectionTypeDescriptor.IsExcludedFromFree,
                        DefaultTemplateId = defaultTemplateId,
                        SubTemplateId = subTypeDescriptor.SubTemplateID,
                        SubTemplateDescriptor = subTypeDescriptor,
                        IsSubTemplate = true
                    };

                    item.Connection.ConnectionSubType = connectionTypeDescriptor.SubType;
                    this.LoadItemInFlowBox(item);

                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Copies the fields shared by all descriptor kinds; DefaultTemplateId is the type id,
        /// which GetConnectionFromItem later uses. Callers set Connection and any suffix
        /// afterwards.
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
        /// Sync tiles always get item type Sync; CanAdd also hides them outside an enterprise data
        /// source for every category after the Popular, Miscellaneous and IT asset checks.
        /// </summary>
        private bool AddSyncTypes()
        {
            var added = false;

            if (!this.CanLoadSyncTypes)
            {
                return false;
            }

            foreach (SyncTypeDescriptor syncTypeDescriptor in SyncTypeManager.Descriptors)
            {
                if (ConnectionManager.IsExcludedType(syncTypeDescriptor))
                {
                    continue;
                }

                if (!this.vaultContentTypeDescriptor.IsSupportedType(syncTypeDescriptor.ConnectionType))
                {
                    continue;
                }

                ConnectionTypeEntry item = new ConnectionTypeEntry(ItemTypeEnum.Sync, (syncTypeDescriptor).UniversalCategory);
                this.AddEntryItem(item, syncTypeDescriptor);

                item.Image = (syncTypeDescriptor).GetLargeImage().ToPixbuf();
                item.Connection = ConnectionManager.CreateConnectionInstance(ConnectionType.Sync);
                item.Connection.Sync.SyncType = syncTypeDescriptor.ConnectionType;
                item.Connection.Sync.ConnectionSubType = syncTypeDescriptor.SubType;
                item.Suffix = UIResources.lblSynchronizer;

                this.LoadItemInFlowBox(item);

                added = true;
            }

            return added;
        }

        /// <summary>
        /// Lists stored templates directly: each tile's Connection is the template object itself,
        /// not a new instance, so CurrentConnections and OnConnectionTypeChanged clone it and clear
        /// its template flags before handing it out.
        /// </summary>
        private bool AddTemplates()
        {
            var added = false;

            if (!this.CanLoadTemplates)
            {
                return false;
            }

            foreach (Connection connection in TemplateManager.Templates)
            {
                if (this.IsChildLegacy && (connection.IsDocumentType() || connection.IsSyncType() || connection.IsGroupType()))
                {
                    continue;
                }

                if (!connection.Template.UseInAdd)
                {
                    continue;
                }

                if (!UsageProfileManager.SupportType(connection))
                {
                    continue;
                }


                if (!this.vaultContentTypeDescriptor.IsSupportedTypeByDescriptor(ConnectionTypeManager.GetDescriptor(connection)))
                {
                    continue;
                }


                if (this.IsSubConnection && connection.IsGroupType())
                {
                    continue;
                }

                if (!connection.Template.UseInAdd)
                {
                    continue;
                }

                var connectionTypeName = TemplateManager.GetTemplateName(connection);

                // Template tiles are built with only an item type, so they carry no connection or
                // universal category.
                ConnectionTypeEntry item = new ConnectionTypeEntry(ItemTypeEnum.Template);
                item.Image = ImageManager.GetLargeImage(connection).ToPixbuf();
                item.Name = connectionTypeName;
                item.Connection = connection;
                item.Suffix = UIResources.lblTemplate;

                this.LoadItemInFlowBox(item);

                added = true;
            }

            return added;
        }

        /// <summary>
        /// Skips descriptors marked Existing, excluded ones, types the data source rejects (checked
        /// only when a data source exists), applications the vault does not support, and
        /// descriptors SupportManager does not support.
        /// </summary>
        private bool AddVPNTypes()
        {
            var added = false;

            if (!this.CanLoadVPNTypes)
            {
                return false;
            }

            foreach (Business.VPNTypeDescriptors.VPNTypeDescriptor vpnTypeDescriptor in VPNManager.Descriptors)
            {

                if (vpnTypeDescriptor.Existing)
                {
                    continue;
                }

                if (VPNManager.IsExcludedType(vpnTypeDescriptor))
                {
                    continue;
                }

                if (this.Engine.DataSource != null && !this.Engine.DataSource.IsVPNTypeSupported(vpnTypeDescriptor))
                {
                    continue;
                }

                if (!this.vaultContentTypeDescriptor.IsSupportedType(vpnTypeDescriptor.Application))
                {
                    continue;
                }

                if (!SupportManager.IsSupported(vpnTypeDescriptor))
                {
                    continue;
                }



                ConnectionTypeEntry item = new ConnectionTypeEntry(vpnTypeDescriptor.Category, vpnTypeDescriptor.UniversalCategory);
                this.AddEntryItem(item, vpnTypeDescriptor);

                item.Image = vpnTypeDescriptor.GetLargeImage().ToPixbuf();
                item.Connection = ConnectionManager.CreateConnectionInstance(ConnectionType.VPN);
                item.Connection.VPN.Application = vpnTypeDescriptor.Application;
                item.Connection.VPN.ApplicationSubType = vpnTypeDescriptor.ApplicationSubType;

                this.LoadItemInFlowBox(item);

                added = true;
            }

            return added;
        }

        /// <summary>
        /// Decides tile visibility for the selected category row; every branch that can show a tile
        /// still passes it through IsFiltered.
        /// </summary>
        private bool CanAdd(ConnectionTypeEntry item)
        {
            ItemTypeEnum category = this.SelectedCategory;

            if (category == ItemTypeEnum.PopularHeader)
            {
                // With search text, Popular shows every tile that passes IsFiltered, whatever its
                // group; only an empty search limits it to general tiles. The Miscellaneous row
                // below behaves the same way with misc tiles.
                if (!string.IsNullOrEmpty(this.txtSearchFilter.Text))
                {
                    return !this.IsFiltered(item);
                }

                return item.IsGeneral && !this.IsFiltered(item);
            }

            if (category == ItemTypeEnum.HowTo)
            {
                if (!string.IsNullOrEmpty(this.txtSearchFilter.Text))
                {
                    return !this.IsFiltered(item);
                }

                return item.IsMisc && !this.IsFiltered(item);
            }

            if (category == ItemTypeEnum.InventoryManagement)
            {
                // Asset management session types, tool universal types and IT asset information
                // entries all belong here; search text does not widen this row.
                if ((item.ConnectionCategory.HasValue && item.ConnectionCategory == ConnectionCategory.AssetManagement) ||
                    (item.UniversalCategory == ConnectionUniversalCategory.Tool) ||
                    (item.DataEntryCategory.HasValue && item.DataEntryCategory.Value == Daldevel.RemoteDesktopManager.DataEntryCategory.ItAssetManagement))
                {
                    return !this.IsFiltered(item);
                }

                return false;
            }

            // Placed after the Popular, Miscellaneous and IT asset branches, so those rows can
            // still show sync tiles outside an enterprise data source.
            if (!DataSourceManager.IsEnterpriseDataSource() && item.ItemType == ItemTypeEnum.Sync)
            {
                return false;
            }

            //All
            if (category == ItemTypeEnum.All)
            {
                // All leaves out templates and imports; templates appear only under their own row.
                if (item.ItemType == ItemTypeEnum.Template || item.ItemType == ItemTypeEnum.Import)
                {
                    return false;
                }

                return !this.IsFiltered(item);
            }

            //Sessions
            if (category == ItemTypeEnum.Session)
            {
                if (item.ItemType != ItemTypeEnum.Session)
                {
                    return false;
                }

                // Tool category session types never appear under Sessions even though their item
                // type matches.
                if (item.ConnectionCategory == ConnectionCategory.Tool)
                {
                    return false;
                }

                return !this.IsFiltered(item);
            }

            //Imports
            if (category == ItemTypeEnum.Import)
            {
                // The Import row shows no tiles at all.
                return false;
            }

            //Folders
            if (category == ItemTypeEnum.Group)
            {
                // Folders collects group tiles and any tile whose universal category is Folder.
                if (item.ItemType == ItemTypeEnum.Group || item.UniversalCategory == ConnectionUniversalCategory.Folder)
                {
                    return !this.IsFiltered(item);
                }

                return false;
            }

            //Information
            if (category == ItemTypeEnum.DataEntry)
            {
                // Information requires a data entry category and excludes IT asset entries, which
                // go to the IT asset row, and embedded controls.
                if (item.ItemType == ItemTypeEnum.DataEntry && item.UniversalCategory != ConnectionUniversalCategory.EmbeddedControl && item.DataEntryCategory.HasValue && item.DataEntryCategory != Daldevel.RemoteDesktopManager.DataEntryCategory.ItAssetManagement)
                {
                    return !this.IsFiltered(item);
                }

                return false;
            }

            // Contacts, Credentials, Documents, VPN, Sync, session tools and Templates match the
            // tile's item type exactly.
            if (category != item.ItemType)
            {
                return false;
            }


            return !this.IsFiltered(item);
        }

        /// <summary>
        /// Label stored as a tile's Tag; any value without an arm, including Session, Mobile and
        /// PopularHeader, falls back to the session label.
        /// </summary>
        private string GetItemTypeEnumText(ItemTypeEnum itemItemType)
        {
            return itemItemType switch
            {
                ItemTypeEnum.Contact => BusinessResources.ConnectionType_Contact,
                ItemTypeEnum.Credential => BusinessResources.ConnectionType_Credential,
                ItemTypeEnum.Document => BusinessResources.ConnectionType_Document,
                ItemTypeEnum.Group => BusinessResources.ConnectionType_Group,
                ItemTypeEnum.DataEntry => BusinessResources.ConnectionType_DataEntry,
                ItemTypeEnum.SessionTool => BusinessResources.ConnectionType_SessionTool,
                ItemTypeEnum.Template => UIResources.lblTemplate,
                ItemTypeEnum.Import => UIResources.lblImport,
                ItemTypeEnum.VPN => BusinessResources.ConnectionType_VPN,
                ItemTypeEnum.Sync => BusinessResources.ConnectionType_Sync,
                ItemTypeEnum.HowTo => UIResources.lblMiscellaneous,
                ItemTypeEnum.InventoryManagement => UIResources.gbInventoryManagement,
                _ => UIResources.lblSession
            };
        }

        /// <summary>
        /// Sets all twelve settable flags together; CanLoadMisc has no setter and follows the
        /// session flag.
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
        /// Returns true to hide a tile. Option, policy and mode checks come first, so a tile they
        /// hide stays hidden even when the search matches its name.
        /// </summary>
        private bool IsFiltered(ConnectionTypeEntry item)
        {
            if (item.IsDeprecated && !this.chkShowDeprecatedEntry.Active)
            {
                return true;
            }

            if (item.IsExcludedFromFree && !DataSourceManager.IsEnterpriseDataSource())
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

            // Under child legacy mode only session, template, contact, data entry, sync, session
            // tool and credential tiles survive; for example document, group and VPN tiles are
            // hidden.
            if (this.IsChildLegacy && item.ItemType != ItemTypeEnum.Session && item.ItemType != ItemTypeEnum.Template && item.ItemType != ItemTypeEnum.Contact && item.ItemType != ItemTypeEnum.DataEntry && item.ItemType != ItemTypeEnum.Sync && item.ItemType != ItemTypeEnum.SessionTool && item.ItemType != ItemTypeEnum.Credential)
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

            // An empty search hides nothing further.
            if (string.IsNullOrEmpty(this.txtSearchFilter.Text))
            {
                return false;
            }

            // Matching is a case-insensitive substring test on the name, then on each keyword; for
            // example the text "ab" matches a tile named "xAByz".
            if (item.Name.Contains(this.txtSearchFilter.Text, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (item.Keywords != null)
            {
                if (item.Keywords.Any(k => k.Contains(this.txtSearchFilter.Text, StringComparison.OrdinalIgnoreCase)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Computes a display group only for the Tag label; the tile's ItemType is not changed, so
        /// CanAdd still filters on the original type and categories. Universal category wins first,
        /// then asset management, mobile and IT asset data entry; for example an information tile
        /// with the IT asset category gets the IT asset label.
        /// </summary>
        private void LoadItemInFlowBox(ConnectionTypeEntry item)
        {
            ItemTypeEnum itemType = item.UniversalCategory switch
            {
                ConnectionUniversalCategory.EmbeddedControl => ItemTypeEnum.HowTo,
                ConnectionUniversalCategory.Tool => ItemTypeEnum.InventoryManagement,
                ConnectionUniversalCategory.Folder => ItemTypeEnum.Group,
                _ => item.ConnectionCategory == ConnectionCategory.AssetManagement ?
                    ItemTypeEnum.InventoryManagement :
                    item.ConnectionCategory == ConnectionCategory.Mobile ?
                        ItemTypeEnum.Mobile :
                        item.DataEntryCategory == Daldevel.RemoteDesktopManager.DataEntryCategory.ItAssetManagement ?
                            ItemTypeEnum.InventoryManagement :
                            item.ItemType
            };


            item.Tag = this.GetItemTypeEnumText(itemType);
            this.fbConnectionTypes.Add(item);
        }

        /// <summary>
        /// Appends category rows in display order, each gated by a CanLoad flag and usually by the
        /// usage profile. Rows are added unconditionally here; whether they stay visible depends on
        /// the tiles OnShown loads.
        /// </summary>
        private void LoadTreeView()
        {
            BaseUsageProfile usageProfile = UsageProfileManager.CurrentUsageProfile();

            // When policy allows credentials only in the private vault and that vault is current,
            // only the Credentials and Folders rows are added, the Folders row ignores the usage
            // profile, and the early return also skips the All row.
            if (PolicyManager.Policy.OnlyAllowCredentialsInPrivateVault && PrivateConnectionManager.IsCurrent)
            {
                if (this.CanLoadCredentialTypes)
                {
                    this.iterCredentials = this.AddCategory(BusinessResources.ConnectionType_Credential, ItemTypeEnum.Credential, Daldevel.RemoteDesktopManager.Managers.SvgNames.Credentials);
                }

                if (!this.IsChildLegacy)
                {
                    if (!this.IsSubConnection)
                    {
                        if (this.CanLoadGroupTypes)
                        {
                            this.iterGroup = this.AddCategory(BusinessResources.ConnectionType_Group, ItemTypeEnum.Group, SvgNames.Folder);
                        }
                    }
                }

                return;
            }


            //General
            if (this.CanLoadGeneral && this.vaultContentType == VaultContentType.AllContents)
            {
                // Popular is offered only when the vault holds all content types.
                this.iterGeneral = this.AddCategory(UIResources.lblPopular, ItemTypeEnum.PopularHeader, SvgNames.Popular);
            }

            //Session
            if (this.CanLoadSessionTypes)
            {
                if (usageProfile.SessionTypeEnabled)
                {
                    this.iterSession = this.AddCategory(BusinessResources.ConnectionType_Session, ItemTypeEnum.Session, SvgNames.Session);
                }
            }

            //Information
            if (this.CanLoadDataEntryTypes)
            {
                if (usageProfile.InformationTypeEnabled)
                {
                    this.iterDataEntry = this.AddCategory(UIResources.lblInformation, ItemTypeEnum.DataEntry, SvgNames.DataEntry);
                }
            }

            //Contacts
            if (this.CanLoadContactTypes)
            {
                if (usageProfile.ContactTypeEnabled)
                {
                    this.iterContact = this.AddCategory(BusinessResources.ConnectionType_Contact, ItemTypeEnum.Contact, SvgNames.Contact);
                }
            }

            //Credentials
            if (this.CanLoadCredentialTypes)
            {
                // An explicit Credential request shows the row even when the usage profile
                // disables credential management, though AddCredentialTypes then keeps only
                // temporary account types.
                if (this.AddConnectionType == AddConnectionType.Credential)
                {
                    this.iterCredentials = this.AddCategory(BusinessResources.ConnectionType_Credential, ItemTypeEnum.Credential, SvgNames.Credentials);
                }
                else if (usageProfile.CredentialManagementTypeEnabled)
                {
                    this.iterCredentials = this.AddCategory(BusinessResources.ConnectionType_Credential, ItemTypeEnum.Credential, SvgNames.Credentials);
                }
            }

            //Documents
            if (!this.IsChildLegacy && this.CanLoadDocumentTypes)
            {
                if (usageProfile.DocumentTypeEnabled)
                {
                    this.iterDocument = this.AddCategory(BusinessResources.ConnectionType_Document, ItemTypeEnum.Document, SvgNames.Document);
                }
            }

            if (this.CanLoadSyncTypes)
            {
                if (usageProfile.SynchronizerTypeEnabled)
                {
                    this.iterSynchronizer = this.AddCategory(BusinessResources.ConnectionType_Sync, ItemTypeEnum.Sync, SvgNames.Sync);
                }
            }

            //VPN
            if (this.CanLoadVPNTypes)
            {
                if (usageProfile.VPNTypeEnabled)
                {
                    this.iterVPN = this.AddCategory(BusinessResources.ConnectionType_VPN, ItemTypeEnum.VPN, SvgNames.VPN);
                }
            }

            //IT Asset
            if (this.CanLoadSessionTypes || this.CanLoadDataEntryTypes)
            {
                if (usageProfile.ITAssetManagementTypeEnabled)
                {
                    this.iterITAssetEntry = this.AddCategory(BusinessResources.DataEntryCategory_ITAssetManagement, ItemTypeEnum.InventoryManagement, SvgNames.ITAsset);
                }
            }

            if (!this.IsChildLegacy)
            {
                if (!this.IsSubConnection)
                {
                    if (this.CanLoadGroupTypes)
                    {
                        if (usageProfile.FolderTypeEnabled)
                        {
                            this.iterGroup = this.AddCategory(BusinessResources.ConnectionType_Group, ItemTypeEnum.Group, SvgNames.Folder);
                        }
                    }
                }
            }

            //Session Tools
            if (this.CanLoadSessionToolTypes)
            {
                if (usageProfile.MacroScriptToolTypeEnabled)
                {
                    this.iterMacroScriptTool = this.AddCategory(BusinessResources.ConnectionType_SessionTool, ItemTypeEnum.SessionTool, SvgNames.SessionTool);
                }
            }

            if (this.CanLoadSessionTypes)
            {

                if (usageProfile.MiscellaneousTypeEnabled)
                {
                    this.iterMisc = this.AddCategory(UIResources.lblMiscellaneous, ItemTypeEnum.HowTo, SvgNames.Category);
                }
            }

            //Templates
            if (this.CanLoadTemplates && usageProfile.TemplateTypeEnabled)
            {
                this.iterTemplate = this.AddCategory(UIResources.lblTemplate, ItemTypeEnum.Template, SvgNames.Template);
            }

            //All
            this.AddCategory(UIResources.lblAll, ItemTypeEnum.All, SvgNames.Root);
        }

        /// <summary>
        /// Reads the vault content type from the engine; the three restricted kinds show their
        /// label and icon in the warning frame, and all contents or any other value hides the
        /// frame.
        /// </summary>
        private void SetVaultContentTypePanel()
        {
            this.vaultContentType = VaultContentTypeManager.GetVaultContentType(this.Engine);

            switch (this.vaultContentType)
            {
                case VaultContentType.Business:
                    this.lblVaultContentType.Text = UIResources.lblBusinessVault;
                    this.imgVaultContentType.Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.VaultBusiness, imagePaletteType: ImagePaletteType.TimDark).ToPixbuf();
                    break;
                case VaultContentType.Credentials:
                    this.lblVaultContentType.Text = UIResources.lblCredentialsVault;
                    this.imgVaultContentType.Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.VaultCredentials, imagePaletteType: ImagePaletteType.TimDark).ToPixbuf();
                    break;
                case VaultContentType.Secrets:
                    this.lblVaultContentType.Text = UIResources.lblSecretsVault;
                    this.imgVaultContentType.Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.VaultSecret, imagePaletteType: ImagePaletteType.TimDark).ToPixbuf();
                    break;
                case VaultContentType.AllContents:
                default:
                    this.frmContentWarning.Visible = false;
                    break;
            }

        }

        /// <summary>
        /// Options are saved before responding so the chosen category and tile are restored the
        /// next time the dialog opens; the dialog is hidden, not destroyed.
        /// </summary>
        private void OnOK(object sender, EventArgs args)
        {
            this.SaveOptions();
            this.Respond(ResponseType.Accept);
            this.Hide();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        /// <summary>
        /// Activating a tile acts like pressing OK.
        /// </summary>
        private void OnChildActivated(object sender, ChildActivatedArgs args)
        {
            this.butOk.Click();
        }

        /// <summary>
        /// The refilter must run first: SelectDefaultItem skips children that are not visible, and
        /// the filter decides that visibility.
        /// </summary>
        private void OnCategoryChanged(object sender, EventArgs args)
        {
            this.fbConnectionTypes.InvalidateFilter();

            this.SelectDefaultItem();
        }



        /// <summary>
        /// Only the first selected child is used; an empty selection or a non-entry child leaves
        /// SelectedConnection and the OK button as they were.
        /// </summary>
        private void OnConnectionTypeChanged(object sender, EventArgs args)
        {
            FlowBoxChild[] children = this.fbConnectionTypes.SelectedChildren;

            if (children.Length == 0)
            {
                return;
            }

            if (children[0] is not ConnectionTypeEntry item)
            {
                return;
            }

            this.butOk.Sensitive = true;
            // Cloned and cleared of template flags so a template tile's stored template is not
            // handed out as a template.
            Connection connection = item.Connection.Clone(false, false);
            connection.SharedTemplate = false;
            connection.LocalTemplate = false;
            connection.Template.Reset();

            this.SelectedConnection = connection;
        }

        /// <summary>
        /// Refilters only; the current selection is left as it is.
        /// </summary>
        private void OnSearchChanged(object sender, EventArgs args)
        {
            this.fbConnectionTypes.InvalidateFilter();
        }

        private void OnShowDeprecatedToggled(object sender, EventArgs args)
        {
            OptionManager.Options.ShowDeprecatedEntry = this.chkShowDeprecatedEntry.Active;
            this.fbConnectionTypes.InvalidateFilter();
        }

        /// <summary>
        /// Order matters: LoadTreeView creates the iters, then each tile group loads and sets its
        /// row's visibility; Popular is computed last because it scans every tile already added.
        /// Saved category and tile are restored afterwards, so the tile is looked up among the
        /// tiles the restored category shows.
        /// </summary>
        private void OnShown(object sender, EventArgs e)
        {
            this.LoadTreeView();

            var sessions = AddSessionTypes().ToArray();

            if (this.iterSession != null)
            {
                this.sourceStore.SetValue(this.iterSession.Value, MODEL_COLUMN_VISIBLE, sessions.Any(IsIncludedInSession));
            }

            if (this.iterITAssetEntry != null)
            {
                // The IT asset row first reflects the session tiles; the information block below
                // can still turn it on from IT asset information entries.
                this.sourceStore.SetValue(this.iterITAssetEntry.Value, MODEL_COLUMN_VISIBLE, sessions.Any(i => i.UniversalCategory == ConnectionUniversalCategory.Tool || i.ConnectionCategory == ConnectionCategory.AssetManagement || i.DataEntryCategory == Daldevel.RemoteDesktopManager.DataEntryCategory.ItAssetManagement));
            }
            if (this.iterMisc != null)
            {
                this.sourceStore.SetValue(this.iterMisc.Value, MODEL_COLUMN_VISIBLE, sessions.Any(i => i.UniversalCategory == ConnectionUniversalCategory.EmbeddedControl));
            }
            if (this.iterGroup != null)
            {
                this.sourceStore.SetValue(this.iterGroup.Value, MODEL_COLUMN_VISIBLE, this.AddGroupTypes());
            }
            if (this.iterDataEntry != null)
            {
                // Information tiles load only when the Information row exists, so without that row
                // they cannot turn on the IT asset row either.
                this.sourceStore.SetValue(this.iterDataEntry.Value, MODEL_COLUMN_VISIBLE, this.AddDataEntryTypes());
                if (this.iterITAssetEntry != null && this.fbConnectionTypes.Children.Any(w => w is ConnectionTypeEntry entry && entry.DataEntryCategory == Daldevel.RemoteDesktopManager.DataEntryCategory.ItAssetManagement))
                {
                    this.sourceStore.SetValue(this.iterITAssetEntry.Value, MODEL_COLUMN_VISIBLE, true);
                }
            }
            if (this.iterCredentials != null)
            {
                this.sourceStore.SetValue(this.iterCredentials.Value, MODEL_COLUMN_VISIBLE, this.AddCredentialTypes());
            }
            if (this.iterContact != null)
            {
                this.sourceStore.SetValue(this.iterContact.Value, MODEL_COLUMN_VISIBLE, this.AddContactTypes());
            }
            if (this.iterDocument != null)
            {
                this.sourceStore.SetValue(this.iterDocument.Value, MODEL_COLUMN_VISIBLE, this.AddDocumentTypes());
            }
            if (this.iterVPN != null)
            {
                this.sourceStore.SetValue(this.iterVPN.Value, MODEL_COLUMN_VISIBLE, this.AddVPNTypes());
            }
            if (this.iterSynchronizer != null)
            {
                this.sourceStore.SetValue(this.iterSynchronizer.Value, MODEL_COLUMN_VISIBLE, this.AddSyncTypes());
            }
            if (this.iterMacroScriptTool != null)
            {
                this.sourceStore.SetValue(this.iterMacroScriptTool.Value, MODEL_COLUMN_VISIBLE, this.AddSessionToolTypes());
            }
            if (this.iterTemplate != null)
            {
                this.sourceStore.SetValue(this.iterTemplate.Value, MODEL_COLUMN_VISIBLE, this.AddTemplates());
            }
            if (this.iterGeneral != null)
            {
                // Popular stays visible only if any loaded tile, from any group, has the General
                // universal category.
                this.sourceStore.SetValue(this.iterGeneral.Value, MODEL_COLUMN_VISIBLE, this.fbConnectionTypes.Children.Any(w => w is ConnectionTypeEntry { UniversalCategory: ConnectionUniversalCategory.General }));
            }

            this.SelectTreeNode(OptionManager.Options.SelectedNewEntryNode);
            this.SelectListItem(OptionManager.Options.SelectedNewEntryItem);
            this.txtSearchFilter.GrabFocus();
        }

        private void OnShowSubTypes(object sender, EventArgs args)
        {
            OptionManager.Options.IncludeSubConnectionsInFilter = this.chkShowSubTypes.Active;
            this.fbConnectionTypes.InvalidateFilter();
        }

        /// <summary>
        /// Children that are not ConnectionTypeEntry tiles are always hidden.
        /// </summary>
        private bool FilterConnections(FlowBoxChild child)
        {
            return child is ConnectionTypeEntry item && this.CanAdd(item);
        }

        /// <summary>
        /// Nothing is saved, not even the selected tile id, when no category row is selected.
        /// </summary>
        private void SaveOptions()
        {
            if (!this.tvCategory.Selection.GetSelected(out var model, out var iter))
            {
                return;
            }

            OptionManager.Options.SelectedNewEntryNode = (ItemTypeEnum)model.GetValue(iter, MODEL_COLUMN_TYPE);
            OptionManager.Options.SelectedNewEntryItem = this.CurrentNewEntryItem;
        }

        /// <summary>
        /// Selects the first child that is both visible and child-visible, in the order Children
        /// returns them; with no children or none visible the selection is left unchanged.
        /// </summary>
        private void SelectDefaultItem()
        {
            if (this.fbConnectionTypes.Children.Length == 0)
            {
                return;
            }


            foreach (Widget child in this.fbConnectionTypes.Children)
            {
                if (child is not FlowBoxChild flowBoxChild)
                {
                    continue;
                }

                if (!child.IsVisible || !child.ChildVisible)
                {
                    continue;
                }

                this.fbConnectionTypes.SelectChild(flowBoxChild);
                return;
            }
        }

        /// <summary>
        /// Matches on the connection's base type, so for types shared by many tiles, such as
        /// Contact or DataEntry, the first visible one wins; with no visible match the selection is
        /// unchanged.
        /// </summary>
        private void SelectListItem(ConnectionType connectionType)
        {

            foreach (Widget child in this.fbConnectionTypes.Children)
            {
                if (child is not ConnectionTypeEntry item)
                {
                    continue;
                }

                if (!child.IsVisible || !child.ChildVisible)
                {
                    continue;
                }

                if (item.Connection.ConnectionType != connectionType)
                {
                    continue;
                }

                this.fbConnectionTypes.UnselectAll();
                this.fbConnectionTypes.SelectChild(item);
                return;
            }
        }

        /// <summary>
        /// Restores the saved tile by id among the tiles the current filter shows. If no shown tile
        /// has the id, including when the saved id is null, it falls back to the RDP tile for this
        /// application or otherwise the first information tile.
        /// </summary>
        private void SelectListItem(string id)
        {
            foreach (Widget child in this.fbConnectionTypes.Children)
            {
                if (!child.IsVisible || !child.ChildVisible)
                {
                    continue;
                }

                if (child is not ConnectionTypeEntry item)
                {
                    continue;
                }

                // Ids are compared with ordinary string equality.
                if (item.Id != id)
                {
                    continue;
                }

                this.fbConnectionTypes.UnselectAll();
                this.fbConnectionTypes.SelectChild(item);
                return;
            }

            // Fallback by base type: RDPConfigured for this application, otherwise DataEntry.
            this.SelectListItem(ApplicationManager.IsRemoteDesktopManager ? ConnectionType.RDPConfigured : ConnectionType.DataEntry);
        }

        /// <summary>
        /// Walks the category model and selects the first row whose type equals the saved value;
        /// returning true from the callback stops the walk. If no row matches, for example when
        /// that category was not added this time, the first row is selected.
        /// </summary>
        private void SelectTreeNode(ItemTypeEnum selectedNewEntryNode)
        {
            var nodeSelected = false;

            this.tvCategory.Model.Foreach((model, _, iter) =>
            {
                if ((ItemTypeEnum)model.GetValue(iter, MODEL_COLUMN_TYPE) != selectedNewEntryNode)
                {
                    return false;
                }

                nodeSelected = true;
                this.tvCategory.Selection.SelectIter(iter);
                return true;
            });

            if (!nodeSelected && this.tvCategory.Model.GetIterFirst(out var firstIteration))
            {
                this.tvCategory.Selection.SelectIter(firstIteration);
            }
        }


        /// <summary>
        /// Non-entry children sort after entries. Entries sort by ordinal name comparison, so case
        /// matters: "Zebra" sorts before "apple" because uppercase letters have lower code points.
        /// </summary>
        private int SortConnections(FlowBoxChild child1, FlowBoxChild child2)
        {
            if (child1 is not ConnectionTypeEntry type1)
            {
                return 1;
            }

            if (child2 is not ConnectionTypeEntry type2)
            {
                return -1;
            }

            return string.Compare(type1.Name, type2.Name, StringComparison.Ordinal);
        }
    }
}
