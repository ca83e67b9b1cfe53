/*
 * Configures certificate, shared-passphrase and keyfile security providers for a connection data
 * source. It shows Gtk dialogs or prompts, builds provider configurations and serializes them to
 * strings with SerializationManager. The Configure…Provider methods set up a provider and return a
 * SecurityProviderConfigurationResult carrying the serialized configuration. The ConfigureClient…
 * methods unlock an already configured provider on this client, retry up to KEYFILE_PROVIDER_RETRY
 * times and return a bool. Every Configure method first checks the provider's concrete type and
 * returns null or false when it does not match. Each dialog window created here is disposed in a
 * finally block, so returns from inside the try still release it.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Daldevel.Cryptography;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client.Windows;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Services
{
    public sealed class BusinessSecurityProviderService : BusinessSecurityProviderServiceBase
    {
        /// <summary>
        /// Attempt limit for every client-side unlock loop, the shared-passphrase ones included.
        /// After that many invalid entries the method returns false.
        /// </summary>
        private const int KEYFILE_PROVIDER_RETRY = 5;

        public override SecurityProviderConfigurationResult ConfigureCertificateProvider(ISecurityProvider provider, IConnectionDataSource dataSource)
        {
            var certificateProvider = provider as CertificateSecurityProvider;

            // Null, rather than a failed result, signals a provider of another type. A declined
            // dialog or a failed certificate step yields a failed result instead.
            if (certificateProvider == null) return null;


            var window = new SecurityProviderCertificateWindow();

            try
            {
                var result = window.Run();

                if (result == (int)Gtk.ResponseType.Ok)
                {
                    var configuration = new CertificateSecurityProviderConfiguration
                    {
                        Thumbprint = window.Thumbprint,
                        StoreName = window.StoreName,
                        StoreLocation = window.StoreLocation,
                    };

                    var key = UnsafeEncryptionManager.GenerateKey();

                    var certificate = CertificateSecurityProvider.FindCertificate(configuration);

                    if (certificate == null)
                    {
                        return new SecurityProviderConfigurationResult(dataSource, false, null);
                    }

                    // The generated key is encrypted with the certificate into Hash, and
                    // decrypting it straight away proves the certificate can do the reverse step
                    // before anything is stored on the provider.
                    configuration.Hash = CertificateSecurityProvider.EncryptHash(key, certificate);

                    if (configuration.Hash == null)
                    {
                        return new SecurityProviderConfigurationResult(dataSource, false, null);
                    }

                    var decrypt = CertificateSecurityProvider.DecryptHash(configuration.Hash, certificate);

                    if (decrypt == null)
                    {
                        return new SecurityProviderConfigurationResult(dataSource, false, null);
                    }

                    // Provider state changes only after the lookup, encrypt and decrypt checks all
                    // pass, so a failed attempt leaves the provider untouched.
                    certificateProvider.Configuration = configuration;

                    var serializedConfiguration = SerializationManager.SaveObjectToString(configuration);

                    // The session key is kept as the Base64 text of the raw key inside a
                    // SecureString. It is not part of the serialized configuration, which holds
                    // the store details and Hash.
                    certificateProvider.SecureKey = StringUtils.ToSecureString(Convert.ToBase64String(key));

                    return new SecurityProviderConfigurationResult(dataSource, true, serializedConfiguration);
                }
            }
            finally
            {
                window.Dispose();
            }

            // Reached when the dialog returns anything other than Ok.
            return new SecurityProviderConfigurationResult(dataSource, false, null);
        }

        /// <summary>
        /// Same flow as ConfigureCertificateProvider, but for the V2 provider. The key is stored
        /// encrypted as EncryptedKey with no decrypt round-trip check, and the raw key bytes become
        /// the provider's Masterkey.
        /// </summary>
        public override SecurityProviderConfigurationResult ConfigureCertificateProviderV2(ISecurityProvider provider, IConnectionDataSource dataSource)
        {
            var certificateProvider = provider as CertificateSecurityProviderV2;
            if (certificateProvider == null) return null;

            var window = new SecurityProviderCertificateWindow();

            try
            {
                var result = window.Run();
                if (result == (int)Gtk.ResponseType.Ok)
                {
                    var configuration = new CertificateSecurityProviderConfigurationV2
                    {
                        Thumbprint = window.Thumbprint,
                        StoreLocation = window.StoreLocation,
                        StoreName = window.StoreName,
                    };

                    var key = Managed.GenerateKey(32);

                    var certificate = CertificateSecurityProviderV2.FindCertificate(configuration);

                    if (certificate == null)
                    {
                        return new SecurityProviderConfigurationResult(dataSource, false, null);
                    }

                    configuration.EncryptedKey = CertificateSecurityProviderV2.EncryptKey(key, certificate);

                    certificateProvider.Configuration = configuration;

                    var serializedConfiguration = SerializationManager.SaveObjectToString(configuration);

                    certificateProvider.Masterkey = key;

                    return new SecurityProviderConfigurationResult(dataSource, true, serializedConfiguration);
                }
            }
            finally
            {
                window.Dispose();
            }

            return new SecurityProviderConfigurationResult(dataSource, false, null);
        }

        /// <summary>
        /// Unlocks an existing shared-passphrase provider on this client. It derives a key from a
        /// passphrase, checks that key with Validate against the stored configuration and, on
        /// success, optionally persists it.
        /// </summary>
        public override bool ConfigureClientSharedPasswordProvider(ISecurityProvider provider, IConnectionDataSource source, object configuration, bool persist = true)
        {
            var passwordProvider = provider as SharedPasswordSecurityProvider;

            if (passwordProvider == null)
            {
                return false;
            }

            var config = configuration as SharedPasswordSecurityProviderConfiguration;

            if (config == null)
            {
                return false;
            }

            for (int i = 0; i < KEYFILE_PROVIDER_RETRY; i++)
            {
                // On the first attempt, a SQLite source's remembered AuthenticationPassword is
                // tried without prompting; later attempts, and sources without one, prompt the
                // user. Example: a wrong remembered password shows the error once, then attempts 1
                // to 4 prompt, so the user gets four tries.
                var tempPassword = i == 0 ? (source as SQLiteConnectionDataSource)?.AuthenticationPassword : null;
                if (tempPassword == null)
                {
                    // Repository sources label the prompt with their own Name; other sources use
                    // the provider's SourceName.
                    var result = Kernel.UIService.ShowSharePasswordPrompt(source is RepositorySourceAdapter ? source.Name : passwordProvider.SourceName);

                    if (result.Canceled)
                    {
                        return false;
                    }
                    tempPassword = SecretStringUtils.FromString(result.Passphrase);
                }
                // The Base64 text of the key derived without salt is what Validate checks and what
                // SaveKeyData stores.
                var newKey = Convert.ToBase64String(UnsafeAdvancedEncryptionManager.DerivePasswordWithoutSalt(SecretStringUtils.ToString(tempPassword)));
                if (passwordProvider.Validate(config, StringUtils.ToSecureString(newKey)))
                {
                    if (persist)
                    {
                        // When the policy or the SQLite source demands a prompt every time, the
                        // key is kept only in the provider's AlwaysPromptForPassphrase and
                        // Passphrase properties, and any saved key data is deleted.
                        if (BusinessManager.ApplicationService.Policy.AlwaysPromptForPassphrase ||
                            (source is SQLiteConnectionDataSource s && s.AlwaysAskForPassword))
                        {
                            passwordProvider.AlwaysPromptForPassphrase = StringUtils.ToSecureString(newKey);
                            passwordProvider.Passphrase = passwordProvider.AlwaysPromptForPassphrase;
                            SharedPasswordSecurityProvider.DeleteKeyData(source);
                        }
                        else
                        {
                            SharedPasswordSecurityProvider.SaveKeyData(source, newKey);
                        }
                    }
                    // The passphrase is remembered on SQLite sources even when persist is false,
                    // which lets the first attempt of a later call skip the prompt.
                    if (source is SQLiteConnectionDataSource source1)
                    {
                        source1.AuthenticationPassword = tempPassword;
                    }
                    return true;
                }

                // Invalid entries, including a wrong remembered password, show an error and fall
                // through to the next attempt.
                UIManager.ShowErrorMessage(MsgResources.ThePassphraseEnteredIsInvalid);
            }

            return false;
        }

        /// <summary>
        /// Unlocks a V3 shared-passphrase provider by passing the plain passphrase to
        /// ValidatePassphrase. After a match, the provider's Masterkey is saved with the
        /// configuration's ProviderID when persist is set, and cancelling the prompt returns false
        /// at once.
        /// </summary>
        public override bool ConfigureClientSharedPasswordProviderV3(ISecurityProvider provider, IConnectionDataSource dataSource, object configuration, bool persist = true)
        {
            var passwordProvider = provider as SharedPasswordSecurityProviderV3;

            if (passwordProvider == null)
            {
                return false;
            }
            var config = configuration as SharedPasswordSecurityProviderConfigurationV3;
            if (config == null)
            {
                return false;
            }
            for (int i = 0; i < KEYFILE_PROVIDER_RETRY; i++)
            {
                var result = Kernel.UIService.ShowSharePasswordPrompt();
                if (result.Canceled)
                {
                    return false;
                }

                if (passwordProvider.ValidatePassphrase(config, result.Passphrase))
                {
                    if (persist)
                    {
                        SharedPasswordSecurityProviderV3.SaveKeyData(dataSource, passwordProvider.Masterkey, config.ProviderID);
                    }

                    return true;
                }
                UIManager.ShowErrorMessage(MsgResources.ThePassphraseEnteredIsInvalid);
            }
            return false;
        }
        /// <summary>
        /// The passphrase is run through PreparePassphrase and compared with the stored
        /// PassphraseStamp. When persist is set, SaveKeyData receives the raw passphrase rather
        /// than a derived key.
        /// </summary>
        public override bool ConfigureClientSharedPasswordProviderLegacy(ISecurityProvider provider, IConnectionDataSource dataSource, object configuration, bool persist = true)
        {
            var passwordProvider = provider as SharedPasswordSecurityProviderLegacy;
            if (passwordProvider == null)
            {
                return false;
            }
            var config = configuration as SharedPasswordSecurityProviderConfigurationLegacy;
            if (config == null)
            {
                return false;
            }
            for (int i = 0; i < KEYFILE_PROVIDER_RETRY; i++)
            {
                var result = Kernel.UIService.ShowSharePasswordPrompt();
                if (result.Canceled)
                {
                    return false;
                }

                if (SharedPasswordSecurityProviderLegacy.Validate(config.PassphraseStamp, SharedPasswordSecurityProviderLegacy.PreparePassphrase(result.Passphrase)))
                {
                    if (persist)
                    {
                        SharedPasswordSecurityProviderLegacy.SaveKeyData(dataSource, result.Passphrase);
                    }
                    return true;
                }
                UIManager.ShowErrorMessage(MsgResources.ThePassphraseEnteredIsInvalid);
            }
            return false;
        }
        /// <summary>
        /// Builds a new V3 configuration from the dialog's passphrase, local-machine flag and
        /// Parameters. The result also carries the passphrase and the flag beside the serialized
        /// text.
        /// </summary>
        public override SecurityProviderConfigurationResult ConfigureSharedPasswordProviderV3(ISecurityProvider provider, IConnectionDataSource dataSource)
        {
            if (!(provider is SharedPasswordSecurityProviderV3))
            {
                return null;
            }

            var window = new SecurityProviderSharePasswordWindow(provider);

            try
            {
                var result = window.Run();
                if (result == (int)Gtk.ResponseType.Ok)
                {
                    var serializedConfiguration = SerializationManager.SaveObjectToString(new SharedPasswordSecurityProviderConfigurationV3(window.Passphrase, window.IsLocalMachine, window.Parameters));
                    return new SharedPasswordSecurityProviderConfigurationResultV3(dataSource, window.Passphrase, serializedConfiguration, window.IsLocalMachine);
                }
            }
            finally
            {
                window.Dispose();
            }

            return new SecurityProviderConfigurationResult(dataSource, false, null);
        }

        /// <summary>
        /// The dialog path always passes false for the registry flag; the overload below lets a
        /// caller choose it and supply the passphrase without any UI.
        /// </summary>
        public override SecurityProviderConfigurationResult ConfigureSharedPasswordProvider(ISecurityProvider provider, IConnectionDataSource dataSource)
        {
            if (!(provider is SharedPasswordSecurityProvider))
            {
                return null;
            }

            var window = new SecurityProviderSharePasswordWindow(provider);

            try
            {
                var result = window.Run();
                if (result == (int)Gtk.ResponseType.Ok)
                {
                    var serializedConfiguration = SerializationManager.SaveObjectToString(new SharedPasswordSecurityProviderConfiguration(window.Passphrase, false));
                    return new SharedPasswordSecurityProviderConfigurationResult(dataSource, window.Passphrase, serializedConfiguration, false);
                }
            }
            finally
            {
                window.Dispose();
            }

            return new SecurityProviderConfigurationResult(dataSource, false, null);
        }

        public override SecurityProviderConfigurationResult ConfigureSharedPasswordProvider
            (ISecurityProvider provider, IConnectionDataSource dataSource, string passphrase, bool isRegistry)
        {
            if (!(provider is SharedPasswordSecurityProvider))
            {
                return null;
            }

            var serializedConfiguration = SerializationManager.SaveObjectToString(new SharedPasswordSecurityProviderConfiguration(passphrase, isRegistry));
            return new SharedPasswordSecurityProviderConfigurationResult(dataSource, passphrase, serializedConfiguration, isRegistry);
        }

        /// <summary>
        /// A matching legacy provider gets a failed result without any dialog, while other
        /// providers get null.
        /// </summary>
        public override SecurityProviderConfigurationResult ConfigureSharedPasswordProviderLegacy(ISecurityProvider provider, IConnectionDataSource dataSource)
        {
            if (!(provider is SharedPasswordSecurityProviderLegacy))
            {
                return null;
            }

            return new SecurityProviderConfigurationResult(dataSource, false, null);
        }

        /// <summary>
        /// Creates a keyfile provider. GenerateConfiguration yields a configuration and a client
        /// key, the key bytes are written to the chosen path, and the data source's client
        /// configuration records that path.
        /// </summary>
        public override SecurityProviderConfigurationResult ConfigureKeyfileSecurityProvider(ISecurityProvider provider, IConnectionDataSource dataSource)
        {
            if (provider as KeyfileSecurityProvider == null)
            {
                return null;
            }

            var window = new SecurityProviderKeyfileWindow(false);

            try
            {
                var result = window.Run();
                // A cancelled dialog returns a failed result from inside the try, so the window is
                // still disposed in finally.
                if (result != (int)Gtk.ResponseType.Ok)
                {
                    return new SecurityProviderConfigurationResult(dataSource, false, null);
                }

                var filePath = window.FilePath;

                (var configuration, byte[] clientKey) = KeyfileSecurityProvider.GenerateConfiguration();

                // The file is written before the data source is touched. If writing throws, the
                // exception leaves the method and the data source keeps its previous client
                // configuration.
                File.WriteAllBytes(filePath, clientKey);

                var clientConfiguration = new KeyfileSecurityProviderClientConfiguration(filePath);
                var serializedClientConfiguration = SerializationManager.SaveObjectToString(clientConfiguration);
                dataSource.SecurityProviderClientConfiguration = serializedClientConfiguration;

                var serializedConfiguration = SerializationManager.SaveObjectToString(configuration);

                // The returned serialized text is the generated configuration; the client key
                // reaches the result only through the file path.
                return new KeyfileSecurityProviderConfigurationResult(dataSource, filePath, serializedConfiguration);
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Points this client at an existing keyfile. Each attempt opens a fresh dialog, and the
        /// path is accepted when GetMasterkey returns a non-null value for it.
        /// </summary>
        public override bool ConfigureClientKeyfileSecurityProvider(ISecurityProvider provider, IConnectionDataSource dataSource)
        {
            if (provider as KeyfileSecurityProvider == null)
            {
                return false;
            }

            for (int i = 0; i < KEYFILE_PROVIDER_RETRY; i++)
            {
                var window = new SecurityProviderKeyfileWindow(true);
                
                try
                {
                    var result = window.Run();

                    if (result != (int)Gtk.ResponseType.Ok)
                    {
                        return false;
                    }

                    string path = window.FilePath;
                    var clientConfiguration = new KeyfileSecurityProviderClientConfiguration(path);
                    // An exception from GetMasterkey is handled like a null result: the error is
                    // shown and the next attempt begins.
                    try
                    {
                        if (((KeyfileSecurityProvider)provider).GetMasterkey(path) != null)
                        {
                            string serializedClientConfiguration = SerializationManager.SaveObjectToString(clientConfiguration);
                            // The client configuration is written only after the key is confirmed,
                            // so failed attempts leave the data source unchanged.
                            dataSource.SecurityProviderClientConfiguration = serializedClientConfiguration;
                            return true;
                        }

                        UIManager.ShowErrorMessage(MsgResources.TheKeyfileIsInvalid);
                    }
                    catch
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheKeyfileIsInvalid);
                    }
                }
                finally
                {
                    window.Dispose();
                }
            }

            return false;
        }

        public override void EncryptPassphraseFiles(bool oldApplicationPasswordEncrypt)
        {
            // Not implemented on linux. Usage of applicationPasswordEncrypt is not implemented
        }

        /// <summary>
        /// Returns the local application directory whatever the source.
        /// </summary>
        public override string GetConfigurationPath(IConnectionDataSource source)
        {
            return FileManager.LocalApplicationDirectory;
        }

        /// <summary>
        /// Takes the engine of a BaseConnectionDataSource and falls back to EngineCurrencyManager's
        /// DataSourceEngine for any other source.
        /// </summary>
        private static ConnectionEngine Engine(IConnectionDataSource source)
        {
            return source is BaseConnectionDataSource baseConnectionDataSource ? baseConnectionDataSource.Engine : EngineCurrencyManager.DataSourceEngine;
        }
    }
}
