/*
 * Provides static entry points over an optional IRemoteManagementService, plus a hook that
 * registers remote commands. Each RemoteManagementManager method forwards to Service when one is
 * assigned. Otherwise the text methods return their input unchanged, the date and time methods
 * format with built-in defaults, and the logging methods do nothing. Service is checked on every
 * call, so behaviour follows whatever is assigned at that moment. WmiManager returns fixed results
 * and performs no query.
 */
using System;
using System.Globalization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteManagement.Commands;
using Daldevel.Utils;

namespace Daldevel.RemoteManagement
{
    public static class WmiManager
    {
        public static bool ContainsCameraID(string ids)
        {
            return false;
        }

        internal static string[] GetConnectedCameras()
        {
            return string.Empty.ToSingleArray();
        }
    }

    public static class RemoteManagementManager
    {
        /// <summary>
        /// Every method below reads this property on each call, so a null value selects that
        /// method's fallback path.
        /// </summary>
        public static IRemoteManagementService Service { get; set; }

        public static string DecryptBasic(string encryptedText, string key)
        {
            // Without a service the text comes back still encrypted.
            if (RemoteManagementManager.Service == null)
                return encryptedText;

            return RemoteManagementManager.Service.DecryptBasic(encryptedText, key);
        }

        public static string EncryptBasic(string value, string key)
        {
            // Without a service the value is returned unencrypted, exactly as given.
            if (RemoteManagementManager.Service == null)
                return value;

            return RemoteManagementManager.Service.EncryptBasic(value, key);
        }

        public static string EnsureDomain(string userName, string domain)
        {
            if (RemoteManagementManager.Service == null)
                return userName;

            return RemoteManagementManager.Service.EnsureDomain(userName, domain);
        }

        public static string FormatDate(DateTime date)
        {
            // The invariant culture keeps the fallback output identical whatever the current
            // thread culture is.
            if (RemoteManagementManager.Service == null)
                return date.ToString(CultureInfo.InvariantCulture);

            return RemoteManagementManager.Service.FormatDate(date);
        }

        public static string GetDomain(string username)
        {
            // The fallback returns the whole username rather than a domain part.
            if (RemoteManagementManager.Service == null)
                return username;

            return RemoteManagementManager.Service.GetDomain(username);
        }

        public static void LogDebug(Exception exception)
        {
            if (RemoteManagementManager.Service == null)
                return;

            RemoteManagementManager.Service.LogDebug(exception);
        }

        public static void LogDebug(string message)
        {
            if (RemoteManagementManager.Service == null)
                return;

            RemoteManagementManager.Service.LogDebug(message);
        }

        public static void LogProfiler(string profilerText)
        {
            if (RemoteManagementManager.Service == null)
                return;

            RemoteManagementManager.Service.LogProfiler(profilerText);
        }

        public static string TrimDomain(string username)
        {
            if (RemoteManagementManager.Service == null)
                return username;

            return RemoteManagementManager.Service.TrimDomain(username);
        }

        public static string FormatTimeSpan(TimeSpan toTimeSpan)
        {
            // The fallback uses TimeSpan's constant format, e.g. 1 day 2 hours gives "1.02:00:00".
            if (RemoteManagementManager.Service == null)
                return toTimeSpan.ToString();

            return RemoteManagementManager.Service.FormatTimeSpan(toTimeSpan);
        }

        public static string FormatDateTime(DateTime toDateTime)
        {
            if (RemoteManagementManager.Service == null)
                return toDateTime.ToString(CultureInfo.InvariantCulture);

            return RemoteManagementManager.Service.FormatDateTime(toDateTime);
        }
    }

    public static class RemoteCommandDispatcherInitializer
    {
        /// <summary>
        /// Must run before the dispatcher can handle the Wake-on-LAN command, which is routed by
        /// its Name.
        /// </summary>
        public static void Initialize()
        {
            RemoteCommandDispatcher.Register(new WakeOnLANSendMagicPacketCommand());
        }
    }
}
