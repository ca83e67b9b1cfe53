namespace Core.Data
{
    /// <summary>
    /// Column names of the tables the views build from entries.
    /// </summary>
    public static class SqlTable
    {
        public static class Connections
        {
            public const string ID = "ID";
        }
    }
}
