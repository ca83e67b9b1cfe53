/*
 * Describes the private key credential type: it creates the resolver, offers two clipboard actions
 * and exports key details to HTML. Clipboard index 0 is the private key data and index 1 the
 * public key, and the index-based methods must agree on this numbering, returning null or false
 * for any other index. GetPublicKey is shared by the public-key copy and the HTML export: it uses
 * the stored public key or derives one from the private key. Copying from the clipboard may prompt
 * for a passphrase, while the export never does.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PrivateKeyCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public PrivateKeyCredentialResolverConnectionTypeDescriptor()
            : base(BusinessResources.CredentialResolverConnectionType_PrivateKey, CredentialResolverConnectionType.PrivateKey, SvgNames.PrivateKey)
        {
            // Unlike the password-manager descriptors, this type is available in the free edition,
            // sits in the Credential category and does not support copying a domain.
            IsExcludedFromFree = false;
            UniversalCategory = ConnectionUniversalCategory.Credential;
            SupportCopyDomain = false;
        }
        
        public override string[] Keywords => new[] {"private"};

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialPrivateKeyResolver(credentialsConnection);
        }

        /// <summary>
        /// The entry is refreshed first and the later steps use the refreshed instance; the
        /// viewed-password message is taken before the status check, which can stop the copy
        /// entirely.
        /// </summary>
        public override void ExecuteCustomClipboard(Connection connection, int index)
        {
            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            connection = ActionManager.DoRefreshBeforeCopyFromEntry(null, connection);
            var loggedPasswordViewed = ConnectionManager.GetMessagePasswordViewed(connection, null);
            
            // When status processing refuses, nothing is copied and no check-in happens.
            if(!ConnectionStatusUIManager.ProcessStatus(connection, true, null)) 
                return;
            
            switch (index) {
                case 0:
                {
                    // Copy is called before the emptiness test, so the tray notice and the
                    // custom-data log are written only when private key data was present.
                    var privateKeyData = ConnectionManager.ExtractPrivateKeyData(connection);
                    ClipboardManager.Copy(privateKeyData, false, true);
                    if (!string.IsNullOrEmpty(privateKeyData))
                    {
                        DataEntryConnectionTypeManager.TouchCopyCustomData(connection, UIResources.mnuClipboardPrivateKeyData, loggedPasswordViewed, ConnectionLogMessage.CopyPrivateKeyData);
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, 
                            string.Format(MsgResources.PrivateKeyDataWasCopiedInTheClipboard, UIResources.mnuClipboardPrivateKeyData),
                            ImageResources.GetSvgLargeImage(SvgNames.CopyPrivateKeyData, ImagePaletteType.Auto));
                    }

                    break;
                }
                case 1:
                {
                    // ChooseClipboard mode lets GetPublicKey prompt for a passphrase if the
                    // credential asks for it; an empty result returns early, skipping the copy and
                    // the check-in.
                    var publicKeyData = GetPublicKey(connection, CredentialResolveMode.ChooseClipboard, engine);
                    if (string.IsNullOrEmpty(publicKeyData))
                        return;

                    ClipboardManager.Copy(publicKeyData, false, false);
                    if (!string.IsNullOrEmpty(publicKeyData))
                    {
                        DataEntryConnectionTypeManager.TouchCopyCustomData(connection, UIResources.mnuClipboardPublicKeyData, loggedPasswordViewed,
                            ConnectionLogMessage.CopyPublicKeyData);
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, 
                            string.Format(MsgResources.PublicKeyDataWasCopiedInTheClipboard, UIResources.mnuClipboardPublicKeyData),
                            ImageResources.GetSvgLargeImage(SvgNames.CopyPublicKeyData, ImagePaletteType.Auto));
                    }
                            

                    break;
                }
                // Any index other than 0 or 1 returns without a check-in.
                default:
                    return;
            }
            
            // After a copy, an entry that was checked out automatically is checked back in.
            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection))
            {
                ActionManager.CheckIn(connection, true);
            }
        }

        /// <summary>
        /// Rows come out in a fixed order: the key file name if set, then, when a public key is
        /// available, its comment if any, followed by the MD5, SHA1 and SHA256 fingerprints.
        /// </summary>
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            var engine = EngineCurrencyManager.EngineOrDefault(connection);
            List<OverviewRow> rows = new List<OverviewRow>();
            var publicKey = GetPublicKey(connection, CredentialResolveMode.Html, engine);
            if (!string.IsNullOrEmpty(connection.Credentials.PrivateKeyFileName))
                rows.Add(new OverviewRow()
                {
                    ClassName = nameof(connection.Credentials.PrivateKeyFileName),
                    Label = UIResources.lblPrivateKeyFile,
                    Value = connection.Credentials.PrivateKeyFileName,
                });

            if (!string.IsNullOrEmpty(publicKey))
            {
                // The fingerprint data is computed from the public key text, whether it was stored
                // or derived.
                var fingerInfo = LocalSSHKeyManager.GetFingerprintInfo(publicKey);
                if (!string.IsNullOrEmpty(fingerInfo.Comment))
                    rows.Add(new OverviewRow()
                    {
                        ClassName = "comment",
                        Label = UIResources.lblComment,
                        Value = fingerInfo.Comment
                    });

                // A top-level export gives each fingerprint a copy link built from the URL-encoded
                // value, plus a copy button; a sub-connection gets a plain row. The SHA1 and
                // SHA256 rows below follow the same pattern.
                rows.Add(!isSubConnection
                    ? new OverviewRowHref()
                    {
                        ClassName = nameof(fingerInfo.MD5Fingerprint),
                        Label = UIResources.lblMD5Fingerprint,
                        Value = fingerInfo.MD5Fingerprint,
                        Href = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Copy, HtmlUtils.UrlEncode(fingerInfo.MD5Fingerprint)),
                        ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor)
                    }
                    : new OverviewRow()
                    {
                        ClassName = nameof(fingerInfo.MD5Fingerprint),
                        Label = UIResources.lblMD5Fingerprint,
                        Value = fingerInfo.MD5Fingerprint
                    });

                rows.Add(!isSubConnection
                    ? new OverviewRowHref()
                    {
                        ClassName = nameof(fingerInfo.SHA1Fingerprint),
                        Label = UIResources.lblSHA1Fingerprint,                                
                        Value = fingerInfo.SHA1Fingerprint,
                        Href = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Copy, HtmlUtils.UrlEncode(fingerInfo.SHA1Fingerprint)),
                        ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor)
                    }
                    : new OverviewRow()
                    {
                        ClassName = nameof(fingerInfo.SHA1Fingerprint),
                        Label = UIResources.lblSHA1Fingerprint,                                
                        Value = fingerInfo.SHA1Fingerprint
                    });

                rows.Add(!isSubConnection
                    ? new OverviewRowHref()
                    {
                        ClassName = nameof(fingerInfo.SHA256Fingerprint),
                        Label = UIResources.lblSHA256Fingerprint,
                        Value = fingerInfo.SHA256Fingerprint,
                        Href = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.Copy, HtmlUtils.UrlEncode(fingerInfo.SHA256Fingerprint)),
                        ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor)
                    }
                    : new OverviewRow()
                    {
                        ClassName = nameof(fingerInfo.SHA256Fingerprint),
                        Label = UIResources.lblSHA256Fingerprint,
                        Value = fingerInfo.SHA256Fingerprint
                    });
            }

            return rows.ToArray();
        }

        /// <summary>
        /// A stored public key is returned as is; only an empty one leads to resolving the private
        /// key.
        /// </summary>
        private static string GetPublicKey(Connection connection, CredentialResolveMode resolveMode, ConnectionEngine engine)
        {
            var publicKey = connection.Credentials.PublicKey;
            if (string.IsNullOrEmpty(publicKey))
            {
                // Sensitive properties are resolved first when the data source requires it, before
                // the private key data and passphrase are read.
                if (engine.DataSource.MustResolveSensitiveProperties)
                    engine.DataSource.ResolvePasswords(connection);
                
                // The prompt flag is true only in ChooseClipboard mode with the credential's
                // prompt-for-passphrase option set; HTML export always passes false.
                publicKey = PrivateKeyManager.GetPublicKeyFromPrivateKey(ConnectionManager.ExtractPrivateKeyData(connection),
                    connection.Credentials.PrivateKeyPassPhrase,
                    resolveMode == CredentialResolveMode.ChooseClipboard &&
                    connection.Credentials.PrivateKeyPromptForPassPhrase);
            }

            return publicKey;
        }

        /// <summary>
        /// Only the private key copy counts as a password; the public key and any other index do
        /// not.
        /// </summary>
        public override bool GetCustomClipboardIsPassword(Connection connection, int index)
        {
            if (index == 0)
                return true;

            return false;
        }

        /// <summary>
        /// Index 0 and 1 match the cases in ExecuteCustomClipboard; other indices get no icon.
        /// </summary>
        public override string GetCustomClipboardSvgName(Connection connection, int index)
        {
            if (index == 0)
                return SvgNames.CopyPrivateKeyData;
            if (index == 1)
                return SvgNames.CopyPublicKeyData;

            return null;
        }

        public override string GetCustomClipboardText(Connection connection, int index)
        {
            if (index == 0)
                return UIResources.mnuClipboardPrivateKeyData;
            if (index == 1)
                return UIResources.mnuClipboardPublicKeyData;

            return null;
        }
    }
}
