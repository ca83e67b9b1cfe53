namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A Hudu company as HuduManager lists it (parent company ID, when any).</summary>
    public class HuduCompany
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string ParentID { get; set; }
    }

    /// <summary>A Hudu asset password: listed with its name, company and ID; GetPassword fills the user name and password.</summary>
    public class HuduCredential
    {
        public HuduCredential()
        {
        }

        public HuduCredential(string name, string username, string password, string companyID, string id)
        {
            Name = name;
            Username = username;
            Password = password;
            CompanyID = companyID;
            ID = id;
        }

        public string CompanyID { get; set; }

        public string ID { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }

        public string Username { get; set; }
    }
}
