using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// The BeyondTrust console entry's own flags and the web entry's download and window flags; other names are
        /// read and dropped.
        /// </summary>
        private static void ReadBeyondTrustPasswordSafeConsoleConnectionPropertyValueBool(BeyondTrustPasswordSafeConsoleConnection pConnection, XmlReader pXmlReader)
        {
            string name = pXmlReader.Name;
            bool value = ToBool(pXmlReader.ReadElementContentAsString());

            switch (name)
            {
                case "CheckInRequestOnClose": pConnection.CheckInRequestOnClose = value; break;
                case "ClearCache": pConnection.ClearCache = value; break;
                case "DisableAutoFillOnNewTab": pConnection.DisableAutoFillOnNewTab = value; break;
                case "DisableLoadingMessages": pConnection.DisableLoadingMessages = value; break;
                case "DisableSameOriginPolicy": pConnection.DisableSameOriginPolicy = value; break;
                case "OpenInNewWindow": pConnection.OpenInNewWindow = value; break;
                case "OverrideDefaultDownloadPath": pConnection.OverrideDefaultDownloadPath = value; break;
            }
        }

        private static void ReadBeyondTrustPasswordSafeConsoleConnectionPropertyValueEnum(BeyondTrustPasswordSafeConsoleConnection pConnection, XmlReader pXmlReader)
        {
            string name = pXmlReader.Name;
            string value = pXmlReader.ReadElementContentAsString();

            switch (name)
            {
                case "ConnectionMode": pConnection.ConnectionMode = ToEnum<BeyondTrustPasswordSafeConsoleConnectionMode>(value); break;
                case "SessionType": pConnection.SessionType = ToEnum<BeyondTrustPasswordSafeConsoleSessionType>(value); break;
                case "DefaultDownloadAction": pConnection.DefaultDownloadAction = ToEnum<ChromeDownloadAction>(value); break;
            }
        }

        private static void ReadBeyondTrustPasswordSafeConsoleConnectionPropertyValueInt(BeyondTrustPasswordSafeConsoleConnection pConnection, XmlReader pXmlReader)
        {
            string name = pXmlReader.Name;
            int value = ToInt(pXmlReader.ReadElementContentAsString());

            switch (name)
            {
                case "AutoFillDelay": pConnection.AutoFillDelay = value; break;
                case "AutomaticRefreshTime": pConnection.AutomaticRefreshTime = value; break;
                case "DelayedRefreshTime": pConnection.DelayedRefreshTime = value; break;
                case "OTPTimeStep": pConnection.OTPTimeStep = value; break;
                case "ProxyPort": pConnection.ProxyPort = value; break;
                case "ZoomFactor": pConnection.ZoomFactor = value; break;
            }
        }
    }
}
