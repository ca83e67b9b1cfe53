using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Business.Connections.Attributes
{
    /// <summary>
    /// One protected value of an entry: the settings object and property that hold it, with the
    /// value read as a SensitiveProperty.
    /// </summary>
    public class SensitivePropertyInstance
    {
        public SensitivePropertyInstance(object owner, PropertyInfo info, SensitiveProperty property)
        {
            this.Owner = owner;
            this.Info = info;
            this.Property = property;
        }

        public PropertyInfo Info { get; }

        public object Owner { get; }

        public SensitiveProperty Property { get; }

        /// <summary>Writes a plain value into the property that holds this protected value.</summary>
        public void SetValue(string value)
        {
            this.Info.SetValue(this.Owner, value);
        }

        /// <summary>
        /// Encrypted with the keys of another entry, the one it was copied from.
        /// </summary>
        public bool IsForeign(Connection connection)
        {
            return this.Property.IsEncrypted() && !string.IsNullOrEmpty(this.Property.SourceConnectionId)
                && !string.Equals(this.Property.SourceConnectionId, connection.ID.ToString(), System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
