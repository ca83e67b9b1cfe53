using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business.Connections.Attributes;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The entry's protected values: its passwords (a property marked as one, or a plain-text
    /// property kept encrypted in its Safe* twin) and its other sensitive fields. Where the Hub
    /// keeps an entry, each such value is stored as a SensitiveProperty encrypted with the entry's
    /// own password or sensitive key.
    /// </summary>
    public partial class Connection
    {
        private SensitivePropertyInstance[] preparedPasswords;
        private SensitivePropertyInstance[] preparedSensitives;

        /// <summary>
        /// Sensitive fields are decrypted even where the user could not view them.
        /// </summary>
        public static bool ForceResolveSensitives { get; set; }

        [XmlIgnore]
        public bool PasswordResolved { get; set; }

        [XmlIgnore]
        public bool SensitiveResolved { get; set; }

        public static SensitivePropertyInstance[] GetPasswordInstances(Connection connection)
        {
            return connection.preparedPasswords ?? FindInstances(connection, SensitivePropertyType.Password);
        }

        public static SensitivePropertyInstance[] GetSensitiveInstances(Connection connection)
        {
            return connection.preparedSensitives ?? FindInstances(connection, SensitivePropertyType.Sensitive);
        }

        /// <summary>
        /// Reads a stored value: a SensitiveProperty's JSON, or a plain value (not encrypted).
        /// </summary>
        public static SensitiveProperty LoadSensitivePropertyFromValue(string value)
        {
            if (!string.IsNullOrEmpty(value) && value.TrimStart().StartsWith("{", StringComparison.Ordinal))
            {
                try
                {
                    var property = JsonManager.LoadObjectFromString<SensitiveProperty>(value);
                    if (property != null)
                    {
                        return property;
                    }
                }
                catch (Newtonsoft.Json.JsonException)
                {
                }
            }

            return new SensitiveProperty { Data = value, Type = SensitivePropertyType.None };
        }

        public void DecryptPasswords(byte[] passwordKey, byte[] sensitiveKey = null)
        {
            foreach (var instance in GetPasswordInstances(this).Where(i => i.Property.IsEncrypted()))
            {
                this.SetSensitivePropertyValueFromString(instance, this.DecryptForeignSensitiveOrPassword(instance.Property, passwordKey, sensitiveKey));
            }

            this.PasswordResolved = true;
            this.preparedPasswords = null;
        }

        public void DecryptSensitives(byte[] sensitiveKey)
        {
            foreach (var instance in GetSensitiveInstances(this).Where(i => i.Property.IsEncrypted()))
            {
                this.SetSensitivePropertyValueFromString(instance, this.DecryptForeignSensitiveOrPassword(instance.Property, null, sensitiveKey));
            }

            this.SensitiveResolved = true;
            this.preparedSensitives = null;
        }

        /// <summary>
        /// The plain value of a protected one: a password is decrypted with the password key (or
        /// else the sensitive key), any other with the sensitive key; the stored data when neither
        /// key opens it.
        /// </summary>
        public string DecryptForeignSensitiveOrPassword(SensitiveProperty property, byte[] passwordKey, byte[] sensitiveKey = null)
        {
            if (property == null || !property.IsEncrypted())
            {
                return property?.Data;
            }

            foreach (var key in property.Type == SensitivePropertyType.Password ? new[] { passwordKey, sensitiveKey } : new[] { sensitiveKey, passwordKey })
            {
                if (key != null && key.Length > 0 && Managed.DecryptWithKeyAsUtf8String(property.Data, key) is { } value)
                {
                    return value;
                }
            }

            return property.Data;
        }

        public void EncryptPasswords(byte[] passwordKey)
        {
            this.EncryptInstances(GetPasswordInstances(this), passwordKey, SensitivePropertyType.Password);
        }

        public void EncryptSensitives(byte[] sensitiveKey)
        {
            this.EncryptInstances(GetSensitiveInstances(this), sensitiveKey, SensitivePropertyType.Sensitive);
        }

        public bool IsAnyPasswordEncrypted()
        {
            return GetPasswordInstances(this).Any(i => i.Property.IsEncrypted());
        }

        public bool IsAnySensitiveEncrypted()
        {
            return GetSensitiveInstances(this).Any(i => i.Property.IsEncrypted());
        }

        /// <summary>
        /// Finds the protected values once, so that resolving them many times doesn't search again.
        /// </summary>
        public void PreparePasswords()
        {
            this.preparedPasswords = FindInstances(this, SensitivePropertyType.Password);
        }

        public void PrepareSensitives()
        {
            this.preparedSensitives = FindInstances(this, SensitivePropertyType.Sensitive);
        }

        public void SetSensitivePropertyValueFromString(SensitivePropertyInstance instance, string value)
        {
            instance.Info.SetValue(instance.Owner, value);
        }

        private static SensitivePropertyInstance[] FindInstances(Connection connection, SensitivePropertyType type)
        {
            var owners = new List<object> { connection };
            owners.AddRange(typeof(Connection).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => typeof(BaseConnection).IsAssignableFrom(f.FieldType))
                .Select(f => f.GetValue(connection))
                .Where(o => o != null));

            var result = new List<SensitivePropertyInstance>();
            foreach (var owner in owners)
            {
                foreach (var info in owner.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (info.PropertyType != typeof(string) || !info.CanRead || !info.CanWrite || info.GetIndexParameters().Length > 0)
                    {
                        continue;
                    }

                    var marked = info.GetCustomAttribute<SensitivePropertyAttribute>()?.Type;
                    bool isPassword = marked == SensitivePropertyType.Password
                        || (marked == null && owner.GetType().GetProperty("Safe" + info.Name) != null);
                    if (type == SensitivePropertyType.Password ? isPassword : marked == type)
                    {
                        result.Add(new SensitivePropertyInstance(owner, info, LoadSensitivePropertyFromValue(info.GetValue(owner) as string)));
                    }
                }
            }

            return result.ToArray();
        }

        private void EncryptInstances(IEnumerable<SensitivePropertyInstance> instances, byte[] key, SensitivePropertyType type)
        {
            foreach (var instance in instances.Where(i => !i.Property.IsEncrypted() && !string.IsNullOrEmpty(i.Property.Data)))
            {
                var property = new SensitiveProperty { Data = Managed.EncryptWithKeyAsBase64String(instance.Property.Data, key), Type = type };
                this.SetSensitivePropertyValueFromString(instance, JsonManager.SaveObjectToString(property, Newtonsoft.Json.Formatting.None));
            }

            if (type == SensitivePropertyType.Password)
            {
                this.preparedPasswords = null;
            }
            else
            {
                this.preparedSensitives = null;
            }
        }
    }
}
