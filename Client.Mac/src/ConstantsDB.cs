namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Column names of the tables that list entries: the row's key and the values its columns bind to.
    /// </summary>
    public static class ConstantsDB
    {
        public const string PK = "id";
        public const string Name_Image = "image";
        public const string Name_Name = "name";
        public const string Name_LastLogon = "lastLogon";
        public const string Name_Vault = "repositoryName";
    }
}
