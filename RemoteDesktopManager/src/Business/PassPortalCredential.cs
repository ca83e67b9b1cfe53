/*
 * Credential id and name pair, both given to the only constructor and settable later.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class PassPortalCredential
    {
        public PassPortalCredential(string id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        public string Id { get; set; }
        public string Name { get; set; }
    }
}
