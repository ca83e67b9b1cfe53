/*
 * Describes a credential property: domain, username, password, source credential and password
 * template settings. Setting Password rates its strength through PasswordQualityHelper. Encrypt
 * and Decrypt transform the stored password through a HubInstance, and ToString renders a summary
 * with the password masked.
 */
using System;

using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Instances;

namespace Daldevel.Hub.Interoperability.Entities.Entries.Property
{
    public class PropCredential : ISensitiveDataHolder
    {
        private string _Password;
        public string Domain { get; set; }
        public string Password
        {
            get => _Password;
            set
            {
                _Password = value;

                // A null password keeps the previous PasswordQuality, which starts as Fair.
                if (value is not null)
                {
                    PasswordQuality = PasswordQualityHelper.GetZxcvbnPasswordStrength(_Password);
                }
            }
        }
        public Guid SourceCredentialID { get; set; }
        public string Username { get; set; }
        public Guid PasswordTemplateID { get; set; } = Guid.Empty;
        public PasswordTemplateEnforcementEnum passwordTemplateEnforcementEnum { get; set; }
        public PasswordTemplateSelectionEnum PasswrodTemplateSelectionEnum { get; set; }

        internal PasswordQualityEstimator? PasswordQuality { get; set; } = PasswordQualityEstimator.Fair;

        public void Decrypt(HubInstance instance)
        {
            // Writes the backing field directly, so the result bypasses the setter and
            // PasswordQuality is not recalculated; Encrypt does the same.
            _Password = instance.DecryptPassword(Password);
        }

        public void Encrypt(HubInstance instance)
        {
            _Password = instance.EncryptPassword(_Password);
        }

        public override string ToString()
        {
            string desc = "";

            if ((Domain is not null) && (Domain != String.Empty))
            {
                desc += "Domain: " + Domain + ", ";
            }

            if ((Password is not null) && (Password != String.Empty))
            {
                // Only the presence of a password is shown; its text never enters the string.
                desc += "Password: ******** , ";
            }

            if (SourceCredentialID != Guid.Empty)
            {
                desc += "SourceCredentialId: " + SourceCredentialID.ToString() + " , ";
            }

            if ((Username is not null) && (Username != String.Empty))
            {
                desc += "Username: " + Username + " , ";
            }

            // Enum.GetName yields null for a value with no named member, which concatenates as
            // empty text. This label and the final validation label are therefore always present,
            // while the others appear only when set.
            desc += "Password Source: " + Enum.GetName(typeof(PasswordTemplateSelectionEnum), PasswrodTemplateSelectionEnum) + " , ";

            if (PasswordTemplateID != Guid.Empty)
            {
                desc += "Password Template Id: " + PasswordTemplateID.ToString() + " , ";
            }

            desc += "Password Validation: " + Enum.GetName(typeof(PasswordTemplateEnforcementEnum), passwordTemplateEnforcementEnum);

            return desc;
        }

    }
}
