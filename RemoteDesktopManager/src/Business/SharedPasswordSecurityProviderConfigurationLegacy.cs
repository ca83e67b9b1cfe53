/*
 * Older configuration shape that holds only a passphrase stamp. Its XmlRoot attribute gives it the
 * same root element name as SharedPasswordSecurityProviderConfiguration, so a document written
 * under that name can be deserialized into this type.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [XmlRoot("SharedPasswordSecurityProviderConfiguration")]
    public class SharedPasswordSecurityProviderConfigurationLegacy
    {
        private String passphraseStamp;

        public SharedPasswordSecurityProviderConfigurationLegacy()
        {
        }

        public SharedPasswordSecurityProviderConfigurationLegacy(String passphraseStamp)
        {
            this.PassphraseStamp = passphraseStamp;
        }

        [XmlElement("PassphraseStamp")]
        public String PassphraseStamp
        {
            get { return passphraseStamp; }
            set { passphraseStamp = value; }
        }
    }
}
