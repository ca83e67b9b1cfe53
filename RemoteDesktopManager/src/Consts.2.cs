/*
 * Gathers constants shared across the program: file names, connection string templates filled by
 * position, default form sizes, screen resolution tables read in pairs, and default terminal
 * colours. None of it runs logic. The static readonly arrays are created once when the class is
 * first used, and readonly fixes only the array references, not their elements.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public static class Consts
    {
        /// <summary>
        /// The single placeholder takes the database file path, such as a file named by
        /// NEW_ACCESS_CONNECTION_FILE_NAME.
        /// </summary>
        public const string ACCESS_CONNECTION_STRING = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};";
        public const string CONNECTIONS_LOG_FILE_NAME = "Connections.log";
        public const string DEFAULT_EXPORT_DATA_SOURCE_FILE_NAME = "Datasource";
        public const string DEFAULT_GROUP_NAME = "(Default)";
        public const int DEFAULT_ITERATION_COUNT = 1000;
        public const string FORBIDDEN_PASSWORDS_FILE_NAME = "ForbiddenPasswords.pwd";
        public const string HTML_EXPORT_CONNECTIONS_DESCRIPTOR_ID = "{66079BB7-D174-4E0A-895B-CC9025F52975}";
        public const string IE_FILE_NAME = "iexplore.exe";
        public const string NEW_ACCESS_CONNECTION_FILE_NAME = "Connections.mdb";
        public const string NEW_SQLITE_CONNECTION_FILE_NAME = "Connections.db";
        public const string NEW_XML_CONNECTION_FILE_NAME = "Connections.xml";
        public const string NO_DEFAULT_PLAY_LIST_ID = "3177799C-4367-4EB7-8100-6C725091BD12";
        /// <summary>
        /// Holds the same value as NEW_XML_CONNECTION_FILE_NAME, so in a given directory both names
        /// point to the same file.
        /// </summary>
        public const string OLD_CONNECTION_FILE_NAME = "Connections.xml";
        public const string OVERRIDE_FILE_NAME = "Override.cfg";
        public const string PARAMETER_X = "Parameter #";
        public const string RDM_CREDENTIAL_COMMENT = "Added by Remote Desktop Manager";
        public const int SMALL_FORM_DEFAULT_HEIGHT = 266;
        public const int SMALL_FORM_DEFAULT_WIDTH = 292;
        /// <summary>
        /// Three placeholders in order: server, catalog, timeout; unlike the password variant
        /// below, no user or password is inserted.
        /// </summary>
        public const string SQL_AZURE_ACTIVE_DIRECTORY_INTEGRATED = @"Server={0};Initial Catalog={1};Authentication=Active Directory Integrated;Connect Timeout={2};";
         /// <summary>
         /// The two literals are joined at compile time, so this is still one constant with five
         /// placeholders: server, catalog, user, password, timeout.
         /// </summary>
         public const string SQL_AZURE_ACTIVE_DIRECTORY_PASSWORD = @"Server={0};Initial Catalog={1};User ID={2};Password={3};Authentication=Active Directory Password;" + 
                                                                  "Connect Timeout={4};";
        /// <summary>
        /// Four placeholders in order: server, database, user id, timeout. The argument order
        /// differs between these templates, so each formatting call must match its own template.
        /// </summary>
        public const string SQL_SERVER_CONNECTION_STRING = @"Server={0};Database={1};User id={2};Connect Timeout={3};";
        /// <summary>
        /// Timeout comes at {2} and the user ID after it at {3}, the reverse of the template above.
        /// </summary>
        public const string SQL_SERVER_CONNECTION_STRING_TRUSTED = @"Server={0};Database={1};Integrated Security=SSPI;Connect Timeout={2};User ID={3};";
        /// <summary>
        /// This and the OLE DB template below share one layout: server, database, user, password,
        /// timeout.
        /// </summary>
        public const string SQL_SERVER_NATIVE_CLIENT_CONNECTION_STRING = @"Provider=SQLNCLI;Server={0};Database={1};Uid={2}; Pwd={3};Connect Timeout={4};";
        public const string SQL_SERVER_OLE_DB_CONNECTION_STRING = @"Provider=SQLOLEDB;Server={0};Database={1};Uid={2}; Pwd={3};Connect Timeout={4};";
        /// <summary>
        /// Five placeholders: server, database, timeout, then user ID and password.
        /// </summary>
        public const string SQL_SERVER_OLE_DB_CONNECTION_STRING_TRUSTED = @"Provider=SQLOLEDB;Server={0};Database={1};Trusted_Connection=yes;Connect Timeout={2};User ID={3}; Password={4}";

        /// <summary>
        /// The Citrix tables pair by index, width[i] with height[i], so index 2 gives 640 by 480
        /// and index 19 gives 3840 by 2400. Both arrays hold 21 entries, with zeros at indexes 0, 1
        /// and 20.
        /// </summary>
        public static readonly int[] CITRIX_SCREEN_HEIGHT = { 0, 0, 480, 600, 768, 864, 800, 1024, 900, 1050, 1024, 1200, 1280, 1050, 1200, 1200, 1536, 2048, 2400, 2400, 0 };
        public static readonly int[] CITRIX_SCREEN_WIDTH = { 0, 0, 640, 800, 1024, 1152, 1280, 1280, 1440, 1400, 1600, 1600, 1600, 1680, 1900, 1920, 2048, 2560, 3200, 3840, 0 };

        /// <summary>
        /// The RDP tables repeat the first 20 Citrix entries and add two more zeros, for 23
        /// entries, so indexes 21 and 22 are valid here but past the end of the Citrix arrays.
        /// </summary>
        public static readonly int[] RDP_SCREEN_HEIGHT = { 0, 0, 480, 600, 768, 864, 800, 1024, 900, 1050, 1024, 1200, 1280, 1050, 1200, 1200, 1536, 2048, 2400, 2400, 0, 0, 0 };
        public static readonly int[] RDP_SCREEN_WIDTH = { 0, 0, 640, 800, 1024, 1152, 1280, 1280, 1440, 1400, 1600, 1600, 1600, 1680, 1900, 1920, 2048, 2560, 3200, 3840, 0, 0, 0 };    

        public static class Terminal
        {
            public const string DefaultFont = "Menlo";
        }

        /// <summary>
        /// A new terminal entry's colours, "#RRGGBB"; the bold ones are the bright versions.
        /// </summary>
        public static class SSH
        {
            public const string DefaultForegroundColor = "#BBBBBB";
            public const string DefaultBoldForegroundColor = "#FFFFFF";
            public const string DefaultBackgroundColor = "#000000";
            public const string DefaultBoldBackgroundColor = "#555555";
            public const string DefaultCursorColor = "#00FF00";
            public const string DefaultANSIRedColor = "#BB0000";
            public const string DefaultANSIBoldRedColor = "#FF5555";
            public const string DefaultANSIGreenColor = "#00BB00";
            public const string DefaultANSIBoldGreenColor = "#55FF55";
            public const string DefaultANSIYellowColor = "#BBBB00";
            public const string DefaultANSIBoldYellowColor = "#FFFF55";
            public const string DefaultANSIBlueColor = "#0000BB";
            public const string DefaultANSIBoldBlueColor = "#5555FF";
            public const string DefaultANSIMagentaColor = "#BB00BB";
            public const string DefaultANSIBoldMagentaColor = "#FF55FF";
            public const string DefaultANSICyanColor = "#00BBBB";
            public const string DefaultANSIBoldCyanColor = "#55FFFF";
        }
    }
}
