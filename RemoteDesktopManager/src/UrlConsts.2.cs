/*
 * Collects the web addresses the program opens or requests: home, account and store pages, help
 * and knowledge base pages, and download and update locations. All are compile-time constants
 * except DALDEVEL_STORE, a read-only static property. Several values appear under two names, so
 * changing a target means updating each copy.
 */
namespace Daldevel.RemoteDesktopManager
{
    public static class UrlConsts
    {
        /// <summary>
        /// Same value as HELP_AZURE_APP_SETTINGS below; TLS_OPTION_HELP and
        /// CONTAINED_DATABASE_USER_HELP likewise have HELP_-prefixed twins with identical values.
        /// </summary>
        public const string AZURE_APP_SETTINGS_HELP = "https://api.vendor.example/redirection/8aeef957-e3ec-47fc-8c3a-fa305865cb7a";
        /// <summary>
        /// The standard browser address that loads an empty page.
        /// </summary>
        public const string BLANK = "about:blank";
        public const string CLOUD_HOME = "https://cloud.vendor.example";
        public const string CLOUD_SERVICES_ONLINE_BACKUP = "https://helpcloud.vendor.example/onlinebackup_introduction.htm";
        public const string CONTAINED_DATABASE_USER_HELP = "https://docs.microsoft.com/en-us/sql/relational-databases/security/contained-database-users-making-your-database-portable";
        public const string DALDEVEL_ACCOUNT = "https://portal.vendor.example/profile";
        public const string DALDEVEL_BLOG = "https://blog.vendor.example";
        public const string DALDEVEL_CREATE_ACCOUNT = "https://login.vendor.example/op/register";
        public const string DALDEVEL_FORUM = "https://forum.vendor.example";
        public const string DALDEVEL_HOME = "https://vendor.example";
        public const string DALDEVEL_KNOWLEDGE_BASE = "https://api.vendor.example/redirection/23b575d0-d12d-4e7e-806a-0a6a3f252696";
        public const string DALDEVEL_LOGIN = "https://login.vendor.example";
        /// <summary>
        /// An expression-bodied property rather than a const: it returns the same literal on every
        /// read but cannot appear where a constant is required, such as attribute arguments, case
        /// labels or optional parameter defaults.
        /// </summary>
        public static string DALDEVEL_STORE => "https://store.vendor.example";
        /// <summary>
        /// Ends with a slash, unlike DALDEVEL_HOME or CLOUD_HOME. With System.Uri, a relative path
        /// resolved against a base ending in a slash is appended, while without the slash the last
        /// segment is replaced.
        /// </summary>
        public const string DALDEVEL_PORTAL = "https://portal.vendor.example/";
        /// <summary>
        /// The production and staging addresses of one service differ only in host name.
        /// </summary>
        public const string DALDEVEL_SEND_PROD = "https://send.vendor.example/";
        public const string DALDEVEL_SEND_STAGING = "https://send-staging.vendor.example/";
        public const string DPS_HOME = "https://server.vendor.example";
        /// <summary>
        /// Follows the same trailing-slash rule as DALDEVEL_PORTAL, as do DWL_HOME and HUB_HOME.
        /// </summary>
        public const string BRAROVAN_HOME = "https://vendor.example/server/";
        public const string DWL_HOME = "https://vendor.example/web-login/";
        /// <summary>
        /// Holds a web page address, not a file name.
        /// </summary>
        public const string EXTERNAL_ADDON_FILENAME = "https://www.vendor.example/productInfo.htm";
        /// <summary>
        /// Same value as KB_AUTO_TYPING_MACRO, so the help and knowledge base names open the same
        /// page.
        /// </summary>
        public const string HELP_AUTO_TYPING_MACRO = "https://api.vendor.example/redirection/c8547dce-790f-4d8b-899d-11422cf4c68e";
        public const string HELP_IMPORT_CSV = "https://api.vendor.example/redirection/927a4481-3513-42dd-b665-f4909bcae740";
        public const string HELP_SQLITE_SUPPORT = "https://api.vendor.example/redirection/99b011f0-275f-4c08-a01b-890408641a50";
        public const string HUB_HOME = "https://vendor.example/password-hub/";
        public const string KB_ALGORITHM_SUPPORT = "https://api.vendor.example/redirection/176c987f-5624-471d-806d-8853d5cf0701";
        public const string KB_AUTO_TYPING_MACRO = "https://api.vendor.example/redirection/c8547dce-790f-4d8b-899d-11422cf4c68e";
        public const string KB_BEYONDTRUST_INVALID_LICENSE = "https://api.vendor.example/redirection/e08f6c83-9825-4e5e-90b8-8975511f093e";
        public const string KB_CHROME_BROWSER_EXTENSION = "https://api.vendor.example/redirection/e96f8b59-d19f-49ea-b95c-5aa5732511a6";
        public const string KB_CONFIGURE_SSL = "https://api.vendor.example/redirection/67e15cc2-0f73-4766-97e3-1447d1c28434";
        /// <summary>
        /// This and KB_MIGRATE_GOOGLE_DRIVE_DATASOURCE use a separate redirection host with a
        /// readable path instead of an identifier.
        /// </summary>
        public const string KB_CYBERARK_DATASOURCE_INITIAL_CONFIG = "https://redirection.vendor.example/cyberark-data-source-first-connection";
        public const string KB_CYBERARK_INVALID_LICENSE = "https://api.vendor.example/redirection/baed4c79-ac9c-4e8f-a4a7-66c8e1a1d58d";
        public const string KB_DELINEA_INVALID_LICENSE = "https://api.vendor.example/redirection/389c9751-0e14-490a-ad71-d6d7f4607a64";
        public const string KB_FIREFOX_BROWSER_EXTENSION = "https://api.vendor.example/redirection/dc44d5a6-8d53-4e38-9025-e569af2c2259";
        public const string KB_LINKED_ACCOUNT = "https://api.vendor.example/redirection/329108ff-8900-4e7b-83ce-d2c6e8150059";
        public const string KB_MIGRATE_GOOGLE_DRIVE_DATASOURCE = "https://redirection.vendor.example/access-rdm-entry-without-chrome-integration";
        public const string KB_OPERA_BROWSER_EXTENSION = "https://api.vendor.example/redirection/46a83559-bb88-4f8a-a8d1-bc455e0e9b0a";
        public const string KEEPASS_INSTALLATION_INFORMATION = "https://api.vendor.example/redirection/9c2a5ea0-8856-4c69-96d4-26c5254cfe09";
        public const string LOGMEIN_INFORMATION = "https://api.vendor.example/redirection/11053038-9070-4db3-a3bd-f2e3303d5b6d";
        public const string RDM_WHATS_NEW = "https://vendor.example/remote-desktop-manager/release-notes";
        public const string TELNET_FEATURE = "https://api.vendor.example/redirection/cd008f77-4c6a-41bf-a89f-570a2269c6ff";
        public const string TLS_OPTION_HELP = "https://api.vendor.example/redirection/ab146cb2-b612-4f72-9b89-8c02757aafb0";
        /// <summary>
        /// Spelled "Redirection" with a capital R, as are the RDM_ entries below, unlike most
        /// entries above; code comparing these addresses as plain strings must allow for that.
        /// </summary>
        public const string TRANSLATION_MANAGER = "https://api.vendor.example/Redirection/21af5f2e-9d3a-40e2-a2ce-3643ff289a30";
        public const string UPDATE_REPOSITORY = "https://vendor.example/products.htm";
        /// <summary>
        /// Points at an XML resource rather than an HTML page.
        /// </summary>
        public const string USER_FEEDBACK = "https://vendor.example/api/user-feedback.xml";

