/*
 * Backs the Cytenia SDK's key-value storage with the CyteniaSettings dictionary in
 * OptionManager.OptionSensitive, one shared instance for the whole process. Byte values are kept
 * as UTF-8 strings, and saving a null or empty value removes the key instead of storing it.
 */
using System.Collections.Generic;
using System.Text;
using Cytenia.SDK.Interfaces;

namespace Daldevel.RemoteDesktopManager.Managers;

// This class is used to store/retrieve cytenia settings
public class CyteniaSettingsStorage : IKeyValueStore
{
    private static CyteniaSettingsStorage instance;
    
    private CyteniaSettingsStorage()
    {
    }

    public static CyteniaSettingsStorage Instance
    {
        get {  return instance ??= new CyteniaSettingsStorage(); }
    }


    public byte[] GetByteValue(string key)
    {
        if (OptionManager.OptionSensitive.CyteniaSettings.TryGetValue(key, out var value))
        {
            // Bytes are rebuilt from the stored string, so a byte value and a string value saved
            // under the same key read back as each other.
            return Encoding.UTF8.GetBytes(value);
        }
        
        return null;
    }

    public string GetStringValue(string key)
    {
        // A missing key gives null rather than throwing.
        return OptionManager.OptionSensitive.CyteniaSettings.GetValueOrDefault(key);
    }

    public void SaveByteValue(string key, byte[] value)
    {
        // Null and zero-length arrays both delete the key, so reading it afterwards returns null,
        // not an empty array.
        if (value == null || value.Length < 1)
        {
            OptionManager.OptionSensitive.CyteniaSettings.Remove(key);
            return;
        }

        // A later GetByteValue returns the same bytes only when they were valid UTF-8 to begin
        // with.
        OptionManager.OptionSensitive.CyteniaSettings[key] = Encoding.UTF8.GetString(value);
    }

    public void SaveStringValue(string key, string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            OptionManager.OptionSensitive.CyteniaSettings.Remove(key);
            return;
        }

        OptionManager.OptionSensitive.CyteniaSettings[key] = value;
    }
}
