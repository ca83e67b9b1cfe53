/*
 * Mutable key/value pair with a parameterless constructor and settable properties, which
 * XmlSerializer needs and the read-only KeyValuePair struct lacks.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    public class SerializableKeyValuePair<K, V>
    {
        public SerializableKeyValuePair(K key, V value)
        {
            this.Key = key;
            this.Value = value;
        }

        public SerializableKeyValuePair()
        {
        }

        public K Key
        {
            get;
            set;
        }

        public V Value
        {
            get;
            set;
        }
    }
}
