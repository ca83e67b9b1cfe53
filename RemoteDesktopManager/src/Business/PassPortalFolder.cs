/*
 * Folder record holding an id, a parent id, a name and a client id, all as strings and all set by
 * the constructor.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class PassPortalFolder
    {
        public PassPortalFolder(string id, string parentId, string name, string clientId)
        {
            this.Id = id;
            this.ParentId = parentId;
            this.Name = name;
            this.ClientId = clientId;
        }

        public string ClientId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string ParentId { get; set; }

        /// <summary>
        /// Text display of a folder, such as in a list control or string formatting, shows its
        /// Name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
