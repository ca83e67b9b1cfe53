/*
 * Carries the outcome of configuring a shared-passphrase provider for a data source, with the
 * passphrase already converted by PreparePassphrase into the form Validate and the keychain entry
 * use.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SharedPasswordSecurityProviderConfigurationResult : SecurityProviderConfigurationResult
    {
        private String passphrase;
        private Boolean isRegistry = false;

        public SharedPasswordSecurityProviderConfigurationResult(IConnectionDataSource dataSource, String passphrase, String configuration, bool isRegistry = false)
            : base(dataSource, true, configuration)
        {
            // The raw passphrase is not kept; only its prepared Base64 form is.
            this.Passphrase = SharedPasswordSecurityProvider.PreparePassphrase(passphrase);
            this.IsRegistry = isRegistry;
        }

        public String Passphrase
        {
            get { return passphrase; }
            private set { passphrase = value; }
        }

        public Boolean IsRegistry
        {
            get { return isRegistry; }
            private set { isRegistry = value; }
        }

        public override void Persist()
        {
            // The keychain entry is written before the base persistence runs, and SaveKeyData's
            // return value is not acted on.
            var success = SharedPasswordSecurityProvider.SaveKeyData(this.DataSource, this.Passphrase, this.IsRegistry);
            base.Persist();
        }

    }
}
