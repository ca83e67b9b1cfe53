using System;
using System.Collections.Generic;
using System.Xml;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        // The names and kinds the FTP and Google Cloud readers (FtpReaders) handle (each name as its reader matches it).
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c24f167d1a9196ad1f954804332689cdd = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "AllowCopy", ConnectionLoaderPropertyType.Bool },
            { "ClearCommandChannel", ConnectionLoaderPropertyType.Bool },
            { "PassiveMode", ConnectionLoaderPropertyType.Bool },
            { "CommandReplyLogEnabled", ConnectionLoaderPropertyType.Bool },
            { "ShowFilesInTreeView", ConnectionLoaderPropertyType.Bool },
            { "ShowHiddenFiles", ConnectionLoaderPropertyType.Bool },
            { "AlwaysAskForPassword", ConnectionLoaderPropertyType.Bool },
            { "Anonymous", ConnectionLoaderPropertyType.Bool },
            { "ModeZ", ConnectionLoaderPropertyType.Bool },
            { "SecureTransfers", ConnectionLoaderPropertyType.Bool },
            { "UseLargeBuffers", ConnectionLoaderPropertyType.Bool },
            { "SSL", ConnectionLoaderPropertyType.Bool },
            { "TLS", ConnectionLoaderPropertyType.Bool },
            { "PrivateKeyPromptForPassPhrase", ConnectionLoaderPropertyType.Bool },
            { "UseSshAuthenticationAgent", ConnectionLoaderPropertyType.Bool },
            { "UseFtpOverSsh", ConnectionLoaderPropertyType.Bool },
            { "FtpSshAlwaysAskForPassword", ConnectionLoaderPropertyType.Bool },
            { "ShowLocalFiles", ConnectionLoaderPropertyType.Bool },
            { "UseProxy", ConnectionLoaderPropertyType.Bool },
            { "ProxyBypassOnLocal", ConnectionLoaderPropertyType.Bool },
            { "LogToFile", ConnectionLoaderPropertyType.Bool },
            { "UseSSHGateway", ConnectionLoaderPropertyType.Bool },
            { "ProxyAlwaysAskForPassword", ConnectionLoaderPropertyType.Bool },
            { "SecurityType", ConnectionLoaderPropertyType.Enum },
            { "TransferType", ConnectionLoaderPropertyType.Enum },
            { "PrivateKeyType", ConnectionLoaderPropertyType.Enum },
            { "ProxyType", ConnectionLoaderPropertyType.Enum },
            { "ProxyAuthentication", ConnectionLoaderPropertyType.Enum },
            { "ServerType", ConnectionLoaderPropertyType.Enum },
            { "Port", ConnectionLoaderPropertyType.Int },
            { "ScpPort", ConnectionLoaderPropertyType.Int },
            { "MaxDownloadSpeed", ConnectionLoaderPropertyType.Int },
            { "MaxUploadSpeed", ConnectionLoaderPropertyType.Int },
            { "Timeout", ConnectionLoaderPropertyType.Int },
            { "FtpSshPort", ConnectionLoaderPropertyType.Int },
            { "ProxyPort", ConnectionLoaderPropertyType.Int },
            { "VerboseLevel", ConnectionLoaderPropertyType.Int },
            { "CertificatePath", ConnectionLoaderPropertyType.String },
            { "Directory", ConnectionLoaderPropertyType.String },
            { "FtpSshHost", ConnectionLoaderPropertyType.String },
            { "FtpSshUserName", ConnectionLoaderPropertyType.String },
            { "Host", ConnectionLoaderPropertyType.String },
            { "LocalPath", ConnectionLoaderPropertyType.String },
            { "LogPath", ConnectionLoaderPropertyType.String },
            { "OtherParams", ConnectionLoaderPropertyType.String },
            { "PrivateKeyFileName", ConnectionLoaderPropertyType.String },
            { "PrivateKeyOverrideUsername", ConnectionLoaderPropertyType.String },
            { "ProxyDomain", ConnectionLoaderPropertyType.String },
            { "ProxyUrl", ConnectionLoaderPropertyType.String },
            { "ProxyUserName", ConnectionLoaderPropertyType.String },
            { "SafeFtpSshPassword", ConnectionLoaderPropertyType.String },
            { "SafePassword", ConnectionLoaderPropertyType.String },
            { "SafePrivateKeyData", ConnectionLoaderPropertyType.String },
            { "SafePrivateKeyOverridePassword", ConnectionLoaderPropertyType.String },
            { "SafePrivateKeyPassPhrase", ConnectionLoaderPropertyType.String },
            { "SafeProxyPassword", ConnectionLoaderPropertyType.String },
            { "ServerCommand", ConnectionLoaderPropertyType.String },
            { "SessionName", ConnectionLoaderPropertyType.String },
            { "UserName", ConnectionLoaderPropertyType.String },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c1609b4fdb2fa5cb98879f6fba1a459c1 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "AllowCopy", ConnectionLoaderPropertyType.Bool },
            { "Anonymous", ConnectionLoaderPropertyType.Bool },
            { "AutoSubmit", ConnectionLoaderPropertyType.Bool },
            { "ClearCommandChannel", ConnectionLoaderPropertyType.Bool },
            { "CommandReplyLogEnabled", ConnectionLoaderPropertyType.Bool },
            { "FirstSave", ConnectionLoaderPropertyType.Bool },
            { "LogToFile", ConnectionLoaderPropertyType.Bool },
            { "ProxyBypassOnLocal", ConnectionLoaderPropertyType.Bool },
            { "ProxyUseCredentialRepository", ConnectionLoaderPropertyType.Bool },
            { "SecureTransfers", ConnectionLoaderPropertyType.Bool },
            { "SharedWithMe", ConnectionLoaderPropertyType.Bool },
            { "ShowFilesInTreeView", ConnectionLoaderPropertyType.Bool },
            { "ShowLocalFiles", ConnectionLoaderPropertyType.Bool },
            { "UseCredentialRepository", ConnectionLoaderPropertyType.Bool },
            { "UseMyAccountSettings", ConnectionLoaderPropertyType.Bool },
            { "UseProxy", ConnectionLoaderPropertyType.Bool },
            { "ProxyAuthentication", ConnectionLoaderPropertyType.Enum },
            { "ProxyType", ConnectionLoaderPropertyType.Enum },
            { "ProxyPort", ConnectionLoaderPropertyType.Int },
            { "VerboseLevel", ConnectionLoaderPropertyType.Int },
            { "CertificatePath", ConnectionLoaderPropertyType.String },
            { "Directory", ConnectionLoaderPropertyType.String },
            { "HomeDirectory", ConnectionLoaderPropertyType.String },
            { "LocalPath", ConnectionLoaderPropertyType.String },
            { "LogPath", ConnectionLoaderPropertyType.String },
            { "ProxyCredentialConnectionID", ConnectionLoaderPropertyType.String },
            { "ProxyDomain", ConnectionLoaderPropertyType.String },
            { "ProxyHost", ConnectionLoaderPropertyType.String },
            { "ProxyUserName", ConnectionLoaderPropertyType.String },
            { "SafePassword", ConnectionLoaderPropertyType.String },
            { "SafeProxyPassword", ConnectionLoaderPropertyType.String },
            { "SafeRefreshToken", ConnectionLoaderPropertyType.String },
            { "SafeRefreshTokenAndroid", ConnectionLoaderPropertyType.String },
        };

        // The FtpReaders piece reads values and logs skipped names under these names.
        private static ConnectionLoaderPropertyType _getPropertyType(Dictionary<string, ConnectionLoaderPropertyType> table, string name) => GetPropertyType(table, name);

        private static void logUndefinedProperty(string name) => LogSkippedElement("Undefined property", name);

        private static bool asBool(string value) => ToBool(value);

        private static int asInt(string value) => ToInt(value);

        private static T asEnum<T>(string value) where T : struct, Enum => ToEnum<T>(value);

        /// <summary>
        /// Reads a flag property of an FTP connection, as the Google Cloud overload does; unmatched names are consumed and dropped.
        /// </summary>
        static void _readBool(FtpConnection connection, XmlReader xmlReader)
        {
            //read element value
            string elementName = xmlReader.Name;
            string valueReaded = xmlReader.ReadElementContentAsString();

            if (elementName == "AllowCopy")
            {
                connection.AllowCopy = asBool(valueReaded);
                return;
            }

            if (elementName == "ClearCommandChannel")
            {
                connection.ClearCommandChannel = asBool(valueReaded);
                return;
            }

            if (elementName == "PassiveMode")
            {
                connection.PassiveMode = asBool(valueReaded);
                return;
            }

            if (elementName == "CommandReplyLogEnabled")
            {
                connection.CommandReplyLogEnabled = asBool(valueReaded);
                return;
            }

            if (elementName == "ShowFilesInTreeView")
            {
                connection.ShowFilesInTreeView = asBool(valueReaded);
                return;
            }

            if (elementName == "ShowHiddenFiles")
            {
                connection.ShowHiddenFiles = asBool(valueReaded);
                return;
            }

            if (elementName == "AlwaysAskForPassword")
            {
                connection.AlwaysAskForPassword = asBool(valueReaded);
                return;
            }

            if (elementName == "Anonymous")
            {
                connection.Anonymous = asBool(valueReaded);
                return;
            }

            if (elementName == "ModeZ")
            {
                connection.ModeZ = asBool(valueReaded);
                return;
            }

            if (elementName == "SecureTransfers")
            {
                connection.SecureTransfers = asBool(valueReaded);
                return;
            }

            if (elementName == "UseLargeBuffers")
            {
                connection.UseLargeBuffers = asBool(valueReaded);
                return;
            }

            if (elementName == "SSL")
            {
                connection.SSL = asBool(valueReaded);
                return;
            }

            if (elementName == "TLS")
            {
                connection.TLS = asBool(valueReaded);
                return;
            }

            if (elementName == "PrivateKeyPromptForPassPhrase")
            {
                connection.PrivateKeyPromptForPassPhrase = asBool(valueReaded);
                return;
            }

            if (elementName == "UseSshAuthenticationAgent")
            {
                connection.UseSshAuthenticationAgent = asBool(valueReaded);
                return;
            }

            if (elementName == "UseFtpOverSsh")
            {
                connection.UseFtpOverSsh = asBool(valueReaded);
                return;
            }

            if (elementName == "FtpSshAlwaysAskForPassword")
            {
                connection.FtpSshAlwaysAskForPassword = asBool(valueReaded);
                return;
            }

            if (elementName == "ShowLocalFiles")
            {
                connection.ShowLocalFiles = asBool(valueReaded);
                return;
            }

            if (elementName == "UseProxy")
            {
                connection.UseProxy = asBool(valueReaded);
                return;
            }

            if (elementName == "ProxyBypassOnLocal")
            {
                connection.ProxyBypassOnLocal = asBool(valueReaded);
                return;
            }

            if (elementName == "LogToFile")
            {
                connection.LogToFile = asBool(valueReaded);
                return;
            }

            if (elementName == "UseSSHGateway")
            {
                connection.UseSSHGateway = asBool(valueReaded);
                return;
            }

            if (elementName == "ProxyAlwaysAskForPassword")
            {
                connection.ProxyAlwaysAskForPassword = asBool(valueReaded);
                return;
            }
        }

        /// <summary>
        /// Reads a choice property of an FTP connection, as the Google Cloud overload does; unmatched names are consumed and dropped.
        /// </summary>
        static void _readEnum(FtpConnection connection, XmlReader xmlReader)
        {
            //read element value
            string elementName = xmlReader.Name;
            string valueReaded = xmlReader.ReadElementContentAsString();

            if (elementName == "SecurityType")
            {
                connection.SecurityType = asEnum<FtpSecurityType>(valueReaded);
                return;
            }

            if (elementName == "TransferType")
            {
                connection.TransferType = asEnum<FtpTransferType>(valueReaded);
                return;
            }

            if (elementName == "PrivateKeyType")
            {
                connection.PrivateKeyType = asEnum<PrivateKeyType>(valueReaded);
                return;
            }

            if (elementName == "ProxyType")
            {
                connection.ProxyType = asEnum<FtpProxyType>(valueReaded);
                return;
            }

            if (elementName == "ProxyAuthentication")
            {
                connection.ProxyAuthentication = asEnum<ProxyAuthenticationType>(valueReaded);
                return;
            }

            if (elementName == "ServerType")
            {
                connection.ServerType = asEnum<ProtocolsServerType>(valueReaded);
                return;
            }
        }

        /// <summary>
        /// Reads a number property of an FTP connection, as the Google Cloud overload does; unmatched names are consumed and dropped.
        /// </summary>
        static void _readInt(FtpConnection connection, XmlReader xmlReader)
        {
            //read element value
            string elementName = xmlReader.Name;
            string valueReaded = xmlReader.ReadElementContentAsString();

            if (elementName == "Port")
            {
                connection.Port = asInt(valueReaded);
                return;
            }

            if (elementName == "ScpPort")
            {
                connection.ScpPort = asInt(valueReaded);
                return;
            }

            if (elementName == "MaxDownloadSpeed")
            {
                connection.MaxDownloadSpeed = asInt(valueReaded);
                return;
            }

            if (elementName == "MaxUploadSpeed")
            {
                connection.MaxUploadSpeed = asInt(valueReaded);
                return;
            }

            if (elementName == "Timeout")
            {
                connection.Timeout = asInt(valueReaded);
                return;
            }

            if (elementName == "FtpSshPort")
            {
                connection.FtpSshPort = asInt(valueReaded);
                return;
            }

            if (elementName == "ProxyPort")
            {
                connection.ProxyPort = asInt(valueReaded);
                return;
            }

            if (elementName == "VerboseLevel")
            {
                connection.VerboseLevel = asInt(valueReaded);
                return;
            }
        }
    }
}
