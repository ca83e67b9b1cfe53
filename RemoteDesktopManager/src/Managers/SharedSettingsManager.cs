using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// Provides methods for saving and retrieving shared settings
/// Shared settings are only first-level deep in Options mgr
/// </summary>
public static class SharedSettingsManager
{
    public static SharedSetting CreateSetting<T>(string name, T value)
    {
        // Bools and enums are stored as their integer form ("1"/"0" for bools), which is what
        // GetValue<T> parses back.
        if (typeof(T) == typeof(bool) || typeof(T).IsEnum)
        {
            return new SharedSetting(name, Convert.ToInt32(value).ToString());
        }

        // A null value is stored as an empty string, and GetValue then returns it as empty rather
        // than falling back to the default.
        if (value == null)
        {
            return new SharedSetting(name, String.Empty);
        }
        else
        {
            return new SharedSetting(name, value.ToString()); 
        }
    }

    public static string GetValue(string name, UserEntity user = null)
    {
        // Without an explicit user, the current data source's user is used; no user means only
        // Options defaults apply.
        user ??= ConnectionManager.DataSource.Context.User.UserEntity;
        
        if (user == null)
        {
            return GetDefaultValue(name);
        }

        // Name lookup ignores case and skips null entries; the first match wins if names repeat.
        var value = !string.IsNullOrEmpty(name)
            ? user.UserProfile.SharedSettingEntities.FirstOrDefault(x => x != null && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase))?.Value
            : null;

        //if NULL return default from Options, if empty return empty string
        value ??= GetDefaultValue(name);

        return value;
    }
    
    /// <summary>
    /// Returns the value from the shared setting matching the name
    /// if the setting is not found, the default is returned
    /// </summary>
    public static T GetValue<T>(string name, UserEntity user = null)
    {
        user ??= ConnectionManager.DataSource.Context.User.UserEntity;

        if (user == null)
        {
            return GetDefaultValue<T>(name);
        }

        var value = !string.IsNullOrEmpty(name) 
            ? user.UserProfile.SharedSettingEntities.FirstOrDefault(x => x != null && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase))?.Value
            : null;
        
        if (value == null)
        {
            return GetDefaultValue<T>(name);
        }

        T result;

        try
        {
            if (typeof(T).IsEnum)
            {
                if (!int.TryParse(value, out var enumValue))
                {
                    return GetDefaultValue<T>(name);
                }
                
                // The stored text is the enum's underlying integer, so boxing the int and casting
                // works only for int-backed enums; any other cast failure falls to the catch
                // below.
                result = (T)(object)enumValue;
            }
            else if (typeof(T) == typeof(bool))
            {
                if (!int.TryParse(value, out var intValue))
                {
                    return GetDefaultValue<T>(name);
                }
                
                // Any nonzero stored integer reads as true, e.g. "2" gives true.
                result = (T)(object)Convert.ToBoolean(intValue);
            }
            else
            {
                // Other types are converted from the stored text; a failed conversion falls to the
                // catch below and yields the Options default.
                result = (T)Convert.ChangeType(value, typeof(T));
            }
        }
        catch
        {
            return GetDefaultValue<T>(name);
        }

        return result;
    }

    /// <summary>
    /// Whether shared settings are supported by the specified data source (or the active one)
    /// </summary>
    public static bool IsSupported(BaseConnectionDataSource dataSource = null)
    {
        dataSource ??= ConnectionManager.DataSource;
        
        if (dataSource == null)
        {
            return false;
        }
        
        return dataSource.SharedSettingsSupported;
    }

    /// <summary>
    /// Replaces all existing shared settings with the new settings, saves upstream
    /// </summary>
    public static void SaveSettings(SharedSetting[] newSettings, ConnectionEngine engine)
    {
        var dataSource = engine?.DataSource;

        if (!IsSupported(dataSource))
        {
            return;
        }

        var user = dataSource?.Context?.User?.UserEntity;
        
        if (user == null)
        {
            return;
        }

        // A null newSettings array throws here, after the support and user checks have passed.
        var newSettingsList = newSettings.ToList();
        var existingSettings = user.UserProfile.SharedSettingEntities;

        // Existing settings whose names are not among the new ones are kept, so a save merges by
        // name (ignoring case) instead of dropping settings; names in the new array win.
        foreach (var setting in existingSettings)
        {
            if (setting != null && !newSettingsList.Any(s => string.Equals(s.Name, setting.Name, StringComparison.OrdinalIgnoreCase)))
            {
                newSettingsList.Add(setting);
            }
        }

        user.UserProfile.SharedSettingEntities = newSettingsList.ToArray();
        dataSource.SaveSharedSettings(user.UserProfile);
    }

    private static string GetDefaultValue(string name)
    {
        try
        {
            // Missing properties or reflection failures are logged and give an empty string.
            var value = ReflectionUtils.GetPropertyValue(OptionManager.Options, name);
            
            if (value != null)
            {
                return value.ToString();
            }
        }
        catch (Exception ex)
        {
            LogManager.LogDebug(ex, false, true);
        }

        return String.Empty;
    }

    private static T GetDefaultValue<T>(string name)
    {
        try
        {
            var value = ReflectionUtils.GetPropertyValue(OptionManager.Options, name, true, true);
            
            if (value != null)
            {
                return (T)value;
            }
      
            // These names get fixed fallbacks when reflection finds no value, so the cast to T
            // unboxes a matching type.
            switch (name)
            {
                case nameof(OptionManager.Options.TreeViewHideArchivedEntries):
                case nameof(OptionManager.Options.TreeViewHideDisabledEntries):
                case nameof(OptionManager.Options.TreeViewHideExpiredEntries):
                    return (T)(object)Convert.ToBoolean(int.Parse("0")); // bugfix for T unboxing bool
                case nameof(OptionManager.Options.WebBrowserExtensionMode):
                    return (T)(object)int.Parse("1"); // bugfix for T unboxing int
                case nameof(OptionManager.Options.PamAutoCheckIn):
                    return (T)(object)int.Parse("0"); // bugfix for T unboxing int
            }

            // Names not listed above give default(T), e.g. false or 0.
            return default;
        }
        catch (Exception ex)
        {
            LogManager.LogDebug(ex, false, true);
            return default;
        }
    }
}
