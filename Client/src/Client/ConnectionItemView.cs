using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client
{
    /// <summary>
    /// An item of the add-entry picker: a category (built from an item type, a session category or a
    /// web template group) or an entry type with the connection it creates. It is a BindingNode's content.
    /// </summary>
    public class ConnectionItemView : NSObject, IConnectionItemView
    {
        public ConnectionItemView(ItemTypeEnum itemType)
        {
            ItemType = itemType;
        }

        /// <summary>
        /// A session type or session category.
        /// </summary>
        public ConnectionItemView(ConnectionCategory connectionCategory) : this(ItemTypeEnum.ConnectionNormal)
        {
            ConnectionCategory = connectionCategory;
        }

        /// <summary>
        /// A web data entry template or template group.
        /// </summary>
        public ConnectionItemView(DataEntryTemplateGroup dataEntryTemplateGroup) : this(ItemTypeEnum.DataEntryTemplateWebPage)
        {
            DataEntryTemplateGroup = dataEntryTemplateGroup;
        }

        public Connection Connection { get; set; }

        public ConnectionCategory? ConnectionCategory { get; set; }

        public DataEntryTemplate DataEntryTemplate { get; set; }

        public DataEntryTemplateGroup? DataEntryTemplateGroup { get; set; }

        public string DefaultTemplateId { get; set; }

        /// <summary>
        /// The item is known by its name.
        /// </summary>
        public string Id => Name;

        public bool IsDeprecated { get; set; }

        public bool IsExcludedFromFree { get; set; }

        public bool IsGeneral { get; set; }

        public bool IsMisc { get; set; }

        public bool IsSubTemplate { get; set; }

        public ItemTypeEnum ItemType { get; set; }

        public string[] Keywords { get; set; }

        public string Name { get; set; }

        public string NameWithSuffix => string.IsNullOrEmpty(Suffix) ? Name : Name + " (" + Suffix + ")";

        public ConnectionSubTemplateDescriptor SubTemplateDescriptor { get; set; }

        public string SubTemplateId { get; set; }

        public string Suffix { get; set; }
    }
}
