/*
 * Describes the OTP credential resolver type: it is available in the free edition, is grouped
 * under multi-factor authenticators and can be found by its two keywords. It creates a
 * CredentialOTPResolver for an entry and supplies the HTML export row for the code.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class OTPCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public OTPCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_OTP, CredentialResolverConnectionType.OTP, SvgNames.OTP)
        {
            IsExcludedFromFree = false;
            UniversalCategory = ConnectionUniversalCategory.MultiFactorAuthenticators;
        }

        public override string[] Keywords => new[]
        {
            "TOTP",
            "HOTP"
        };

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialOTPResolver(credentialsConnection);
        }

        /// <summary>
        /// The export always holds one row with a blank value. A top-level entry gets a link row
        /// whose href is a protocol-handler URI for the clipboard action, shown with a copy button
        /// icon. A sub-connection gets a plain row with no link.
        /// </summary>
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            return new[]
            {
                isSubConnection
                    ? new OverviewRow
                    {
                        ClassName = "OTP",
                        Label = UIResources.lblCode,
                        Value = " "
                    }
                    : new OverviewRowHref
                    {
                        ClassName = "OTP",
                        Label = UIResources.lblCode,
                        Value = " ",
                        Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.ToClipboard),
                        ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor)
                    }
            };
        }
    }
}
