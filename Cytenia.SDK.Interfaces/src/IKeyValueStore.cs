/*
 * Declares storage that saves and reads byte-array or string values under string keys.
 */
namespace Cytenia.SDK.Interfaces {
    public interface IKeyValueStore {
        byte[] GetByteValue(string key);
        string GetStringValue(string key);
        void SaveByteValue(string key, byte[] value);
        void SaveStringValue(string key, string value);
    }
}
