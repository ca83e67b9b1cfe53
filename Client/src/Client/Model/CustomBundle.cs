/*
 * Key-value store over a string-keyed dictionary of boxed values, with typed Put and Get pairs; a
 * Put on an existing key replaces the old value, whatever its type.
 */
using System.Collections.Generic;

namespace Client.Model
{
    public class CustomBundle
    {
        private readonly Dictionary<string, object> dico = new Dictionary<string, object>();

        public bool ContainsKey(string key)
        {
            return dico.ContainsKey(key);
        }

        /// <summary>
        /// GetBoolean, GetDouble and GetInt index and unbox directly, so a missing key throws
        /// KeyNotFoundException and a value of another type throws InvalidCastException, even an
        /// int read through GetDouble.
        /// </summary>
        public bool GetBoolean(string key)
        {
            return (bool)dico[key];
        }

        public double GetDouble(string key)
        {
            return (double)dico[key];
        }

        public int GetInt(string key)
        {
            return (int)dico[key];
        }

        public object GetObject(string key)
        {
            if (!dico.ContainsKey(key))
                return null;
            return dico[key];
        }

        public string GetString(string key)
        {
            if (!dico.ContainsKey(key))
                return null;
            // A missing key gives null, and so does a stored value that is not a string, because
            // of the as cast.
            return dico[key] as string;
        }

        public void PutBoolean(string key, bool value)
        {
            dico[key] = value;
        }

        public void PutDouble(string key, double value)
        {
            dico[key] = value;
        }

        /// <summary>
        /// Parses the string and stores it as an int, so GetInt on the same key returns it.
        /// </summary>
        public void PutInt(string key, string value)
        {
            dico[key] = int.Parse(value);
        }

        public void PutObject(string key, object value)
        {
            dico[key] = value;
        }

        public void PutString(string key, string value)
        {
            dico[key] = value;
        }
    }
}
