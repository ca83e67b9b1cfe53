namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// The names of the template sources an entry can be created from (the tabs' identifiers: the data source's
    /// templates and the local ones); as in Resources, a name's value is its own name.
    /// </summary>
    public static class ConnectionCreationExtendedResources
    {
        public static string File_Database => nameof(File_Database);
        public static string File_Local => nameof(File_Local);
    }
}
