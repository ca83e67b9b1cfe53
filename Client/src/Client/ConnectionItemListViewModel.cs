/*
 * Builds the data behind a picker for new entries: a list of top-level category nodes and a flat
 * list of type entries. Each node wraps a ConnectionItemView and an index into its own image list.
 * Load clears both image lists, creates the category nodes allowed by the CanLoad/CanShowGeneral
 * flags and IsChild, then runs one loader per kind of entry. Each loader reads descriptors or
 * templates from a shared service and appends one image plus one binding node per entry it keeps;
 * most loaders first skip unsupported or excluded descriptors. CanDisplay is then asked, per type
 * entry, whether it belongs under the selected category, with IsFiltered as the overridable last
 * check. The flags, ImportOnly, AddOnly and IsChild are read while Load builds, so they must be
 * set before it runs.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Client
{
    /// <summary>
    /// View model holding the category tree roots and the type bindings, plus the two image lists
    /// their ImageIndex values point into.
    /// </summary>
    public class ConnectionItemListViewModel
    {
        /// <summary>
        /// Top-level category nodes, in the order Load creates them; child categories live in each
        /// node's Children, not here.
        /// </summary>
        private readonly List<TreeNode> _categories = new List<TreeNode>();
        /// <summary>
        /// Every type entry from every loader in one flat list; which ones appear is decided later
        /// by CanDisplay, not by nesting.
        /// </summary>
        private readonly List<BindingNode> _types = new List<BindingNode>();
        /// <summary>
        /// Backing field for ImportOnly, kept separately because its setter also rewrites the other
        /// flags.
        /// </summary>
        private bool _importOnly;
        /// <summary>
        /// Read by Load, IsFiltered and LoadTemplates to narrow what a nested (child) picker
        /// offers.
        /// </summary>
        private bool _isChild;
        private TreeNode _generalCategory;
        private TreeNode _sessionCategory;
        private TreeNode _webCategory;

        /// <summary>
        /// Starts with every CanLoad flag and CanShowGeneral set to true, so a plain Load builds
        /// every category and loads every kind of type; AddOnly, ImportOnly and IsChild keep the
        /// bool default false.
        /// </summary>
        public ConnectionItemListViewModel()
        {
            CategoryImages = new Core.Graphics.ImageList();
            TypeImages = new Core.Graphics.ImageList();
            CanLoadContactTypes = true;
            CanLoadCredentialTypes = true;
            CanLoadDataEntryTemplates = true;
            CanLoadImportTypes = true;
            CanLoadGroupTypes = true;
            CanLoadSessionScriptToolTypes = true;
            CanLoadSessionTypes = true;
            CanLoadSyncTypes = true;
            CanLoadTemplates = true;
            CanLoadDataEntryTypes = true;
            CanLoadDocumentTypes = true;
            CanLoadVPNTypes = true;
            CanShowGeneral = true;
        }

        /// <summary>
        /// When true, LoadConnectionTypes drops descriptors and sub-templates that SupportService
        /// does not report as supported for adding.
        /// </summary>
        public bool AddOnly { get; set; }

        public bool CanLoadContactTypes { get; set; }

        public bool CanLoadCredentialTypes { get; set; }

        public bool CanLoadDataEntryTemplates { get; set; }

        public bool CanLoadDataEntryTypes { get; set; }

        public bool CanLoadDocumentTypes { get; set; }

        public bool CanLoadGroupTypes { get; set; }

        public bool CanLoadImportTypes { get; set; }

        public bool CanLoadSessionScriptToolTypes { get; set; }

        public bool CanLoadSessionTypes { get; set; }

        public bool CanLoadSyncTypes { get; set; }

        public bool CanLoadTemplates { get; set; }

        public bool CanLoadVPNTypes { get; set; }

        /// <summary>
        /// Controls only whether the General category node is created; General filtering in
        /// CanDisplay does not read it.
        /// </summary>
        public bool CanShowGeneral { get; set; }

        /// <summary>
        /// Exposes the live list, so nodes added by Load are visible to any holder of this
        /// reference.
        /// </summary>
        public List<TreeNode> Categories => _categories;

        /// <summary>
        /// Images for category nodes; a node's ImageIndex is the position of the last image added
        /// before the node was created.
        /// </summary>
        public Core.Graphics.ImageList CategoryImages { get; private set; }

        public bool ImportOnly
        {
            get => _importOnly;
            // Setting true switches every other CanLoad flag and CanShowGeneral off and
            // CanLoadImportTypes on; setting false only stores the flag and restores nothing, so
            // earlier flag values stay as the true setter left them.
            set
            {
                _importOnly = value;
                if (value)
                {
                    CanLoadContactTypes      = false;
                    CanLoadCredentialTypes   = false;
                    CanLoadDataEntryTemplates = false;
                    CanLoadDataEntryTypes    = false;
                    CanLoadGroupTypes        = false;
                    CanLoadSessionScriptToolTypes = false;
                    CanLoadSessionTypes      = false;
                    CanLoadSyncTypes         = false;
                    CanLoadTemplates         = false;
                    CanLoadDocumentTypes     = false;
                    CanLoadVPNTypes          = false;
                    CanShowGeneral           = false;
                    // Set last so that import stays enabled even though every other kind was just
                    // turned off.
                    CanLoadImportTypes       = true;
                }
            }
        }

        public bool IsChild { get => _isChild; set => _isChild = value; }

        /// <summary>
        /// Images for type entries, one per kept descriptor or template, in the order the loaders
        /// run.
        /// </summary>
        public Core.Graphics.ImageList TypeImages { get; private set; }

        /// <summary>
        /// Live list, filled by the Load* loaders and never cleared by this class.
        /// </summary>
        public List<BindingNode> Types => _types;

        // -------------------------------------------------------------------
        public bool CanDisplay(ConnectionItemView item, ConnectionItemView currentCategoryItem)
        {
            // The selected category node's view supplies the kind, session category and template
            // group that the item is matched against.
            var itemType = currentCategoryItem.ItemType;
            var category = currentCategoryItem.ConnectionCategory;
            var templateGroup = currentCategoryItem.DataEntryTemplateGroup;

            // Sync items are rejected in every category on the free edition, even though
            // LoadSyncTypes itself does not check the edition.
            if (Kernel.RegistrationService.IsFreeEdition && item.ItemType == ItemTypeEnum.SyncConnection)
                return false;

            // The General node shows every item kind except templates and imports, still subject
            // to IsFiltered.
            if (itemType == ItemTypeEnum.General)
            {
                if (item.ItemType == ItemTypeEnum.ConnectionTemplate || item.ItemType == ItemTypeEnum.Import)
                    return false;
                return !IsFiltered(item);
            }

            // The Miscellaneous node matches on the item's IsMisc flag rather than its kind, so it
            // can mix items of several kinds.
            if (itemType == ItemTypeEnum.Miscellaneous)
            {
                if (!item.IsMisc) return false;
                return !IsFiltered(item);
            }

            // A session node with a null category acts as the root and shows every session item; a
            // node with a category shows only items of that same category. Example: a root session
            // node with null category accepts any ConnectionNormal item that IsFiltered lets
            // through.
            if (itemType == ItemTypeEnum.ConnectionNormal)
            {
                if (item.ItemType != ItemTypeEnum.ConnectionNormal) return false;
                if (category == null) return !IsFiltered(item);
                if (item.ConnectionCategory == category) return !IsFiltered(item);
                return false;
            }

            // Same rule for web templates: a null group shows all web templates, otherwise only
            // those whose DataEntryTemplateGroup equals the node's group.
            if (itemType == ItemTypeEnum.DataEntryTemplateWebPage)
            {
                if (item.ItemType != ItemTypeEnum.DataEntryTemplateWebPage) return false;
                if (templateGroup == null) return !IsFiltered(item);
                if (item.DataEntryTemplateGroup == templateGroup) return !IsFiltered(item);
                return false;
            }

            // Every other category shows items of exactly its own kind that IsFiltered does not
            // reject.
            return item.ItemType == itemType && !IsFiltered(item);
        }

        // -------------------------------------------------------------------
        public void Load()
        {
            // Only the image lists are cleared; Categories and Types keep earlier nodes, so a
            // second Load appends new nodes after them while the image indices restart from zero.
            CategoryImages.Images.Clear();
            TypeImages.Images.Clear();

            // Template / All folders
            CategoryImages.Images.Add(Resources.NavCategoryTemplate);
            // These two images sit at indices 0 and 1. The General node created next adds no
            // image, so its ImageIndex is 1; the child category helpers use index 0.
            CategoryImages.Images.Add(Resources.NavAllTemplate);

            // General
            if (CanShowGeneral)
                _generalCategory = CreateCategory(UIResources.lblGeneral, ItemTypeEnum.General);

            // Session
            if (CanLoadSessionTypes)
            {
                // Each category adds its image just before CreateCategory, which takes Count - 1.
                // Example: with General shown, this image lands at index 2 and the Session node
                // gets ImageIndex 2.
                CategoryImages.Images.Add(Resources.NavSessionTemplate);
                // Kept in a field because session subcategory children are added under this node.
                _sessionCategory = CreateCategory(BusinessResources.ConnectionType_Session, ItemTypeEnum.ConnectionNormal);
            }

            // Data Entry
            if (CanLoadDataEntryTypes)
            {
                CategoryImages.Images.Add(Resources.NavDataEntryTemplate);
                var dataEntryRoot = CreateCategory(UIResources.lblInformation, ItemTypeEnum.DataEntry);
                // Data entry types loaded below
            }

            // Contact
            if (CanLoadContactTypes)
            {
                CategoryImages.Images.Add(Resources.NavContactTemplate);
                var contactRoot = CreateCategory(BusinessResources.ConnectionType_Contact, ItemTypeEnum.Contact);
            }

            // Credential
            if (CanLoadCredentialTypes)
            {
                CategoryImages.Images.Add(Resources.NavCredentialsTemplate);
                CreateCategory(BusinessResources.ConnectionType_Credential, ItemTypeEnum.Credential);
            }

            // Document
            if (!_isChild)
            {
                // Document, Group, Sync and VPN categories are created only for a top-level
                // picker; for a child, IsFiltered also hides those kinds of item.
                if (CanLoadDocumentTypes)
                {
                    CategoryImages.Images.Add(Resources.NavDocumentTemplate);
                    CreateCategory(BusinessResources.ConnectionType_Document, ItemTypeEnum.Document);
                }

                // Group
                if (CanLoadGroupTypes)
                {
                    CategoryImages.Images.Add(Resources.NavFolderTemplate);
                    var groupRoot = CreateCategory(BusinessResources.ConnectionType_Group, ItemTypeEnum.Group);
                }

                // Sync
                if (CanLoadSyncTypes && !Kernel.RegistrationService.IsFreeEdition)
                {
                    // The sync category is also left out on the free edition, matching the sync
                    // check in CanDisplay.
                    CategoryImages.Images.Add(Resources.NavSyncTemplate);
                    var syncRoot = CreateCategory(BusinessResources.ConnectionType_Sync, ItemTypeEnum.SyncConnection);
                }

                // VPN
                if (CanLoadVPNTypes)
                {
                    CategoryImages.Images.Add(Resources.NavVPNTemplate);
                    CreateCategory(BusinessResources.ConnectionType_VPN, ItemTypeEnum.VPN);
                }
            }

            // ScriptTool
            if (CanLoadSessionScriptToolTypes)
            {
                CategoryImages.Images.Add(Resources.NavSessionToolTemplate);
                CreateCategory(BusinessResources.ConnectionType_SessionTool, ItemTypeEnum.ScriptTool);
            }

            // Miscellaneous
            if (CanLoadSessionTypes)
            {
                // Reuses the category image already at index 0, appended again so that Count - 1
                // points at this copy.
                CategoryImages.Images.Add(Resources.NavCategoryTemplate);
                var miscRoot = CreateCategory(UIResources.gbMiscellaneous, ItemTypeEnum.Miscellaneous);
            }
            
            // Template category depends on CanLoadTemplates, which ImportOnly turns off.
            if (CanLoadTemplates)
            {
                CategoryImages.Images.Add(Resources.NavTemplateTemplate);
                var templateRoot = CreateCategory(UIResources.gbTemplate, ItemTypeEnum.ConnectionTemplate);
            }

            if (!_isChild && CanLoadImportTypes &&
                SecurityManager.CanImport &&
                PolicyManager.Policy.DisableImportInPrivateVault)
            {
                var isCurrent = PrivateConnectionManager.IsCurrent;
            }

            // Load all content
            LoadConnectionTypes();
            // Each loader checks its own flag and returns at once when it is off, so all are
            // called unconditionally; their order fixes the order of Types and of TypeImages.
            LoadGroupTypes();
            LoadDataEntryTypes();
            LoadDataEntryTemplates();
            LoadCredentialTypes();
            LoadScriptToolTypes();
            LoadTemplates();
            LoadSyncTypes();
            LoadContactTypes();
            LoadDocumentTypes();
            LoadVPNTypes();
        }

        // -------------------------------------------------------------------
        protected virtual bool IsFiltered(ConnectionItemView item)
        {
            // Only a child picker filters: it keeps session, data entry, contact, web template,
            // template, script tool and credential items and rejects every other kind. Example:
            // with IsChild true a Document item returns true (hidden); with IsChild false every
            // item returns false.
            if (_isChild && item.ItemType != ItemTypeEnum.ConnectionNormal &&
                item.ItemType != ItemTypeEnum.DataEntry &&
                item.ItemType != ItemTypeEnum.Contact &&
                item.ItemType != ItemTypeEnum.DataEntryTemplateWebPage &&
                item.ItemType != ItemTypeEnum.ConnectionTemplate &&
                item.ItemType != ItemTypeEnum.ScriptTool &&
                item.ItemType != ItemTypeEnum.Credential)
                return true;
            return false;
        }

        // -------------------------------------------------------------------
        // Private helpers
        // -------------------------------------------------------------------

        private TreeNode CreateCategory(string displayName, ItemTypeEnum itemType)
        {
            // Uses the image most recently added to CategoryImages, so the caller must add the
            // category image first.
            var node = new TreeNode(displayName);
            node.ImageIndex = CategoryImages.Images.Count - 1;
            node.ContentObject = new ConnectionItemView(itemType);
            _categories.Add(node);
            return node;
        }

        /// <summary>
        /// Same image rule as CreateCategory, but the node is attached under the given parent
        /// instead of the top-level list.
        /// </summary>
        private TreeNode CreateChildCategory(string displayName, ItemTypeEnum itemType, TreeNode parent)
        {
            var node = new TreeNode(displayName);
            node.ImageIndex = CategoryImages.Images.Count - 1;
            node.ContentObject = new ConnectionItemView(itemType);
            parent.Children.Add(node);
            return node;
        }

        private void CreateConnectionCategoryChild(string displayName, ConnectionCategory category)
        {
            var node = new TreeNode(displayName);
            // Session subcategory nodes all use image 0, the first image Load adds.
            node.ImageIndex = 0;
            // The view carries the category that CanDisplay compares against
            // ConnectionItemView.ConnectionCategory.
            node.ContentObject = new ConnectionItemView(category);
            _sessionCategory.Children.Add(node);
        }

        // -- Connection subtypes -----------------------------------------
        private void LoadConnectionTypes()
        {
            // Session types are loaded only when session categories are allowed; ImportOnly turns
            // this off.
            if (!CanLoadSessionTypes) return;

            foreach (var descriptor in ConnectionTypeService.Descriptors)
            {
                // Credential resolver descriptors are never offered as session types here.
                if (descriptor.ConnectionCategory == ConnectionCategory.CredentialResolver) continue;
                if (!SupportService.IsSupported(descriptor)) continue;
                if (ConnectionManager.IsExcludedType(descriptor)) continue;

                // The image is added once per descriptor; the descriptor's sub-template entries
                // and its main entry all take this same index.
                TypeImages.Images.Add(descriptor.GetLargeImage());

                // One instance is created per descriptor and assigned to each of its sub-template
                // entries and to its main entry.
                Connection conn = ConnectionManager.CreateConnectionInstance(descriptor.ConnectionType);

                if (!ArrayUtils.IsNullOrEmpty(descriptor.SubTemplateDescriptors))
                {
                    foreach (var sub in descriptor.SubTemplateDescriptors)
                    {
                        // With AddOnly, each sub-template is kept only if its own ID is supported,
                        // independently of the parent.
                        if (AddOnly && !SupportService.IsSubTypeSupported(sub.SubTemplateID)) continue;

                        var subItem = new ConnectionItemView(descriptor.ConnectionCategory);
                        subItem.Name = sub.Name;
                        subItem.Connection = conn;
                        // Sets the sub type on the shared Connection that every entry of this
                        // descriptor holds.
                        subItem.Connection.ConnectionSubType = descriptor.SubType;
                        subItem.Keywords = descriptor.Keywords;
                        subItem.DefaultTemplateId = descriptor.TypeID;
                        // A sub-template counts as deprecated when either it or its parent
                        // descriptor is.
                        subItem.IsDeprecated = descriptor.IsDeprecated || sub.IsDeprecated;
                        subItem.IsExcludedFromFree = descriptor.IsExcludedFromFree;
                        subItem.IsGeneral = descriptor.IsGeneral;
                        subItem.IsMisc = descriptor.IsMisc;
                        subItem.SubTemplateId = sub.SubTemplateID;
                        subItem.SubTemplateDescriptor = sub;
                        // Marks the entry as a sub-template so that SubTemplateId and
                        // SubTemplateDescriptor identify which variant to create.
                        subItem.IsSubTemplate = true;

                        var subBinding = new BindingNode(subItem.Name);
                        subBinding.ContentObject = subItem;
                        // Points at the parent descriptor's image added above.
                        subBinding.ImageIndex = TypeImages.Images.Count - 1;
                        _types.Add(subBinding);
                    }
                }

                // This check comes after the sub-template loop, so supported sub-templates are
                // still listed when the parent itself is not supported for adding.
                if (AddOnly && !SupportService.IsAddSupport(descriptor)) continue;

                // The main entry for the descriptor, created with the descriptor's connection
                // category so that CanDisplay can match it to session subcategories.
                var item = new ConnectionItemView(descriptor.ConnectionCategory);
                item.Name = descriptor.Name;
                item.Connection = conn;
                item.Connection.ConnectionSubType = descriptor.SubType;
                item.Keywords = descriptor.Keywords;
                item.IsDeprecated = descriptor.IsDeprecated;
                item.IsGeneral = descriptor.IsGeneral;
                item.IsMisc = descriptor.IsMisc;
                item.IsExcludedFromFree = descriptor.IsExcludedFromFree;
                item.DefaultTemplateId = descriptor.TypeID;

                var binding = new BindingNode(item.Name);
                binding.ContentObject = item;
                binding.ImageIndex = TypeImages.Images.Count - 1;
                _types.Add(binding);
            }
        }

        // -- Contact -----------------------------------------------------
        private void LoadContactTypes()
        {
            if (!CanLoadContactTypes) return;

            // Contacts come from their own descriptor service and pass the same support and
            // exclusion checks as the other kinds.
            foreach (var descriptor in ContactTypeService.Descriptors)
            {
                if (!SupportService.IsSupported(descriptor)) continue;
                if (ConnectionManager.IsExcludedType(descriptor)) continue;

                TypeImages.Images.Add(descriptor.GetLargeImage());

                var item = new ConnectionItemView(ItemTypeEnum.Contact);
                item.Name = descriptor.Name;

                // Every contact is a Contact connection; the concrete contact kind lives in
                // MetaInformation.
                Connection conn = ConnectionManager.CreateConnectionInstance(ConnectionType.Contact);
                conn.MetaInformation.ContactType = descriptor.ConnectionType;
                conn.MetaInformation.ConnectionSubType = descriptor.SubType;

                item.Connection = conn;
                item.Keywords = descriptor.Keywords;
                item.IsDeprecated = descriptor.IsDeprecated;
                item.IsExcludedFromFree = descriptor.IsExcludedFromFree;
                item.IsMisc = descriptor.IsMisc;
                item.IsGeneral = descriptor.IsGeneral;
                item.DefaultTemplateId = descriptor.TypeID;
                // The suffix labels the entry's kind, since all kinds share the flat Types list.
                item.Suffix = UIResources.lblContact;

                var binding = new BindingNode(item.Name);
                binding.ContentObject = item;
                // Image index of the descriptor image added at the top of this iteration.
                binding.ImageIndex = TypeImages.Images.Count - 1;
                _types.Add(binding);
            }
        }

        // -- Credential --------------------------------------------------
        private void LoadCredentialTypes()
        {
            if (!CanLoadCredentialTypes) return;

            // Credential descriptors are read from CredentialTypeManager rather than a service
            // class.
            foreach (var descriptor in CredentialTypeManager.Descriptors)
            {
                if (!SupportService.IsSupported(descriptor)) continue;
                if (ConnectionManager.IsExcludedType(descriptor)) continue;

                TypeImages.Images.Add(descriptor.GetLargeImage());

                var item = new ConnectionItemView(ItemTypeEnum.Credential);
                item.Name = descriptor.Name;

                Connection conn = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential);
                // The credential kind and sub type are stored on conn.Credentials of a Credential
                // connection.
                conn.Credentials.CredentialType = descriptor.ConnectionType;
                conn.Credentials.ConnectionSubType = descriptor.SubType;

                item.Connection = conn;
                item.Keywords = descriptor.Keywords;
                item.IsDeprecated = descriptor.IsDeprecated;
                item.IsGeneral = descriptor.IsGeneral;
                item.IsMisc = descriptor.IsMisc;
                item.IsExcludedFromFree = descriptor.IsExcludedFromFree;
                item.DefaultTemplateId = descriptor.TypeID;
                item.Suffix = UIResources.lblCredentials;

                var binding = new BindingNode(item.Name);
                binding.ContentObject = item;
                binding.ImageIndex = TypeImages.Images.Count - 1;
                _types.Add(binding);
            }
        }

        // -- DataEntry templates ------------------------------------------
        private void LoadDataEntryTemplates()
        {
            // Web templates are loaded under their own flag; ImportOnly turns it off.
            if (!CanLoadDataEntryTemplates) return;

            foreach (var template in DataEntryConnectionTypeManager.Templates)
            {
                var displayName = template.Name;
                // Templates without a name are skipped before any image is added, keeping image
                // and binding counts in step.
                if (string.IsNullOrEmpty(displayName)) continue;

                // Uses the template's own image, not a descriptor image; no support or exclusion
                // check is made for templates.
                TypeImages.Images.Add(template.Image);

                var item = new ConnectionItemView(ItemTypeEnum.DataEntryTemplateWebPage);
                item.Name = displayName;
                item.DataEntryTemplate = template;
                // The group is copied onto the view so that CanDisplay can match it against the
                // selected web category's group.
                item.DataEntryTemplateGroup = template.Group;
                item.Suffix = UIResources.lblWeb;

                var binding = new BindingNode(item.Name);
                binding.ContentObject = item;
                binding.ImageIndex = TypeImages.Images.Count - 1;
                _types.Add(binding);
            }
        }

        /// <summary>
        /// Builds a Web child category under the given parent, then one grandchild per template
        /// group.
        /// </summary>
        private void LoadDataEntryWebCategory(TreeNode parent)
        {
            // Added before CreateChildCategory so the Web node's ImageIndex points at this image.
            CategoryImages.Images.Add(Resources.NavWebTemplate);
            _webCategory = CreateChildCategory(BusinessResources.DataEntryTemplateGroup_Web,
                ItemTypeEnum.DataEntryTemplateWebPage, parent);

            // Six fixed groups, each a node whose view carries the group that CanDisplay compares
            // with item.DataEntryTemplateGroup.
            CreateDataEntryTemplateChild(BusinessResources.DataEntryTemplateGroup_Banking, DataEntryTemplateGroup.Banking, _webCategory);
            CreateDataEntryTemplateChild(BusinessResources.DataEntryTemplateGroup_Business, DataEntryTemplateGroup.Business, _webCategory);
            CreateDataEntryTemplateChild(BusinessResources.DataEntryTemplateGroup_Email,    DataEntryTemplateGroup.Email,    _webCategory);
            CreateDataEntryTemplateChild(BusinessResources.DataEntryTemplateGroup_Media,    DataEntryTemplateGroup.Media,    _webCategory);
            CreateDataEntryTemplateChild(BusinessResources.DataEntryTemplateGroup_Social,   DataEntryTemplateGroup.Social,   _webCategory);
            CreateDataEntryTemplateChild(BusinessResources.DataEntryTemplateGroup_Store,    DataEntryTemplateGroup.Store,    _webCategory);
        }

        private void CreateDataEntryTemplateChild(string displayName, DataEntryTemplateGroup group, TreeNode parent)
        {
            var node = new TreeNode(displayName);
            // Group nodes use image 0 rather than the Web image.
            node.ImageIndex = 0;
            node.ContentObject = new ConnectionItemView(group);
            parent.Children.Add(node);
        }

        // -- DataEntry info types ----------------------------------------
        private void LoadDataEntryTypes()
        {
            if (!CanLoadDataEntryTypes) return;

            // Each descriptor is handed to AddDataEntryBinding with its own name and the DataEntry
            // kind.
            foreach (var descriptor in DataEntryConnectionTypeService.Descriptors)
            {
                AddDataEntryBinding(descriptor, ItemTypeEnum.DataEntry, descriptor.Name);
            }
        }

        /// <summary>
        /// Adds one data entry binding for a descriptor, returning without adding anything when it
        /// is null, unsupported or excluded.
        /// </summary>
        private void AddDataEntryBinding(DataEntryConnectionTypeDescriptor descriptor, ItemTypeEnum itemType, string name)
        {
            if (descriptor == null) return;
            if (!SupportService.IsSupported(descriptor)) return;
            if (ConnectionManager.IsExcludedType(descriptor)) return;

            // Added only after all three checks pass, so every image here has exactly one binding.
            TypeImages.Images.Add(descriptor.GetLargeImage());

            var item = new ConnectionItemView(itemType);
            item.Name = name;
            Connection conn = ConnectionManager.CreateConnectionInstance(ConnectionType.DataEntry);
            // The descriptor's type and sub type are added to the ConnectionTypes collection of a
            // new DataEntry connection.
            conn.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(descriptor.ConnectionType, descriptor.SubType));
            item.Keywords = descriptor.Keywords;
            item.IsMisc = descriptor.IsMisc;
            item.IsGeneral = descriptor.IsGeneral;
            item.IsDeprecated = descriptor.IsDeprecated;
            item.IsExcludedFromFree = descriptor.IsExcludedFromFree;
            item.Connection = conn;

            var binding = new BindingNode(item.Name);
            binding.ContentObject = item;
            // Index of the image added at the start of this call.
            binding.ImageIndex = TypeImages.Images.Count - 1;
            _types.Add(binding);
        }

        // -- Document ----------------------------------------------------
        private void LoadDocumentTypes()
        {
            if (!CanLoadDocumentTypes) return;

            // Document types are loaded even for a child picker; IsFiltered hides them there.
            foreach (var descriptor in DocumentTypeService.Descriptors)
            {
                if (!SupportService.IsSupported(descriptor)) continue;
                if (ConnectionManager.IsExcludedType(descriptor)) continue;

                TypeImages.Images.Add(descriptor.GetLargeImage());

                var item = new ConnectionItemView(ItemTypeEnum.Document);
                item.Name = descriptor.Name;

                Connection conn = ConnectionManager.CreateConnectionInstance(ConnectionType.Document);
                // The document kind and sub type go on conn.Document of a Document connection.
                conn.Document.DocumentType = descriptor.ConnectionType;
                conn.Document.ConnectionSubType = descriptor.SubType;

                item.Connection = conn;
                item.Keywords = descriptor.Keywords;
                item.DefaultTemplateId = descriptor.TypeID;
                item.Suffix = UIResources.lblDocument;
                item.IsDeprecated = descriptor.IsDeprecated;
                item.IsExcludedFromFree = descriptor.IsExcludedFromFree;
                item.IsGeneral = descriptor.IsGeneral;
                item.IsMisc = descriptor.IsMisc;

                var binding = new BindingNode(item.Name);
                binding.ContentObject = item;
                binding.ImageIndex = TypeImages.Images.Count - 1;
                _types.Add(binding);
            }
        }

        // -- Group -------------------------------------------------------
        private void LoadGroupTypes()
        {
            if (!CanLoadGroupTypes) return;

            // Group descriptors come from GroupConnectionTypeManager; Load creates their category
            // only outside a child picker.
            foreach (var descriptor in GroupConnectionTypeManager.Descriptors)
            {
                if (!SupportService.IsSupported(descriptor)) continue;
                if (ConnectionManager.IsExcludedType(descriptor)) continue;

                TypeImages.Images.Add(descriptor.GetLargeImage());

                var item = new ConnectionItemView(ItemTypeEnum.Group);
                item.Name = descriptor.Name;

                Connection conn = ConnectionManager.CreateConnectionInstance(ConnectionType.Group);
                // Group kind and sub type are stored on conn.GroupDetails.
                conn.GroupDetails.GroupType = descriptor.ConnectionType;
                conn.GroupDetails.ConnectionSubType = descriptor.SubType;

                item.Connection = conn;
                item.Keywords = descriptor.Keywords;
                item.IsDeprecated = descriptor.IsDeprecated;
                item.IsExcludedFromFree = descriptor.IsExcludedFromFree;
                item.IsGeneral = descriptor.IsGeneral;
                item.IsMisc = descriptor.IsMisc;
                item.DefaultTemplateId = descriptor.TypeID;
                item.Suffix = UIResources.lblGroup;

                var binding = new BindingNode(item.Name);
                binding.ContentObject = item;
                binding.ImageIndex = TypeImages.Images.Count - 1;
                _types.Add(binding);
            }
        }

        // -- ScriptTool --------------------------------------------------
        private void LoadScriptToolTypes()
        {
            if (!CanLoadSessionScriptToolTypes) return;

            // Session tool descriptors become ScriptTool entries, one of the kinds a child picker
            // keeps.
            foreach (var descriptor in SessionToolTypeManager.Descriptors)
            {
                if (!SupportService.IsSupported(descriptor)) continue;
                if (ConnectionManager.IsExcludedType(descriptor)) continue;

                TypeImages.Images.Add(descriptor.GetLargeImage());

                var item = new ConnectionItemView(ItemTypeEnum.ScriptTool);
                item.Name = descriptor.Name;

                Connection conn = ConnectionManager.CreateConnectionInstance(ConnectionType.SessionTool);
                // The tool kind and sub type go on conn.Tools of a SessionTool connection.
                conn.Tools.ConnectionType = descriptor.ConnectionType;
                conn.Tools.ConnectionSubType = descriptor.SubType;

                item.Connection = conn;
                item.Keywords = descriptor.Keywords;
                item.IsDeprecated = descriptor.IsDeprecated;
                item.IsExcludedFromFree = descriptor.IsExcludedFromFree;
                item.IsGeneral = descriptor.IsGeneral;
                item.IsMisc = descriptor.IsMisc;
                item.DefaultTemplateId = descriptor.TypeID;
                item.Suffix = UIResources.gbMacroScriptTool;

                var binding = new BindingNode(item.Name);
                binding.ContentObject = item;
                binding.ImageIndex = TypeImages.Images.Count - 1;
                _types.Add(binding);
            }
        }

        // -- Sync --------------------------------------------------------
        private void LoadSyncTypes()
        {
            if (!CanLoadSyncTypes) return;

            // Sync types are loaded regardless of edition; on the free edition CanDisplay hides
            // every SyncConnection item.
            foreach (var descriptor in SyncTypeService.Descriptors)
            {
                if (!SupportService.IsSupported(descriptor)) continue;
                if (ConnectionManager.IsExcludedType(descriptor)) continue;

                TypeImages.Images.Add(descriptor.GetLargeImage());

                var item = new ConnectionItemView(ItemTypeEnum.SyncConnection);
                item.Name = descriptor.Name;

                Connection conn = ConnectionManager.CreateConnectionInstance(ConnectionType.Sync);
                // The sync kind and sub type go on conn.Sync of a Sync connection.
                conn.Sync.SyncType = descriptor.ConnectionType;
                conn.Sync.ConnectionSubType = descriptor.SubType;

                item.Connection = conn;
                item.Keywords = descriptor.Keywords;
                item.IsDeprecated = descriptor.IsDeprecated;
                item.IsExcludedFromFree = descriptor.IsExcludedFromFree;
                item.IsGeneral = descriptor.IsGeneral;
                item.IsMisc = descriptor.IsMisc;
                item.DefaultTemplateId = descriptor.TypeID;
                item.Suffix = UIResources.lblSynchronizer;

                var binding = new BindingNode(item.Name);
                binding.ContentObject = item;
                binding.ImageIndex = TypeImages.Images.Count - 1;
                _types.Add(binding);
            }
        }

        // -- Template ----------------------------------------------------
        private void LoadTemplates()
        {
            if (!CanLoadTemplates) return;

            // Existing template connections are listed directly instead of being built from
            // descriptors.
            foreach (var conn in TemplateManager.Templates)
            {
                // A child picker skips document, sync and group templates, matching the categories
                // Load leaves out for it.
                if (IsChild && (ConnectionDefinitionManager.IsDocumentType(conn) ||
                                ConnectionDefinitionManager.IsSyncType(conn) ||
                                ConnectionDefinitionManager.IsGroupType(conn)))
                    continue;

                // Only templates flagged for use when adding are offered.
                if (!conn.Template.UseInAdd) continue;

                // The display name comes from TemplateManager rather than from a field on the
                // connection.
                var template = TemplateManager.GetTemplateName(conn);

                // The image is taken from the template connection through ImageManager.
                TypeImages.Images.Add(ImageManager.GetLargeImage(conn));

                var item = new ConnectionItemView(ItemTypeEnum.ConnectionTemplate);
                item.Name = template;
                // The template's own connection object is assigned, not a new instance.
                item.Connection = conn;
                item.Suffix = UIResources.lblTemplate;

                var binding = new BindingNode(item.Name);
                binding.ContentObject = item;
                binding.ImageIndex = TypeImages.Images.Count - 1;
                _types.Add(binding);
            }
        }

        // -- VPN ---------------------------------------------------------
        private void LoadVPNTypes()
        {
            if (!CanLoadVPNTypes) return;

            // VPN descriptors pass four checks: embedded-only ones and those VPNService excludes
            // are dropped before the usual support and exclusion checks.
            foreach (var descriptor in VPNService.Descriptors)
            {
                if (descriptor.IsEmbeddedOnly) continue;
                if (VPNService.IsExcludedType(descriptor)) continue;
                if (!SupportService.IsSupported(descriptor)) continue;
                if (ConnectionManager.IsExcludedType(descriptor)) continue;

                TypeImages.Images.Add(descriptor.GetLargeImage());

                var item = new ConnectionItemView(ItemTypeEnum.VPN);
                item.Name = descriptor.Name;

                Connection conn = ConnectionManager.CreateConnectionInstance(ConnectionType.VPN);
                // VPN entries store an application and application sub type instead of a
                // connection type and sub type.
                conn.VPN.Application = descriptor.Application;
                conn.VPN.ApplicationSubType = descriptor.ApplicationSubType;

                item.Connection = conn;
                item.Keywords = descriptor.Keywords;
                item.DefaultTemplateId = descriptor.TypeID;
                item.Suffix = UIResources.lblVPN;
                // IsGeneral and IsMisc are not assigned for VPN entries, so they keep whatever
                // ConnectionItemView starts with, which is what the General and Miscellaneous
                // checks in CanDisplay see.
                item.IsDeprecated = descriptor.IsDeprecated;

                var binding = new BindingNode(item.Name);
                binding.ContentObject = item;
                // Index of the descriptor image added at the top of this iteration.
                binding.ImageIndex = TypeImages.Images.Count - 1;
                _types.Add(binding);
            }
        }
    }
}
