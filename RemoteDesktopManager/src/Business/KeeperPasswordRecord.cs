/*
 * Wraps a Keeper legacy PasswordRecord behind IKeeperRecord. Title, login, password and uid fall
 * back to empty strings when the record is null. The OTP, domain and private key are taken from
 * the Totp and Custom fields, with failures turned into defaults or null.
 */
using Daldevel.RemoteDesktopManager.Managers;
using KeeperSecurity.Vault;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class KeeperPasswordRecord : IKeeperRecord
    {
        private readonly PasswordRecord record;

        public KeeperPasswordRecord(PasswordRecord record)
        {
            this.record = record;
        }

        public bool ContainsOTP => !string.IsNullOrEmpty(record?.Totp);

        /// <summary>
        /// Only the values are collected, in record order; field names are dropped.
        /// </summary>
        public string[] CustomFields
        {
            get
            {
                var customFields = new List<string>();

                foreach (var customField in record.Custom)
                {
                    customFields.Add(customField.Value);
                }

                return customFields.ToArray();
            }
        }

        public FolderNode Folder { get; set; }

        public string Login => record?.Login ?? string.Empty;

        /// <summary>
        /// A TOTP string that fails to parse yields the default OTP info, as does a record without
        /// one.
        /// </summary>
        public OTPInfo OTPInfo
        {
            get
            {
                try
                {
                    return (ContainsOTP ? OtpHelper.ParseOTPString(record.Totp) : OtpHelper.GetDefaultOTPInfo());
                }
                catch (Exception e)
                {
                    return OtpHelper.GetDefaultOTPInfo();
                }
            }
        }

        public string Password => record?.Password ?? string.Empty;

        public string Title => record?.Title ?? string.Empty;

        public string Uid => record?.Uid ?? string.Empty;

        public string Url => record.Link;


        /// <summary>
        /// The custom field whose Name matches the entry's configured domain field name, ignoring
        /// case, supplies the value. For example, a configured name "Domain" matches a field named
        /// "domain". Null is returned when nothing matches or an exception occurs.
        /// </summary>
        public string GetDomain(CredentialsConnection credentialsConnection)
        {
            try
            {
                if (record?.Custom == null || record.Custom.Count <= 0 || record.Custom.All(x => !string.Equals(x.Name, credentialsConnection.KeeperDomainCustomFieldName, StringComparison.OrdinalIgnoreCase)))
                {
                    return null;
                }

                return record.Custom.FirstOrDefault(x => string.Equals(x.Name, credentialsConnection.KeeperDomainCustomFieldName, StringComparison.OrdinalIgnoreCase))?.Value;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// A custom field matched by name, ignoring case, is returned as an OpenSSH-format key. A
        /// missing field, a null value or an exception gives null.
        /// </summary>
        public DataPrivateKey GetPrivateKey(CredentialsConnection credentialsConnection)
        {
            try
            {
                if (record?.Custom == null || record.Custom.Count <= 0 || record.Custom.All(x => !string.Equals(x.Name, credentialsConnection.KeeperPrivateKeyCustomFieldName, StringComparison.OrdinalIgnoreCase)))
                {
                    return null;
                }

                var privateKeyField = record.Custom.FirstOrDefault(x => string.Equals(x.Name, credentialsConnection.KeeperPrivateKeyCustomFieldName, StringComparison.OrdinalIgnoreCase));

                if(privateKeyField?.Value == null)
                {
                    return null;
                }

                return new DataPrivateKey()
                {
                    PrivateKeyData = privateKeyField.Value,
                    PrivateKeyType = PrivateKeyType.OpenSSHFormat
                };
            }
            catch (Exception e)
            {
                return null;
            };
        }
    }
}
