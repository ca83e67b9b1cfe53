namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A password of an IT Glue organization; Username and Password are filled when it is read.
    /// </summary>
    public class ITGlueCredential
    {
        public ITGlueCredential(string name, string username, string password, string organizationName, string id)
        {
            this.Name = name;
            this.Username = username;
            this.Password = password;
            this.OrganizationName = organizationName;
            this.ID = id;
        }

        public string ID { get; set; }

        public string Name { get; set; }

        public string OrganizationName { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
