namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An account of an IT Portal server; Username and Password are filled when its credentials are read.
    /// </summary>
    public class ITPortalCredential
    {
        public ITPortalCredential()
        {
        }

        public ITPortalCredential(string host, string accountID, string accountName, string companyName, string username, string password)
        {
            this.Host = host;
            this.AccountID = accountID;
            this.AccountName = accountName;
            this.CompanyName = companyName;
            this.Username = username;
            this.Password = password;
        }

        public string Host { get; set; }

        public string AccountID { get; set; }

        public string AccountName { get; set; }

        public string CompanyName { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
