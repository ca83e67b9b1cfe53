using Foundation;

namespace Client
{
    /// <summary>
    /// A Password Manager Pro resource, the folder node of its accounts in the picker's tree: the node's tag, read
    /// through the "Name", "ImageIndex" and "sortOrder" keys.
    /// </summary>
    public class PMProResourceInfo : NSObject
    {
        public PMProResourceInfo(string resourcesID, string resourcesName)
        {
            ResourcesID = resourcesID;
            ResourcesName = resourcesName;
        }

        public string ResourcesID { get; }

        public string ResourcesName { get; }

        [Export("Name")]
        public string Name => ResourcesName;

        /// <summary>0, the folder image of PMProServerTreeViewModel's image list.</summary>
        [Export("ImageIndex")]
        public int ImageIndex => 0;

        [Export("sortOrder")]
        public string SortOrder => ResourcesName;
    }
}
