/*
 * Carries a configuration outcome for the legacy provider. Unlike the current result, it keeps the
 * passphrase exactly as given, and Persist hands it to
 * SharedPasswordSecurityProviderLegacy.SaveKeyData before the base persistence.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SharedPasswordSecurityProviderConfigurationResultLegacy : SecurityProviderConfigurationResult
    {
        private String passphrase;

        public SharedPasswordSecurityProviderConfigurationResultLegacy(IConnectionDataSource dataSource, String passphrase, String configuration)
            : base(dataSource, true, configuration)
        {
            // No PreparePassphrase conversion is applied here.
            this.Passphrase = passphrase;
        }

        public String Passphrase
        {
            get { return passphrase; }
            private set { passphrase = value; }
        }

        public override void Persist()
        {
            var success = SharedPasswordSecurityProviderLegacy.SaveKeyData(this.DataSource, this.Passphrase);
            base.Persist();
        }

    }
}
