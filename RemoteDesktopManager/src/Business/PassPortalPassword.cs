namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One password of a PassPortal client, as the server lists it; all IDs are kept as the server's text.
    /// </summary>
    public class PassPortalPassword
    {
        public PassPortalPassword(string id, string username, string description, string clientId, string clientName, string credentialName, string folderId)
        {
            this.Id = id;
            this.Username = username;
            this.Description = description;
            this.ClientId = clientId;
            this.ClientName = clientName;
            this.CredentialName = credentialName;
            this.FolderId = folderId;
        }

        public string ClientId { get; }
        public string ClientName { get; }
        public string CredentialName { get; }
        public string Description { get; }
        public string FolderId { get; }
        public string Id { get; }
        public string Username { get; }
    }
}
