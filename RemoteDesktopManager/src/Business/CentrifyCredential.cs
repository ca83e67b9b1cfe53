namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A Centrify account as the selection list shows it; CentrifyManager fetches its password by Id.
    /// </summary>
    public class CentrifyCredential
    {
        public CentrifyCredential(string id, string username, string name)
        {
            Id = id;
            Username = username;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }

        public string Username { get; }
    }
}
