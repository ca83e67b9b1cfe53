/*
 * Adapts Keeper typed records to IKeeperRecord by looking up fields by name or label. The base
 * class finds the OTP, URL, domain and private key and returns empty login and password.
 * KeeperLoginRecord fills login and password from its "login" and "password" fields. Failures in
 * OTP, domain and key lookup give defaults or null.
 */
using Daldevel.RemoteDesktopManager.Managers;
using KeeperSecurity.Vault;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class KeeperTypedRecord : IKeeperRecord
    {
        protected TypedRecord record;

        /// <summary>
        /// True only when a field named "oneTimeCode", ignoring case, has a non-empty text value.
        /// </summary>
        public bool ContainsOTP
        {
            get
            {
                if (record?.Fields != null && record.Fields.Count > 0)
                {
                    return record.Fields.Any(x => string.Equals(x.FieldName, "oneTimeCode", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(x.ObjectValue?.ToString()));
                }

                return false;
            }
        }

        /// <summary>
        /// Values that are not strings become null entries, because of the as cast, so the array
        /// length still equals the number of custom fields.
        /// </summary>
        public string[] CustomFields
        {
            get
            {
                var customFields = new List<string>();

                foreach (var customField in record.Custom)
                {
                    customFields.Add(customField.ObjectValue as string);
                }

                return customFields.ToArray();
            }
        }

        public FolderNode Folder { get; set; }

        /// <summary>
        /// Defaults for records that carry no login fields; subclasses override them.
        /// </summary>
        public virtual string Login => string.Empty;

        public OTPInfo OTPInfo
        {
            get
            {
                try
                {
                    // Both checks route to the default OTP info; parse exceptions below do the
                    // same.
                    if (!ContainsOTP || record == null)
                    {
                        return OtpHelper.GetDefaultOTPInfo();
                    }

                    var otpField = record.Fields.FirstOrDefault(x => string.Equals(x.FieldName, "oneTimeCode", StringComparison.OrdinalIgnoreCase));

                    if (otpField == null || otpField.ObjectValue?.ToString() == null)
                    {
                        return OtpHelper.GetDefaultOTPInfo();
                    }

                    return OtpHelper.ParseOTPString(otpField.ObjectValue?.ToString());
                }
                catch (Exception e)
                {
                    return OtpHelper.GetDefaultOTPInfo();
                }
            }
        }

        public virtual string Password => string.Empty;

        public string Title => record?.Title ?? string.Empty;

        public string Uid => record?.Uid ?? string.Empty;

        /// <summary>
        /// The first field named exactly "url", case-sensitive, wins. A non-string value gives
        /// null, and no such field gives an empty string.
        /// </summary>
        public string Url
        {
            get
            {
                foreach (var item in record.Fields)
                {
                    if (item.FieldName == "url")
                    {
                        return item.ObjectValue as string;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Typed custom fields are matched by FieldLabel, not FieldName, ignoring case. The value
        /// is turned into a string, and a miss or an exception gives null.
        /// </summary>
        public string GetDomain(CredentialsConnection credentialsConnection)
        {
            try
            {
                if (record?.Custom == null || record.Custom.Count <= 0 || record.Custom.All(x => !string.Equals(x.FieldLabel, credentialsConnection.KeeperDomainCustomFieldName, StringComparison.OrdinalIgnoreCase)))
                {
                    return null;
                }

                return record.Custom.FirstOrDefault(x => string.Equals(x.FieldLabel, credentialsConnection.KeeperDomainCustomFieldName, StringComparison.OrdinalIgnoreCase))?.ObjectValue?.ToString();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Same label lookup as GetDomain. The text value is wrapped as an OpenSSH-format key, or
        /// null when it is missing.
        /// </summary>
        public DataPrivateKey GetPrivateKey(CredentialsConnection credentialsConnection)
        {
            try
            {
                if (record?.Custom == null || record.Custom.Count <= 0 || record.Custom.All(x => !string.Equals(x.FieldLabel, credentialsConnection.KeeperPrivateKeyCustomFieldName, StringComparison.OrdinalIgnoreCase)))
                {
                    return null;
                }

                var privateKeyField = record.Custom.FirstOrDefault(x => string.Equals(x.FieldLabel, credentialsConnection.KeeperPrivateKeyCustomFieldName, StringComparison.OrdinalIgnoreCase));

                if (privateKeyField == null || privateKeyField.ObjectValue?.ToString() == null)
                {
                    return null;
                }

                return new DataPrivateKey()
                {
                    PrivateKeyData = privateKeyField.ObjectValue?.ToString(),
                    PrivateKeyType = PrivateKeyType.OpenSSHFormat
                };
            }
            catch (Exception e)
            {
                return null;
            };
        }
    }

    /// <summary>
    /// Reads login and password from typed fields whose names match exactly, case-sensitive. When a
    /// field is absent these return null rather than the base class's empty string.
    /// </summary>
    public class KeeperLoginRecord : KeeperTypedRecord
    {
        public KeeperLoginRecord(TypedRecord record)
        {
            this.record = record;
        }

        public override string Login
        {
            get
            {
                var result = this.record.Fields.FirstOrDefault(x => x.FieldName == "login");
                return result?.ObjectValue?.ToString();
            }
        }

        public override string Password
        {
            get
            {
                var result = this.record.Fields.FirstOrDefault(x => x.FieldName == "password");
                return result?.ObjectValue?.ToString();
            }
        }
    }
}
