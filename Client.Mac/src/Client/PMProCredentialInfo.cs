using Foundation;

namespace Client
{
    /// <summary>
    /// One account of a Password Manager Pro resource, as the picker's tree shows it: the node's tag, read through
    /// the "Name", "ImageIndex" and "sortOrder" keys.
    /// </summary>
    public class PMProCredentialInfo : NSObject
    {
        public PMProCredentialInfo(string resourcesID, string resourcesName, string accountID, string accountName)
        {
            ResourcesID = resourcesID;
            ResourcesName = resourcesName;
            AccountID = accountID;
            AccountName = accountName;
        }

        public string AccountID { get; }

        public string AccountName { get; }

        public string ResourcesID { get; }

        public string ResourcesName { get; }

        [Export("Name")]
        public string Name => AccountName;

        /// <summary>1, the credential image of PMProServerTreeViewModel's image list.</summary>
        [Export("ImageIndex")]
        public int ImageIndex => 1;

        [Export("sortOrder")]
        public string SortOrder => AccountName;
    }
}
