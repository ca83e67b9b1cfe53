/*
 * Holds a smart folder's search criteria: name text, tags, whether all tags are required, and
 * whether sub-connections are shown. Built from a connection, it copies those four values from the
 * connection's SmartFolder settings. A null connection keeps the defaults: empty name and tags,
 * sub-connections shown, and not all tags required.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class SmartFolderSearch
    {
        public string NameToSearch { get; set; } = string.Empty;
        public bool ShowSubConnections { get; set; } = true;
        public string TagsToSearch { get; set; } = string.Empty;

        public SmartFolderSearch()
        {
        }

        public SmartFolderSearch(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            this.NameToSearch = connection.SmartFolder.NameToSearch;
            this.RequireAllTags = connection.SmartFolder.RequireAllTags;
            this.ShowSubConnections = connection.SmartFolder.ShowSubConnections;
            this.TagsToSearch = connection.SmartFolder.TagsToSearch;
        }

        public bool RequireAllTags { get; set; }
    }
}