        /// <summary>
        /// These three repeat earlier values under HELP_-first names; each pair must be changed
        /// together for both names to keep opening the same page.
        /// </summary>
        public const string HELP_AZURE_APP_SETTINGS = "https://api.vendor.example/redirection/8aeef957-e3ec-47fc-8c3a-fa305865cb7a";
        public const string HELP_CONTAINED_DATABASE_USER = "https://docs.microsoft.com/en-us/sql/relational-databases/security/contained-database-users-making-your-database-portable";
        public const string HELP_TLS_OPTION = "https://api.vendor.example/redirection/ab146cb2-b612-4f72-9b89-8c02757aafb0";

        /// <summary>
        /// Download, free download, home and trial each resolve through a redirection identifier on
        /// the same host.
        /// </summary>
        public const string RDM_DOWNLOAD = "https://api.vendor.example/Redirection/a951b346-8726-4548-8a46-7f9845f10320";
        public const string RDM_DOWNLOAD_FREE = "https://api.vendor.example/Redirection/924af28f-0e2d-41b1-b1f5-66772c40cc0c";
        public const string RDM_HOME = "https://api.vendor.example/Redirection/8a4b792e-ddf8-4678-9c79-a000b7bfeae4";
        public const string RDM_TRIAL = "https://api.vendor.example/Redirection/13705789-4e3f-43f3-9d0d-5c2faa574189";
        /// <summary>
        /// Same path as UPDATE_REPOSITORY but with the http scheme. It holds no placeholders, so
        /// formatting it returns the value unchanged.
        /// </summary>
        public const string UPDATE_FEED_URL_FORMAT = "http://vendor.example/products.htm";
    }
}
