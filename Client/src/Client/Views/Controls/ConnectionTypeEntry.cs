/*
 * Describes one selectable item kind in a flow-box list. Each constructor records a universal
 * category and at most one specific category, and fixes the matching ItemType. The category
 * properties are get-only, so that choice cannot change after construction. Id, Tag and
 * IsDeprecated read or rewrite the Name and Description inherited from BaseFlowBoxListItem, while
 * the other properties are plain settable data.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Interfaces;

namespace Client.Views.Controls
{
    public class ConnectionTypeEntry : BaseFlowBoxListItem
    {
        /// <summary>
        /// Backing value for IsDeprecated, kept by hand because its setter also rewrites Name.
        /// </summary>
        private bool isDeprecated;

        /// <summary>
        /// Each typed constructor sets UniversalCategory, its own category property and the
        /// matching ItemType; for example, a ConnectionCategory gives ItemTypeEnum.Connection. The
        /// other category properties stay null.
        /// </summary>
        public ConnectionTypeEntry(ConnectionCategory connectionCategory, ConnectionUniversalCategory universalCategory)
        {
            this.UniversalCategory = universalCategory;
            this.ConnectionCategory = connectionCategory;
            this.ItemType = ItemTypeEnum.Connection;
        }

        public ConnectionTypeEntry(CredentialCategory credentialCategory, ConnectionUniversalCategory universalCategory)
        {
            this.UniversalCategory = universalCategory;
            this.CredentialCategory = credentialCategory;
            this.ItemType = ItemTypeEnum.Credential;
        }

        public ConnectionTypeEntry(DataEntryCategory dataEntryCategory, ConnectionUniversalCategory universalCategory)
        {
            this.UniversalCategory = universalCategory;
            this.DataEntryCategory = dataEntryCategory;
            this.ItemType = ItemTypeEnum.DataEntry;
        }

        public ConnectionTypeEntry(DocumentTypeCategory documentCategory, ConnectionUniversalCategory universalCategory)
        {
            this.UniversalCategory = universalCategory;
            this.DocumentTypeCategory = documentCategory;
            this.ItemType = ItemTypeEnum.Document;
        }

        public ConnectionTypeEntry(GroupCategory groupCategory, ConnectionUniversalCategory universalCategory)
        {
            this.UniversalCategory = universalCategory;
            this.GroupCategory = groupCategory;
            this.ItemType = ItemTypeEnum.Group;
        }

        public ConnectionTypeEntry(MacroScriptToolCategory macroScriptToolCategory, ConnectionUniversalCategory universalCategory)
        {
            this.UniversalCategory = universalCategory;
            this.MacroScriptToolCategory = macroScriptToolCategory;
            this.ItemType = ItemTypeEnum.Macro;
        }

        public ConnectionTypeEntry(VPNTypeCategory vpnCategory, ConnectionUniversalCategory universalCategory)
        {
            this.UniversalCategory = universalCategory;
            this.VPNCategory = vpnCategory;
            this.ItemType = ItemTypeEnum.VPN;
        }

        /// <summary>
        /// Sets no specific category, so every category property except UniversalCategory stays
        /// null. UniversalCategory defaults to Undefined rather than null.
        /// </summary>
        public ConnectionTypeEntry(ItemTypeEnum itemType, ConnectionUniversalCategory universalCategory = ConnectionUniversalCategory.Undefined)
        {
            this.UniversalCategory = universalCategory;
            this.ItemType = itemType;
        }

        public Connection Connection { get; set; }
        /// <summary>
        /// Nullable in type, but every constructor assigns it, so an instance built here never
        /// holds null.
        /// </summary>
        public ConnectionUniversalCategory? UniversalCategory { get; }
        public ConnectionCategory? ConnectionCategory { get; }
        public CredentialCategory? CredentialCategory { get; }
        public DataEntryCategory? DataEntryCategory { get; }
        public string DefaultTemplateId { get; set; }
        public DocumentTypeCategory? DocumentTypeCategory { get; }
        public GroupCategory? GroupCategory { get; }
        /// <summary>
        /// Id is Name itself, so it changes whenever Name changes, including when IsDeprecated adds
        /// its suffix.
        /// </summary>
        public string Id => this.Name;
        public bool IsAddOn { get; set; }

        public bool IsDeprecated
        {
            get { return this.isDeprecated; }
            set
            {
                this.isDeprecated = value;
                // Setting true appends a space and the bracketed deprecated label to the current
                // Name, so "RDP" becomes "RDP [label]". Setting false leaves Name untouched, and a
                // Name assigned later replaces the suffix, so Name must be set first.
                this.Name = value ? this.Name + " [" + UIResources.lblDeprecated + "]" : this.Name;
            }
        }

        public bool IsExcludedFromFree { get; set; }
        /// <summary>
        /// IsGeneral and IsMisc test the same value against different members, so at most one of
        /// them is true, and both are false for Undefined.
        /// </summary>
        public bool IsGeneral => this.UniversalCategory == ConnectionUniversalCategory.General;
        public bool IsMisc => this.UniversalCategory == ConnectionUniversalCategory.Misc;
        public bool IsSubTemplate { get; set; }
        public ItemTypeEnum ItemType { get; }
        public string[] Keywords { get; set; }
        public MacroScriptToolCategory? MacroScriptToolCategory { get; }

        /// <summary>
        /// Alias that stores into the inherited Description, so setting either one changes both.
        /// </summary>
        public string Tag
        {
            get { return this.Description; }
            set { this.Description = value; }
        }

        public ConnectionSubTemplateDescriptor SubTemplateDescriptor { get; set; }
        public string SubTemplateId { get; set; }
        public string Suffix { get; set; }
        public VPNTypeCategory? VPNCategory { get; }
    }
}
