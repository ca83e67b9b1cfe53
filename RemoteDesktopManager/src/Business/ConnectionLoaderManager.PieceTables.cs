using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        // The name tables the table pieces fill and their readers look names up in (declared by no piece).
        // GroupProperties
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c403346bf425efec89a78f88871df28d8 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c755d4643bca070bd0f6120db4029d9dd = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cb0ab7f72c7c2b3ee0a6d86a1309ae22f = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cc5451eaddabc43538aa4a93f705daacf = new Dictionary<string, ConnectionLoaderPropertyType>();
        // FirstHash
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> _FirstHash = new Dictionary<string, ConnectionLoaderPropertyType>();
        // ConnectionPropertyTypes
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c910f8efe25d8a3a1043f0d4a2ff486b5 = new Dictionary<string, ConnectionLoaderPropertyType>();
        // ExcelTypes
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> excelPropertyType = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> excelTunnelsPropertyType = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> excelConnectionTypePropertyType = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> excelConnectionTypeMetaInformationType = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> excelCredentialsType = new Dictionary<string, ConnectionLoaderPropertyType>();
        // KnownTypes
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c6237914029f233706b08844ccb457338 = new Dictionary<string, ConnectionLoaderPropertyType>();
        // MigrationProperties
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c59c7a6b656043cf5d3db753f5eb26cf2 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c38d7f98d6852f3b3df13b07cf8c9cd0e = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c01208aec3123d7d7eaa590ced4c54ebd = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c93ef5f2a798a4af2ed77b694dd661be8 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cb8c055da68a4e5c7264d4d94c7aa648b = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cd014e8383f070459d3bada399da10ef0 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> ceeae4f63e30838863664dff297d36adf = new Dictionary<string, ConnectionLoaderPropertyType>();
        // SettingsTypes
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c44f31a7d298ea300d42b8daae98eb349 = new Dictionary<string, ConnectionLoaderPropertyType>();
        // AllProperties
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> _allProperties = new Dictionary<string, ConnectionLoaderPropertyType>();
        // DisplayToKeyboard
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c445e8d24a49144b95b3f52d1ecaba08a = new Dictionary<string, ConnectionLoaderPropertyType>();
        // SupportedProperties
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c4ea85051f66305ea59e653ccde89d5da = new Dictionary<string, ConnectionLoaderPropertyType>();

        /// <summary>
        /// The table pieces' fillers, run by the static constructor once the tables exist.
        /// </summary>
        private static void InitializePieceTables()
        {
            InitializeGroupProperties();
            InitializeLogownProperties();
            InitializeEntryProperties();
            InitializeCredentialProperties();
            InitializeHvSecureProperties();
            InitFirstHash();
            AddConnectionPropertyTypes();
            InitializeExcelPropertyType();
            InitializeExcelTunnelsPropertyType();
            InitializeExcelConnectionTypePropertyType();
            InitializeExcelConnectionTypeMetaInformationType();
            InitializeExcelCredentialsType();
            RegisterKnownTypes();
            InitializeTelnetConnectionMigrationProperties();
            InitializeRdpConnectionMigrationProperties();
            InitializeRawHostConnectionMigrationProperties();
            InitializeMicrosoftRdpHostMigrationProperties();
            InitializeMicrosoftRdpConnectionMigrationProperties();
            InitializeArdConnectionMigrationProperties();
            InitializeRawConnectionMigrationProperties();
            InitializeSettingsPropertyTypes();
            InitializeAllProperties();
            RegisterDisplayToKeyboardPropertyTypes();
            RegisterSupportedProperties();
        }
    }
}
