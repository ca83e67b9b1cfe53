using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        // The names and kinds the jump host, jump command and Jump Desktop readers (JumpReaders) handle (each name as its reader matches it).
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cfbeb6aff384ea6e9b6ffcd520c9daa38 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "FilterIsJumpHost", ConnectionLoaderPropertyType.Bool },
            { "JumpType", ConnectionLoaderPropertyType.Enum },
            { "ConnectionID", ConnectionLoaderPropertyType.Guid },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> ca016df94e978b89f0b55d51d4e065762 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "ID", ConnectionLoaderPropertyType.Guid },
            { "DataSourceID", ConnectionLoaderPropertyType.String },
            { "LocalDateTimeUtc", ConnectionLoaderPropertyType.NullableDateTime },
            { "ServerDateTimeUtc", ConnectionLoaderPropertyType.NullableDateTime },
            { "ParentConnection", ConnectionLoaderPropertyType.Complex },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> ce34a31b1782f378e7dc986f1aa5dc130 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "Console", ConnectionLoaderPropertyType.Bool },
            { "Protocol", ConnectionLoaderPropertyType.Enum },
            { "Depth", ConnectionLoaderPropertyType.Enum },
            { "Port", ConnectionLoaderPropertyType.Int },
            { "Width", ConnectionLoaderPropertyType.Int },
            { "Height", ConnectionLoaderPropertyType.Int },
            { "Host", ConnectionLoaderPropertyType.String },
            { "SafePassword", ConnectionLoaderPropertyType.String },
            { "Username", ConnectionLoaderPropertyType.String },
            { "Domain", ConnectionLoaderPropertyType.String },
        };
    }
}
