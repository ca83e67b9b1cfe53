/*
 * Sets up security providers for a connection data source: certificate providers in two forms,
 * shared-password providers in three forms, and keyfile providers. Each configure method first
 * checks the provider's concrete type. The methods returning a SecurityProviderConfigurationResult
 * give null on a type mismatch and a result built with false when a dialog is not confirmed or a
 * check fails. On success that result carries the configuration serialized by
 * SerializationManager. The ConfigureClient methods return bool instead and give the user up to
 * five tries, showing an error after each rejected passphrase or keyfile and stopping at once when
 * the prompt is canceled or the window is not confirmed.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Client.Windows;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Services
{
    public sealed class BusinessSecurityProviderService : BusinessSecurityProviderServiceBase
    {
        private const int KEYFILE_PROVIDER_RETRY = 5;

        /// <summary>
        /// Configures a CertificateSecurityProvider from a certificate chosen in the window. A new
        /// key is encrypted with that certificate into Hash and then decrypted again. Configuration
        /// and SecureKey are set on the provider only when the certificate is found and both steps
        /// return non-null, so any failure leaves the provider unchanged.
        /// </summary>
        public override SecurityProviderConfigurationResult ConfigureCertificateProvider(
            ISecurityProvider provider,
            IConnectionDataSource dataSource)
        {
            var provider1 = provider as CertificateSecurityProvider;
            if (provider1 == null)
                return null;
            using (var certificateWindow = new SecurityProviderCertificateWindow())
            {
                // Only a Run result of -5 continues; any other value falls through to the failed
                // result after the using block disposes the window.
                if (certificateWindow.Run() == -5)
                {
                    var configuration = new CertificateSecurityProviderConfiguration()
                    {
                        Thumbprint = certificateWindow.Thumbprint,
                        StoreName = certificateWindow.StoreName,
                        StoreLocation = certificateWindow.StoreLocation
                    };

                    // The key is made before the certificate lookup, so when the lookup fails the
                    // key is simply discarded and nothing is stored.
                    byte[] key = UnsafeEncryptionManager.GenerateKey();
                    var certificate = CertificateSecurityProvider.FindCertificate(configuration);
                    if (certificate == null)
                        return new SecurityProviderConfigurationResult(dataSource, false);
                    configuration.Hash = CertificateSecurityProvider.EncryptHash(key, certificate);
                    if (configuration.Hash == null)
                        return new SecurityProviderConfigurationResult(dataSource, false);
                    // Round-trip check: the encrypted Hash must decrypt with the same certificate,
                    // otherwise the configuration is rejected before the provider is touched.
                    if (CertificateSecurityProvider.DecryptHash(configuration.Hash, certificate) == null)
                        return new SecurityProviderConfigurationResult(dataSource, false);
                    provider1.Configuration = configuration;
                    // The serialized configuration holds the store location, store name,
                    // thumbprint and encrypted Hash; the raw key goes only to SecureKey, as a
                    // Base64 secure string.
                    string securityProviderConfiguration = SerializationManager.SaveObjectToString(configuration);
                    provider1.SecureKey = Convert.ToBase64String(key).ToSecureString();
                    return new SecurityProviderConfigurationResult(dataSource, true, securityProviderConfiguration);
                }
            }

            return new SecurityProviderConfigurationResult(dataSource, false);
        }

        /// <summary>
        /// Same flow for CertificateSecurityProviderV2, with three differences: the key comes from
        /// Daldevel.Cryptography.Managed.GenerateKey(32U), EncryptedKey is stored as returned with
        /// no decrypt round trip, and the raw key bytes are assigned to Masterkey.
        /// </summary>
        public override SecurityProviderConfigurationResult ConfigureCertificateProviderV2(
            ISecurityProvider provider,
            IConnectionDataSource dataSource)
        {
            var provider1 = provider as CertificateSecurityProviderV2;
            if (provider1 == null)
                return null;
            using (var certificateWindow = new SecurityProviderCertificateWindow())
            {
                if (certificateWindow.Run() == -5)
                {
                    var configuration = new CertificateSecurityProviderConfigurationV2()
                    {
                        Thumbprint = certificateWindow.Thumbprint,
                        StoreLocation = certificateWindow.StoreLocation,
                        StoreName = certificateWindow.StoreName
                    };

                    byte[] key = Daldevel.Cryptography.Managed.GenerateKey(32U);
                    var certificate = CertificateSecurityProviderV2.FindCertificate(configuration);
                    if (certificate == null)
                        return new SecurityProviderConfigurationResult(dataSource, false);
                    configuration.EncryptedKey = CertificateSecurityProviderV2.EncryptKey(key, certificate);
                    provider1.Configuration = configuration;
                    string securityProviderConfiguration = SerializationManager.SaveObjectToString(configuration);
                    provider1.Masterkey = key;
                    return new SecurityProviderConfigurationResult(dataSource, true, securityProviderConfiguration);
                }
            }

            return new SecurityProviderConfigurationResult(dataSource, false);
        }

        /// <summary>
        /// Unlocks a SharedPasswordSecurityProvider on the client. Each try converts the passphrase
        /// into a Base64 string of the DerivePasswordWithoutSalt output and passes that string, not
        /// the typed text, to Validate. On success the method may persist the string and, for a
        /// SQLite source, remembers the accepted passphrase. Returns false on a wrong provider or
        /// configuration type, on cancel, or after five rejected tries.
        /// </summary>
        public override bool ConfigureClientSharedPasswordProvider(
            ISecurityProvider provider,
            IConnectionDataSource source,
            object configuration,
            bool persist = true)
        {
            var provider1 = provider as SharedPasswordSecurityProvider;
            if (provider1 == null)
                return false;
            var configuration1 = configuration as SharedPasswordSecurityProviderConfiguration;
            if (configuration1 == null)
                return false;
            // Example: a SQLite source whose stored AuthenticationPassword is wrong uses it on try
            // 0 without prompting and gets the invalid-passphrase error. From try 1 on the user is
            // prompted, which leaves four prompts.
            for (int index = 0; index < 5; ++index)
            {
                // A SQLite source that already holds its authentication password skips the first prompt;
                // for any other source, or on a later try, this is null.
                var passphraseString = index == 0 ? (source as SQLiteConnectionDataSource)?.AuthenticationPassword : null;
                if (passphraseString == null)
                {
                    // The prompt shows the source's own name for a RepositorySourceAdapter and the
                    // provider's SourceName otherwise.
                    var sharePasswordResult = UIService.ShowSharePasswordPrompt(source is RepositorySourceAdapter
                        ? source.Name
                        : provider1.SourceName);
                    if (sharePasswordResult.Canceled)
                        return false;
                    passphraseString = sharePasswordResult.Passphrase.FromString();
                }

                string base64String = Convert.ToBase64String(
                    UnsafeAdvancedEncryptionManager.DerivePasswordWithoutSalt(SecretStringUtils.ToString(passphraseString)));
                if (provider1.Validate(configuration1, base64String.ToSecureString()))
                {
                    if (persist)
                    {
                        // && binds tighter than ||, so the application policy is enough on its
                        // own, while a SQLite source also qualifies through its own
                        // AlwaysAskForPassword flag.
                        if (BusinessManager.ApplicationService.Policy.AlwaysPromptForPassphrase ||
                            source is SQLiteConnectionDataSource sqLiteConnectionDataSource &&
                            sqLiteConnectionDataSource.AlwaysAskForPassword)
                        {
                            // In this branch the derived value is held on the provider as both
                            // AlwaysPromptForPassphrase and Passphrase, and the source's key data
                            // is deleted rather than saved.
                            provider1.AlwaysPromptForPassphrase = base64String.ToSecureString();
                            provider1.Passphrase = provider1.AlwaysPromptForPassphrase;
                            SharedPasswordSecurityProvider.DeleteKeyData(source);
                        }
                        else
                            SharedPasswordSecurityProvider.SaveKeyData(source, base64String);
                    }

                    // This runs whether or not persist is set, and it is what lets the next call's
                    // first try reuse the passphrase without a prompt.
                    if (source is SQLiteConnectionDataSource sqLiteConnectionDataSource1)
                        sqLiteConnectionDataSource1.AuthenticationPassword = passphraseString;
                    return true;
                }

                // Shown after every rejected try, the fifth included, before the loop ends and
                // false is returned.
                UIManager.ShowErrorMessage(MsgResources.ThePassphraseEnteredIsInvalid);
            }

            return false;
        }

        /// <summary>
        /// Client unlock for SharedPasswordSecurityProviderV3: the typed passphrase goes to
        /// ValidatePassphrase unchanged. When persist is set, the provider's Masterkey, read only
        /// after validation succeeded, is saved with the configuration's ProviderID. Nothing is
        /// reused from the source, so every try prompts.
        /// </summary>
        public override bool ConfigureClientSharedPasswordProviderV3(
            ISecurityProvider provider,
            IConnectionDataSource dataSource,
            object configuration,
            bool persist = true)
        {
            if (!(provider is SharedPasswordSecurityProviderV3 provider1))
                return false;
            if (!(configuration is SharedPasswordSecurityProviderConfigurationV3 configuration1))
                return false;
            for (int index = 0; index < 5; ++index)
            {
                var sharePasswordResult = UIService.ShowSharePasswordPrompt();
                if (sharePasswordResult.Canceled)
                    return false;
                if (provider1.ValidatePassphrase(configuration1, sharePasswordResult.Passphrase))
                {
                    if (persist)
                        SharedPasswordSecurityProviderV3.SaveKeyData(dataSource, provider1.Masterkey,
                            configuration1.ProviderID);
                    return true;
                }

                UIManager.ShowErrorMessage(MsgResources.ThePassphraseEnteredIsInvalid);
            }

            return false;
        }

        /// <summary>
        /// Legacy client unlock: the passphrase is passed through PreparePassphrase and checked
        /// against PassphraseStamp, but SaveKeyData receives the passphrase as typed, not the
        /// prepared one.
        /// </summary>
        public override bool ConfigureClientSharedPasswordProviderLegacy(
            ISecurityProvider provider,
            IConnectionDataSource dataSource,
            object configuration,
            bool persist = true)
        {
            if (!(provider is SharedPasswordSecurityProviderLegacy))
                return false;
            if (!(configuration is SharedPasswordSecurityProviderConfigurationLegacy configuration1))
                return false;
            for (int index = 0; index < 5; ++index)
            {
                var sharePasswordResult = UIService.ShowSharePasswordPrompt();
                if (sharePasswordResult.Canceled)
                    return false;
                string passphrase =
                    SharedPasswordSecurityProviderLegacy.PreparePassphrase(sharePasswordResult.Passphrase);
                if (SharedPasswordSecurityProviderLegacy.Validate(configuration1.PassphraseStamp, passphrase))
                {
                    if (persist)
                        SharedPasswordSecurityProviderLegacy.SaveKeyData(dataSource, sharePasswordResult.Passphrase);
                    return true;
                }

                UIManager.ShowErrorMessage(MsgResources.ThePassphraseEnteredIsInvalid);
            }

            return false;
        }

        /// <summary>
        /// Builds a new V3 shared-password configuration from the window's passphrase,
        /// IsLocalMachine flag and Parameters. Nothing is set on the provider; the result hands the
        /// serialized configuration to the caller together with the window's passphrase and
        /// IsLocalMachine.
        /// </summary>
        public override SecurityProviderConfigurationResult ConfigureSharedPasswordProviderV3(
            ISecurityProvider provider,
            IConnectionDataSource dataSource)
        {
            if (!(provider is SharedPasswordSecurityProviderV3))
                return null;
            using (var passwordSecurityProviderWindow = new SecurityProviderSharePasswordWindow(provider))
            {
                if (passwordSecurityProviderWindow.Run() == -5)
                {
                    string cfg =
                        SerializationManager.SaveObjectToString(
                            (object) new SharedPasswordSecurityProviderConfigurationV3(
                                passwordSecurityProviderWindow.Passphrase,
                                passwordSecurityProviderWindow.IsLocalMachine,
                                passwordSecurityProviderWindow.Parameters));
                    return new SharedPasswordSecurityProviderConfigurationResultV3(dataSource,
                        passwordSecurityProviderWindow.Passphrase, cfg,
                        passwordSecurityProviderWindow.IsLocalMachine);
                }
            }

            return new SecurityProviderConfigurationResult(dataSource, false);
        }

        /// <summary>
        /// Window-driven setup for SharedPasswordSecurityProvider; the configuration and the result
        /// are both built with isRegistry set to false.
        /// </summary>
        public override SecurityProviderConfigurationResult ConfigureSharedPasswordProvider(
            ISecurityProvider provider,
            IConnectionDataSource dataSource)
        {
            if (!(provider is SharedPasswordSecurityProvider))
                return null;
            using (var passwordSecurityProviderWindow = new SecurityProviderSharePasswordWindow(provider))
            {
                if (passwordSecurityProviderWindow.Run() == -5)
                {
                    string securityProviderConfiguration = SerializationManager.SaveObjectToString((object) new SharedPasswordSecurityProviderConfiguration(passwordSecurityProviderWindow.Passphrase, false));
                    return new SharedPasswordSecurityProviderConfigurationResult(dataSource, passwordSecurityProviderWindow.Passphrase, securityProviderConfiguration, false);
                }
            }

            return new SecurityProviderConfigurationResult(dataSource, false);
        }

        /// <summary>
        /// Same kind of result without a window: the caller supplies the passphrase and isRegistry,
        /// so the type check is the only way this method fails.
        /// </summary>
        public override SecurityProviderConfigurationResult ConfigureSharedPasswordProvider(
            ISecurityProvider provider,
            IConnectionDataSource dataSource,
            string passphrase,
            bool isRegistry)
        {
            if (!(provider is SharedPasswordSecurityProvider))
                return null;
            string securityProviderConfiguration = SerializationManager.SaveObjectToString((object) new SharedPasswordSecurityProviderConfiguration(passphrase, isRegistry));
            return new SharedPasswordSecurityProviderConfigurationResult(dataSource, passphrase, securityProviderConfiguration, isRegistry);
        }

        /// <summary>
        /// A legacy provider is not newly configured here: a match yields a failed result, and any
        /// other provider yields null.
        /// </summary>
        public override SecurityProviderConfigurationResult ConfigureSharedPasswordProviderLegacy(
            ISecurityProvider provider,
            IConnectionDataSource dataSource)
        {
            return provider is SharedPasswordSecurityProviderLegacy
                ? new SecurityProviderConfigurationResult(dataSource, false)
                : null;
        }

        /// <summary>
        /// Creates a new keyfile. GenerateConfiguration returns the configuration and the keyfile
        /// bytes together, and the bytes are written to the chosen path. The client configuration
        /// naming that path is set directly on dataSource, while the returned result carries the
        /// serialized configuration.
        /// </summary>
        public override SecurityProviderConfigurationResult ConfigureKeyfileSecurityProvider(
            ISecurityProvider provider,
            IConnectionDataSource dataSource)
        {
            if (!(provider is KeyfileSecurityProvider))
                return null;
            using (var keyfileSecurityProviderWindow = new SecurityProviderKeyfileWindow(false))
            {
                if (keyfileSecurityProviderWindow.Run() != -5)
                    return new SecurityProviderConfigurationResult(dataSource, false);
                string filePath = keyfileSecurityProviderWindow.FilePath;
                var ktr = KeyfileSecurityProvider.GenerateConfiguration();
                KeyfileSecurityProviderConfiguration configuration = ktr.Item1;
                byte[] keyfile = ktr.Item2;
                // File.WriteAllBytes replaces any existing file at that path; an I/O exception is
                // not caught here, so it leaves the method before dataSource is changed.
                File.WriteAllBytes(filePath, keyfile);
                string clientProviderConfiguration = SerializationManager.SaveObjectToString((object) new KeyfileSecurityProviderClientConfiguration(filePath));
                dataSource.SecurityProviderClientConfiguration = clientProviderConfiguration;
                string securityProviderConfiguration = SerializationManager.SaveObjectToString((object) configuration);
                return new KeyfileSecurityProviderConfigurationResult(dataSource, filePath, securityProviderConfiguration);
            }
        }

        /// <summary>
        /// Client keyfile check: each of up to five tries opens a fresh window, and the chosen file
        /// counts as valid only if GetMasterkey returns non-null without throwing. The key itself
        /// is not kept; only the client configuration with the path is stored on dataSource.
        /// </summary>
        public override bool ConfigureClientKeyfileSecurityProvider(
            ISecurityProvider provider,
            IConnectionDataSource dataSource)
        {
            if (!(provider is KeyfileSecurityProvider provider1))
                return false;
            for (int index = 0; index < 5; ++index)
            {
                using (var keyfileSecurityProviderWindow = new SecurityProviderKeyfileWindow(true))
                {
                    if (keyfileSecurityProviderWindow.Run() != -5)
                        return false;
                    string filePath = keyfileSecurityProviderWindow.FilePath;
                    var configuration = new KeyfileSecurityProviderClientConfiguration(filePath);
                    try
                    {
                        byte[] keyfile = provider1.GetMasterkey(filePath);
                        if (keyfile != null)
                        {
                            string clientProviderConfiguration = SerializationManager.SaveObjectToString((object) configuration);
                            dataSource.SecurityProviderClientConfiguration = clientProviderConfiguration;
                            return true;
                        }

                        UIManager.ShowErrorMessage(MsgResources.TheKeyfileIsInvalid);
                    }
                    catch
                    {
                        // Any exception from GetMasterkey is reported in the same way as a null
                        // key, and the loop moves on to the next try.
                        UIManager.ShowErrorMessage(MsgResources.TheKeyfileIsInvalid);
                    }
                }
            }

            return false;
        }

        public override void EncryptPassphraseFiles(bool oldApplicationPasswordEncrypt)
        {
        }

        /// <summary>
        /// The source is not consulted, so every source gets the same local application directory.
        /// </summary>
        public override string GetConfigurationPath(IConnectionDataSource source)
        {
            return FileManager.LocalApplicationDirectory;
        }

    }
}
