/*
 * Gathers the application's fixed settings: file names it reads or creates, composite-format
 * connection-string templates for Access, SQL Server and Azure SQL, a few default sizes and
 * identifiers, and lookup tables of screen dimensions for two session types. Everything is const
 * except the arrays, which are static readonly, so any caller can still change their elements at
 * run time.
 */
namespace Daldevel.RemoteDesktopManager
{
    public static class Consts
    {
        /// <summary>
        /// {0} takes the database file path; Jet 4.0 is a 32-bit OLE DB provider, so this string
        /// only opens in a 32-bit process.
        /// </summary>
        public const string ACCESS_CONNECTION_STRING = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};";
        public const string CONNECTIONS_LOG_FILE_NAME = "Connections.log";
        public const string DEFAULT_EXPORT_DATA_SOURCE_FILE_NAME = "Datasource";
        public const string DEFAULT_GROUP_NAME = "(Default)";
        public const int DEFAULT_ITERATION_COUNT = 1000;
        public const string FORBIDDEN_PASSWORDS_FILE_NAME = "ForbiddenPasswords.pwd";

        public const string HTML_EXPORT_CONNECTIONS_DESCRIPTOR_ID = "{66079BB7-D174-4E0A-895B-CC9025F52975}";
        public const string IE_FILE_NAME = "iexplore.exe";
        public const string NEW_ACCESS_CONNECTION_FILE_NAME = "Connections.mdb";
        public const string NEW_SQLITE_CONNECTION_FILE_NAME = "Connections.db";
        /// <summary>
        /// Same value as OLD_CONNECTION_FILE_NAME below, so the two cannot be told apart by file
        /// name alone.
        /// </summary>
        public const string NEW_XML_CONNECTION_FILE_NAME = "Connections.xml";
        public const string NO_DEFAULT_PLAY_LIST_ID = "3177799C-4367-4EB7-8100-6C725091BD12";
        public const string OLD_CONNECTION_FILE_NAME = "Connections.xml";

        public const string OVERRIDE_FILE_NAME = "Override.cfg";
        public const string PARAMETER_X = "Parameter #";
        public const string RDM_CREDENTIAL_COMMENT = "Added by Remote Desktop Manager";
        public const int SMALL_FORM_DEFAULT_HEIGHT = 266;
        public const int SMALL_FORM_DEFAULT_WIDTH = 292;
        /// <summary>
        /// Placeholder order differs between templates: this integrated form puts the timeout at
        /// {2}, the password form below at {4}, so arguments must follow each template's own order.
        /// </summary>
        public const string SQL_AZURE_ACTIVE_DIRECTORY_INTEGRATED = "Server={0};Initial Catalog={1};Authentication=Active Directory Integrated;Connect Timeout={2};";
        public const string SQL_AZURE_ACTIVE_DIRECTORY_PASSWORD = "Server={0};Initial Catalog={1};User ID={2};Password={3};Authentication=Active Directory Password;Connect Timeout={4};";
        /// <summary>
        /// This template has no password field, unlike the OLE DB and Native Client forms, which
        /// take the password at {3}.
        /// </summary>
        public const string SQL_SERVER_CONNECTION_STRING = "Server={0};Database={1};User id={2};Connect Timeout={3};";
        public const string SQL_SERVER_CONNECTION_STRING_TRUSTED = "Server={0};Database={1};Integrated Security=SSPI;Connect Timeout={2};User ID={3};";
        public const string SQL_SERVER_NATIVE_CLIENT_CONNECTION_STRING = "Provider=SQLNCLI;Server={0};Database={1};Uid={2}; Pwd={3};Connect Timeout={4};";
        public const string SQL_SERVER_OLE_DB_CONNECTION_STRING = "Provider=SQLOLEDB;Server={0};Database={1};Uid={2}; Pwd={3};Connect Timeout={4};";
        /// <summary>
        /// Takes five arguments in the order server, database, timeout, user, password, with the
        /// timeout ahead of the credentials, unlike the non-trusted OLE DB form.
        /// </summary>
        public const string SQL_SERVER_OLE_DB_CONNECTION_STRING_TRUSTED = "Provider=SQLOLEDB;Server={0};Database={1};Trusted_Connection=yes;Connect Timeout={2};User ID={3}; Password={4}";

        /// <summary>
        /// Width and height arrays are read in pairs by the same index: index 2 gives 640 by 480,
        /// and index 15 gives 1920 by 1200. Indexes 0 and 1 and the last entry hold 0 instead of a
        /// size.
        /// </summary>
        public static readonly int[] CITRIX_SCREEN_HEIGHT = { 0, 0, 480, 600, 768, 864, 800, 1024, 900, 1050, 1024, 1200, 1280, 1050, 1200, 1200, 1536, 2048, 2400, 2400, 0 };
        public static readonly int[] CITRIX_SCREEN_WIDTH = { 0, 0, 640, 800, 1024, 1152, 1280, 1280, 1440, 1400, 1600, 1600, 1600, 1680, 1900, 1920, 2048, 2560, 3200, 3840, 0 };
        /// <summary>
        /// Same values as the pair above for indexes 0 to 20, plus two more zero entries, 23 in
        /// all; each width array must stay aligned with its height array.
        /// </summary>
        public static readonly int[] RDP_SCREEN_HEIGHT = { 0, 0, 480, 600, 768, 864, 800, 1024, 900, 1050, 1024, 1200, 1280, 1050, 1200, 1200, 1536, 2048, 2400, 2400, 0, 0, 0 };
        public static readonly int[] RDP_SCREEN_WIDTH = { 0, 0, 640, 800, 1024, 1152, 1280, 1280, 1440, 1400, 1600, 1600, 1600, 1680, 1900, 1920, 2048, 2560, 3200, 3840, 0, 0, 0 };
    }
}
