/*
 * Fills a CitrixConnection from XML, one child element per call. The caller passes the connection
 * being built and an XmlReader positioned on a single element. Each helper records the element's
 * name, reads its text content, matches the name exactly against the properties it knows, converts
 * the text, and assigns the result to the matching property. The helpers are split by target type:
 * booleans, Base64 file data, enums, and integers. Every call consumes the element whether or not
 * the name matches, so the caller must not advance the reader again after a call.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Handles the elements whose values are boolean flags and converts each one with
        /// ConvertToBool. For example, `&lt;ShowUrl&gt;true&lt;/ShowUrl&gt;` gives readerName
        /// "ShowUrl" and elementValue "true", so only the ShowUrl branch runs and stores whatever
        /// ConvertToBool returns for "true". Only one branch can run per call, because each element
        /// has a single name.
        /// </summary>
        private static void LoadCitrixConnectionBase(CitrixConnection citrixConnection, System.Xml.XmlReader reader)
        {
            // The name must be captured before reading the content. ReadElementContentAsString
            // moves the reader past the end tag, so reader.Name would afterwards describe the next
            // node instead of this element.
            string readerName = reader.Name;
            // This consumes the whole element, including its end tag. It throws if the reader is
            // not on an element or if the element contains child elements. An empty element such
            // as `<ClearCache/>` yields an empty string, which is still handed to the converter.
            string elementValue = reader.ReadElementContentAsString();

            // Name comparisons use string ==, which is ordinal and case-sensitive, so
            // "bitmapcaching" matches no branch. Any unmatched name, including one that belongs to
            // another helper, is consumed and its value discarded, leaving the connection
            // unchanged.
            if (readerName == "BitmapCaching")
            {
                citrixConnection.BitmapCaching = ConvertToBool(elementValue);
            }
            else if (readerName == "DisableCtrlAltDel")
            {
                citrixConnection.DisableCtrlAltDel = ConvertToBool(elementValue);
            }
            else if (readerName == "EnableAudioMapping")
            {
                citrixConnection.EnableAudioMapping = ConvertToBool(elementValue);
            }
            else if (readerName == "EnableCompression")
            {
                citrixConnection.EnableCompression = ConvertToBool(elementValue);
            }
            else if (readerName == "ForceExternalApplication")
            {
                citrixConnection.ForceExternalApplication = ConvertToBool(elementValue);
            }
            else if (readerName == "IsCompressed")
            {
                citrixConnection.IsCompressed = ConvertToBool(elementValue);
            }
            else if (readerName == "ScriptErrorsSuppressed")
            {
                citrixConnection.ScriptErrorsSuppressed = ConvertToBool(elementValue);
            }
            else if (readerName == "ShowDesktopToolbar")
            {
                citrixConnection.ShowDesktopToolbar = ConvertToBool(elementValue);
            }
            else if (readerName == "UsePasscode")
            {
                citrixConnection.UsePasscode = ConvertToBool(elementValue);
            }
            else if (readerName == "AlwaysLaunchOnProtocolRequest")
            {
                citrixConnection.AlwaysLaunchOnProtocolRequest = ConvertToBool(elementValue);
            }
            else if (readerName == "AutoFillLogin")
            {
                citrixConnection.AutoFillLogin = ConvertToBool(elementValue);
            }
            else if (readerName == "AutomaticRefresh")
            {
                citrixConnection.AutomaticRefresh = ConvertToBool(elementValue);
            }
            else if (readerName == "AutoSubmit")
            {
                citrixConnection.AutoSubmit = ConvertToBool(elementValue);
            }
            else if (readerName == "ClearCache")
            {
                citrixConnection.ClearCache = ConvertToBool(elementValue);
            }
            else if (readerName == "DisableAutoFillOnNewTab")
            {
                citrixConnection.DisableAutoFillOnNewTab = ConvertToBool(elementValue);
            }
            else if (readerName == "DisableAutomation")
            {
                citrixConnection.DisableAutomation = ConvertToBool(elementValue);
            }
            else if (readerName == "DisableAutoSubmit")
            {
                citrixConnection.DisableAutoSubmit = ConvertToBool(elementValue);
            }
            else if (readerName == "DisableLoadingMessages")
            {
                citrixConnection.DisableLoadingMessages = ConvertToBool(elementValue);
            }
            else if (readerName == "DisableSameOriginPolicy")
            {
                citrixConnection.DisableSameOriginPolicy = ConvertToBool(elementValue);
            }
            else if (readerName == "EnableAutoFillDelay")
            {
                citrixConnection.EnableAutoFillDelay = ConvertToBool(elementValue);
            }
            else if (readerName == "EnableKeyboardShortcuts")
            {
                citrixConnection.EnableKeyboardShortcuts = ConvertToBool(elementValue);
            }
            else if (readerName == "EnableWebBrowserExtension")
            {
                citrixConnection.EnableWebBrowserExtension = ConvertToBool(elementValue);
            }
            else if (readerName == "Force32Bit")
            {
                citrixConnection.Force32Bit = ConvertToBool(elementValue);
            }
            else if (readerName == "ForceHttps")
            {
                citrixConnection.ForceHttps = ConvertToBool(elementValue);
            }
            else if (readerName == "IgnoreCertificateAuthentication")
            {
                // IgnoreCertificateAuthentication and IgnoreCertificateErrors are separate
                // elements and map to separate properties. Setting one does not imply the other.
                citrixConnection.IgnoreCertificateAuthentication = ConvertToBool(elementValue);
            }
            else if (readerName == "IgnoreCertificateErrors")
            {
                citrixConnection.IgnoreCertificateErrors = ConvertToBool(elementValue);
            }
            else if (readerName == "NoMerge")
            {
                citrixConnection.NoMerge = ConvertToBool(elementValue);
            }
            else if (readerName == "OnlySendPasswordInPasswordField")
            {
                citrixConnection.OnlySendPasswordInPasswordField = ConvertToBool(elementValue);
            }
            else if (readerName == "OpenInNewWindow")
            {
                citrixConnection.OpenInNewWindow = ConvertToBool(elementValue);
            }
            else if (readerName == "OverrideDefaultDownloadPath")
            {
                citrixConnection.OverrideDefaultDownloadPath = ConvertToBool(elementValue);
            }
            else if (readerName == "PrivateSession")
            {
                citrixConnection.PrivateSession = ConvertToBool(elementValue);
            }
            else if (readerName == "PromptForCredentials")
            {
                citrixConnection.PromptForCredentials = ConvertToBool(elementValue);
            }
            else if (readerName == "ProxyPromptForCredentials")
            {
                citrixConnection.ProxyPromptForCredentials = ConvertToBool(elementValue);
            }
            else if (readerName == "ShowFavicon")
            {
                citrixConnection.ShowFavicon = ConvertToBool(elementValue);
            }
            else if (readerName == "ShowToolbar")
            {
                citrixConnection.ShowToolbar = ConvertToBool(elementValue);
            }
            else if (readerName == "ShowUrl")
            {
                citrixConnection.ShowUrl = ConvertToBool(elementValue);
            }
            else if (readerName == "SubmitWithoutUserName")
            {
                citrixConnection.SubmitWithoutUserName = ConvertToBool(elementValue);
            }
            else if (readerName == "UrlEncodeBasicAuthentication")
            {
                citrixConnection.UrlEncodeBasicAuthentication = ConvertToBool(elementValue);
            }
            else if (readerName == "UseBasicAuthentication")
            {
                citrixConnection.UseBasicAuthentication = ConvertToBool(elementValue);
            }
            else if (readerName == "UseRegularExpression")
            {
                citrixConnection.UseRegularExpression = ConvertToBool(elementValue);
            }
        }

        /// <summary>
        /// Handles FileData, the only text-valued element read here. Its content is expected to be
        /// Base64, and the property receives what FromBase64 returns for it. Any other element name
        /// is consumed and ignored.
        /// </summary>
        private static void LoadCitrixConnectionString(CitrixConnection citrixConnection, System.Xml.XmlReader reader)
        {
            string readerName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            // FileData is matched by its exact name. Any other name reaching this method leaves
            // citrixConnection untouched.
            if (readerName == "FileData")
            {
                citrixConnection.FileData = FromBase64(elementValue);
            }
        }

        /// <summary>
        /// Handles the elements whose values are enumerations. Each branch names the enum type
        /// explicitly in ConvertToEnum, so the type parameter decides how the text is interpreted.
        /// For example, `&lt;ScreenSize&gt;...&lt;/ScreenSize&gt;` is converted as CitrixScreenSize
        /// and stored in ScreenSize. What happens with text that fits no member depends on
        /// ConvertToEnum.
        /// </summary>
        private static void LoadCitrixConnectionNumeric(CitrixConnection citrixConnection, System.Xml.XmlReader reader)
        {
            string readerName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            if (readerName == "CitrixType")
            {
                // Both the property and the enum type are named CitrixType, so the enum's full
                // name is used in the generic argument.
                citrixConnection.CitrixType = ConvertToEnum<CitrixType>(elementValue);
            }
            else if (readerName == "DesiredColor")
            {
                citrixConnection.DesiredColor = ConvertToEnum<CitrixColorDepth>(elementValue);
            }
            else if (readerName == "EncryptionStrength")
            {
                citrixConnection.EncryptionStrength = ConvertToEnum<CitrixEncryptionStrength>(elementValue);
            }
            else if( readerName == "ScreenSize")
            {
                citrixConnection.ScreenSize = ConvertToEnum<CitrixScreenSize>(elementValue);
            }
            else if (readerName == "WebBrowserApplication")
            {
                citrixConnection.WebBrowserApplication = ConvertToEnum<WebBrowserApplication>(elementValue);
            }
            else if (readerName == "AuthenticationMode")
            {
                citrixConnection.AuthenticationMode = ConvertToEnum<WebBrowserAuthenticationMode>(elementValue);
            }
            else if (readerName == "BrowserExtensionLinkerCompareType")
            {
                citrixConnection.BrowserExtensionLinkerCompareType = ConvertToEnum<BrowserExtensionLinkerCompareType>(elementValue);
            }
            else if (readerName == "ChromeProxyType")
            {
                citrixConnection.ChromeProxyType = ConvertToEnum<ChromeProxyType>(elementValue);
            }
            else if (readerName == "DefaultDownloadAction")
            {
                citrixConnection.DefaultDownloadAction = ConvertToEnum<ChromeDownloadAction>(elementValue);
            }
            else if (readerName == "MozillaManualProxyConfigurationProxyType")
            {
                citrixConnection.MozillaManualProxyConfigurationProxyType = ConvertToEnum<MozillaManualProxyConfigurationProxyType>(elementValue);
            }
            else if (readerName == "MozillaProxyType")
            {
                citrixConnection.MozillaProxyType = ConvertToEnum<MozillaNetworkProxyType>(elementValue);
            }
            else if (readerName == "OTPCodeSize")
            {
                // OTPCodeSize is stored as an enum rather than an integer, so the text is passed
                // to ConvertToEnum and not ConvertToInt.
                citrixConnection.OTPCodeSize = ConvertToEnum<OTPCodeSize>(elementValue);
            }
            else if (readerName == "OTPHashAlgorithm")
            {
                citrixConnection.OTPHashAlgorithm = ConvertToEnum<OTPHashAlgorithm>(elementValue);
            }
            else if (readerName == "ProxyCredentialSource")
            {
                citrixConnection.ProxyCredentialSource = ConvertToEnum<CredentialSourceMode>(elementValue);
            }
            else if (readerName == "TabPageMode")
            {
                citrixConnection.TabPageMode = ConvertToEnum<WebTabPageMode>(elementValue);
            }
            else if (readerName == "UseLegacyClick")
            {
                // UseLegacyClick is stored as the DefaultBoolean enum, not as a bool, so it
                // belongs here and not in LoadCitrixConnectionBase.
                citrixConnection.UseLegacyClick = ConvertToEnum<DefaultBoolean>(elementValue);
            }
            else if (readerName == "WebBrowserSubApplication")
            {
                citrixConnection.WebBrowserSubApplication = ConvertToEnum<WebBrowserSubApplication>(elementValue);
            }
        }

        /// <summary>
        /// Handles the elements whose values are integers and converts each one with ConvertToInt.
        /// As in the other helpers, the element is always consumed, and any unmatched name leaves
        /// the connection unchanged.
        /// </summary>
        private static void LoadCitrixConnectionInt(CitrixConnection citrixConnection, System.Xml.XmlReader reader )
        {
            string readerName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            // Port is tested in its own if statement, ahead of the else-if chain that starts with
            // AutoFillDelay. For "Port", this statement sets Port, and then every test in the
            // following chain fails, so only Port changes.
            if (readerName == "Port")
            {
                citrixConnection.Port = ConvertToInt(elementValue);
            }
            // For any name other than Port, the first if does nothing, and the name is matched
            // against this chain. For example, "ProxyPort" skips Port, fails AutoFillDelay through
            // OTPTimeStep, and sets ProxyPort.
            if (readerName == "AutoFillDelay")
            {
                citrixConnection.AutoFillDelay = ConvertToInt(elementValue);
            }
            else if (readerName == "AutomaticRefreshTime")
            {
                citrixConnection.AutomaticRefreshTime = ConvertToInt(elementValue);
            }
            else if (readerName == "DelayedRefreshTime")
            {
                citrixConnection.DelayedRefreshTime = ConvertToInt(elementValue);
            }
            else if (readerName == "OTPTimeStep")
            {
                citrixConnection.OTPTimeStep = ConvertToInt(elementValue);
            }
            else if (readerName == "ProxyPort")
            {
                citrixConnection.ProxyPort = ConvertToInt(elementValue);
            }
            else if (readerName == "ResubmitTimeout")
            {
                citrixConnection.ResubmitTimeout = ConvertToInt(elementValue);
            }
            else if (readerName == "ZoomFactor")
            {
                // ZoomFactor is read as a plain integer through ConvertToInt, like the other
                // values in this method.
                citrixConnection.ZoomFactor = ConvertToInt(elementValue);
            }
        }
    }
}
