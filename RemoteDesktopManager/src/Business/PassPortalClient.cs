/*
 * Client id and name pair, both given to the only constructor and settable later.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class PassPortalClient
    {
        public PassPortalClient(string id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        public string Name { get; set; }
        public string Id { get; set; }
    }
}
