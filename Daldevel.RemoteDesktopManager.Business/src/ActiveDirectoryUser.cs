/*
 * Builds a user object from an Active Directory entry and fills its password, last-logon,
 * disabled, contact and lock details once, during construction. The base constructor receives the
 * entry and an empty string first. The two injected delegates are then stored before
 * InitializeUser runs, because InitializeUser reads them. Any exception while reading attributes
 * is logged, and the properties not yet assigned keep their defaults.
 */
using System.DirectoryServices;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business;

public sealed class ActiveDirectoryUser : ActiveDirectorySamAccountObject
{
    /// <summary>
    /// Turns the pwdLastSet large-integer value into a number; when this delegate is null,
    /// MustChangePasswordAtNextLogon stays false.
    /// </summary>
    private readonly Func<object, long?> convertADSLargeIntegerToLongFunc;
    private readonly Func<DirectoryEntry, bool> isLockedFunc;

    public ActiveDirectoryUser(DirectoryEntry directoryEntry, Func<DirectoryEntry, bool> isLockedFunc, Func<object, long?> convertADSLargeIntegerToLongFunc, Action<Exception> errorLogger)
        : base(directoryEntry, string.Empty, errorLogger)
    {
        this.isLockedFunc = isLockedFunc;
        this.convertADSLargeIntegerToLongFunc = convertADSLargeIntegerToLongFunc;
        InitializeUser(directoryEntry);
    }

    private static DateTime? GetLastLogon(DirectoryEntry user)
    {
        var fileTime = user.Properties["LastLogon"].Value;
        if (fileTime == null) return null;
        
        // LastLogon arrives as a COM large integer, so its two 32-bit halves are read through
        // reflection.
        var highParts = (int)fileTime.GetType().InvokeMember("HighPart", System.Reflection.BindingFlags.GetProperty, null, fileTime, null);
        var lowParts = (int)fileTime.GetType().InvokeMember("LowPart", System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Public, null, fileTime, null);
        // Casting the low half to uint prevents sign extension. HighPart 1 and LowPart -1 give
        // 0x1FFFFFFFF = 8589934591, whereas a signed cast would set every high bit and the OR
        // would give -1.
        var valueOfFileTime = ((long)highParts << 32) | (uint)lowParts;

        // Zero means no logon was recorded; returning null keeps LastLogon unset rather than
        // showing the file-time epoch.
        if (valueOfFileTime <= 0)
        {
            return null;
        }

        return DateTime.FromFileTime(valueOfFileTime);
    }

    private bool GetMustChangePasswordAtNextLogon(DirectoryEntry user)
    {
        if (user.Properties["pwdLastSet"].Value == null)
        {
            return false;
        }

        var convertedValue = convertADSLargeIntegerToLongFunc?.Invoke(user.Properties["pwdLastSet"].Value);
        // Active Directory stores 0 in pwdLastSet to force a password change at next logon; a null
        // conversion result also gives false.
        return convertedValue is 0;
    }

    private void InitializeUser(DirectoryEntry user)
    {
        try
        {
            if (user == null) return;

            MustChangePasswordAtNextLogon = GetMustChangePasswordAtNextLogon(user);

            if (GetLastLogon(user) != null)
            {
                LastLogon = GetLastLogon(user);
            }

            var userFlags = user.Properties["userAccountControl"].Value;

            if (userFlags != null)
            {
                var flagSum = (int)userFlags;
                // Bit value 2 of userAccountControl is the account-disabled flag: 514 (512 + 2)
                // gives true, and 512 gives false.
                Disabled = Convert.ToBoolean(flagSum & 2L);
            }

            //Extended properties.
            Email = user.Properties["mail"].Value?.ToString() ?? string.Empty;
            DisplayName = user.Properties["displayName"].Value?.ToString() ?? string.Empty;
            SAMAccountName = user.Properties["SamAccountName"].Value?.ToString() ?? string.Empty;
            IsLocked = isLockedFunc?.Invoke(user) ?? false;
        }
        catch (Exception ex)
        {
            BusinessManager.LogService.LogSilentError(ex);
        }
    }
}
