namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>What the server's data request asks for: the cached connection list's ID, the data version held and the vault.</summary>
    public class DataOptionsEntity
    {
        public string ConnectionCacheID { get; set; }

        public byte[] Version { get; set; }

        public string RepositoryID { get; set; }
    }
}
