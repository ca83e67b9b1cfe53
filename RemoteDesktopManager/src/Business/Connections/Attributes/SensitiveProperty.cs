using System;

namespace Daldevel.RemoteDesktopManager.Business.Connections.Attributes
{
    /// <summary>
    /// A protected value as stored in place of the plain one: its encrypted data, what it is, and
    /// the entry and vault it was copied from when it comes from another entry.
    /// </summary>
    public class SensitiveProperty
    {
        public string Data { get; set; }

        /// <summary>For a value taken from another entry: the path of the property it is read from there.</summary>
        public string PropertyName { get; set; }

        public string SourceConnectionId { get; set; }

        public string SourceRepositoryId { get; set; }

        public SensitivePropertyType Type { get; set; }

        public bool IsEncrypted()
        {
            return this.Type != SensitivePropertyType.None && !string.IsNullOrEmpty(this.Data);
        }
    }
}
