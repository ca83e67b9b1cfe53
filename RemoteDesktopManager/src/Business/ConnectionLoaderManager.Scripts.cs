using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        // The names and kinds the PowerShell, proxy server and proxy tunnel readers (PowerShellReaders) handle (each name as its reader matches it).
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cbcc58e4075781b681913cafad2a621f2 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "Debug", ConnectionLoaderPropertyType.Bool },
            { "IsEmbeddedScript", ConnectionLoaderPropertyType.Bool },
            { "LoadRDMCmdLet", ConnectionLoaderPropertyType.Bool },
            { "NoExit", ConnectionLoaderPropertyType.Bool },
            { "NoLogo", ConnectionLoaderPropertyType.Bool },
            { "NonInteractive", ConnectionLoaderPropertyType.Bool },
            { "NoProfile", ConnectionLoaderPropertyType.Bool },
            { "ResizeWindow", ConnectionLoaderPropertyType.Bool },
            { "Run64BitsMode", ConnectionLoaderPropertyType.Bool },
            { "RunAsAdministrator", ConnectionLoaderPropertyType.Bool },
            { "RunAsDifferentUser", ConnectionLoaderPropertyType.Bool },
            { "Sta", ConnectionLoaderPropertyType.Bool },
            { "UseSessionCredentials", ConnectionLoaderPropertyType.Bool },
            { "UseSSL", ConnectionLoaderPropertyType.Bool },
            { "EmbeddedScriptCompressed", ConnectionLoaderPropertyType.ByteArray },
            { "ExecutionMode", ConnectionLoaderPropertyType.Enum },
            { "InputFormat", ConnectionLoaderPropertyType.Enum },
            { "OutputFormat", ConnectionLoaderPropertyType.Enum },
            { "PowerShellMode", ConnectionLoaderPropertyType.Enum },
            { "RemoteConsoleConnectionMode", ConnectionLoaderPropertyType.Enum },
            { "Version", ConnectionLoaderPropertyType.Enum },
            { "Port", ConnectionLoaderPropertyType.Int },
            { "Arguments", ConnectionLoaderPropertyType.String },
            { "Command", ConnectionLoaderPropertyType.String },
            { "ConfigurationName", ConnectionLoaderPropertyType.String },
            { "Domain", ConnectionLoaderPropertyType.String },
            { "ExecutionPolicy", ConnectionLoaderPropertyType.String },
            { "FileName", ConnectionLoaderPropertyType.String },
            { "Host", ConnectionLoaderPropertyType.String },
            { "other", ConnectionLoaderPropertyType.String },
            { "SafePassword", ConnectionLoaderPropertyType.String },
            { "UserName", ConnectionLoaderPropertyType.String },
            { "WorkingDirectory", ConnectionLoaderPropertyType.String },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> ca309d7a748fd03da1d203653c42cf941 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "Port", ConnectionLoaderPropertyType.Int },
            { "Host", ConnectionLoaderPropertyType.String },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c3662e96108338eeb28ab96f84a9e9c90 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "UsedAsProxyWithSSHShell", ConnectionLoaderPropertyType.Bool },
            { "ProxyType", ConnectionLoaderPropertyType.Enum },
            { "LocalPort", ConnectionLoaderPropertyType.Int },
            { "Port", ConnectionLoaderPropertyType.Int },
            { "ProxyPort", ConnectionLoaderPropertyType.Int },
            { "Host", ConnectionLoaderPropertyType.String },
            { "LocalHost", ConnectionLoaderPropertyType.String },
            { "ProxyHost", ConnectionLoaderPropertyType.String },
            { "SafePassword", ConnectionLoaderPropertyType.String },
            { "Username", ConnectionLoaderPropertyType.String },
        };
    }
}
