/*
 * Keeps the current list of notifications, gathered from a fixed set of notification descriptors,
 * and routes user actions on a notification to its descriptor or connection. Refresh clears the
 * list, asks each descriptor for candidates, filters them, and then raises
 * NotificationListChanged. The ignored-descriptor and excluded-license settings it reads are
 * stored in OptionManager. IgnoreNotification changes those settings and refreshes immediately.
 * CanEdit, Edit, View and SelectInNavigationPane act on a single notification.
 */
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class NotificationManager
{
    /// <summary>
    /// Raised only when a Refresh finishes its descriptor loop; the sender is the engine when
    /// refreshEngine was true and null otherwise.
    /// </summary>
    public static event EventHandler? NotificationListChanged;
    
    /// <summary>
    /// Static field initializers run before this body even though the list is declared below it, so
    /// the Add calls are valid. The order of these calls fixes the order in which Refresh queries
    /// descriptors, and therefore the order of List.
    /// </summary>
    static NotificationManager()
    {
        descriptors.Add(new NotificationExpiredCreditCardDescriptor());
        descriptors.Add(new NotificationExpiredConnectionDescriptor());
        descriptors.Add(new NotificationBrokenConnectionDescriptor());
        descriptors.Add(new NotificationTrialDescriptor());
        descriptors.Add(new NotificationExpiredWarrantyDescriptor());
        descriptors.Add(new NotificationExpiredSofwareRenewalDescriptor());
        descriptors.Add(new NotificationTodoDueDescriptor());
        descriptors.Add(new NotificationExpiredLicenseDescriptor());
        descriptors.Add(new NotificationExpiredOfflineDescriptor());
        descriptors.Add(new NotificationCorruptedHubWebsiteConnectionDescriptor());
    }

    /// <summary>
    /// The element type is nullable, but only new, non-null instances are ever added, which is why
    /// the loops dereference entries with the null-forgiving operator.
    /// </summary>
    private static readonly List<NotificationInfoDescriptor?> descriptors = [];
    private static readonly List<NotificationInfo> list = [];
    /// <summary>
    /// Guards against re-entry: a Refresh started while another is running, for example from an
    /// event handler, returns without doing anything.
    /// </summary>
    private static bool refreshing;

    public static int Count => list.Count;

    public static NotificationInfo[] List => list.ToArray();

    /// <summary>
    /// Returns false when there is no notification or no connection; otherwise the engine's
    /// security settings decide.
    /// </summary>
    public static bool CanEdit(NotificationInfo? notification, ConnectionEngine? engine = null)
    {
        if (notification?.Connection == null)
        {
            return false;
        }

        var connection = notification.Connection;
        // With no engine supplied, the engine tied to the connection is used.
        engine ??= EngineCurrencyManager.EngineOrDefault(connection);
        return engine.Security.EnableEdit(connection);
    }

    public static bool Edit(NotificationInfo notification, ConnectionEngine engine)
    {
        if (!CanEdit(notification, engine))
        {
            return false;
        }

        // Passes both the connection's own engine and the caller's engine to the edit action.
        return ActionManager.EditConnection(notification.Connection, EngineCurrencyManager.EngineOrDefault(notification.Connection), engine);
    }

    public static NotificationInfoDescriptor? FindDescriptor(NotificationInfo? notification)
    {
        if (notification == null)
        {
            return null;
        }

        return FindDescriptor(notification.DescriptorID);
    }

    /// <summary>
    /// Matches the ID case-insensitively and returns the first hit; a null or empty ID returns null
    /// without searching.
    /// </summary>
    public static NotificationInfoDescriptor? FindDescriptor(string? id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }

        foreach (var descriptor in descriptors)
        {
            if (string.Equals(descriptor!.ID, id, StringComparison.OrdinalIgnoreCase))
            {
                return descriptor;
            }
        }

        return null;
    }

    public static void IgnoreNotification(NotificationInfo? notification, ConnectionEngine? engine)
    {
        if (notification == null)
        {
            return;
        }

        var descriptor = FindDescriptor(notification.DescriptorID);
        // Only descriptors that allow ignoring are affected; an unknown descriptor ID also falls
        // through to this return.
        if (descriptor is not { CanIgnore: true })
        {
            return;
        }

        // The descriptor ID is stored, not the notification, so every notification from that
        // descriptor is skipped from now on; the Refresh below drops them from the list at once.
        OptionManager.OptionExtension.IgnoredNotificationList.Add(notification.DescriptorID);
        Refresh(engine);
    }
    
    public static bool IsIgnored(NotificationInfo? notificationInfo)
    {
        if (notificationInfo == null)
        {
            return false;
        }

        foreach (var id in OptionManager.OptionExtension.IgnoredNotificationList)
        {
            if (string.Equals(id, notificationInfo.DescriptorID, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    public static void Refresh(ConnectionEngine? engine = null, bool refreshEngine = false)
    {
        if (refreshing)
        {
            return;
        }

        refreshing = true;

        try
        {
            // The list is cleared before the readiness check, so an engine that is not ready
            // leaves the list empty, and no event is raised.
            list.Clear();

            engine ??= EngineCurrencyManager.DataSourceEngine;
            if (!ConnectionManager.IsReadyOrOffline(engine))
            {
                return;
            }

            foreach (var descriptor in descriptors)
            {
                var notificationInfos = descriptor!.Refresh(engine);

                if (notificationInfos.IsNullOrEmpty())
                {
                    continue;
                }

                foreach (var notificationInfo in notificationInfos)
                {
                    if (IsIgnored(notificationInfo))
                    {
                        continue;
                    }

                    // Only past dates are checked. With a count of 7, a notification dated nine
                    // days before today gives 9 >= 7 and is skipped; today's and future dates are
                    // always kept.
                    if (OptionManager.Options.NotificationDontShowExpiredAfter)
                    {
                        if (notificationInfo.Date.HasValue)
                        {
                            if (notificationInfo.Date.Value < DateTime.Now.Date)
                            {
                                if ((DateTime.Now.Date - notificationInfo.Date.Value).TotalDays >= OptionManager.Options.NotificationDontShowExpiredAfterCount)
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    var connection = notificationInfo.Connection;
                    // Connection notifications are kept unless the connection opts out. Anything
                    // not kept here falls through to the license and data-source checks, in that
                    // order, and is dropped if neither applies.
                    if (connection != null && !connection.ExcludeFromNotifications)
                    {
                        list.Add(notificationInfo);
                    }
                    else if (!string.IsNullOrEmpty(notificationInfo.LicenseID))
                    {
                        // Kept only if no stored exclusion entry verifies against the UTF-8 bytes
                        // of the license ID; with an empty exclusion list, All returns true and
                        // the notification is kept.
                        if (OptionManager.OptionExtension.ExcludedLicenseNotifications.All(x => !Cryptography.Managed.VerifyPassword(Encoding.UTF8.GetBytes(notificationInfo.LicenseID!), x)))
                        {
                            list.Add(notificationInfo);
                        }
                    }
                    else if (notificationInfo.IsDataSource)
                    {
                        list.Add(notificationInfo);
                    }
                }
            }

            OnNotificationListChanged(EventArgs.Empty, refreshEngine ? engine : null);
        }
        finally
        {
            // Runs on the early return and on exceptions too, so a failed refresh never blocks
            // later ones.
            refreshing = false;
        }
    }

    /// <summary>
    /// Selects the notification's entry in the navigation pane; a notification without an entry
    /// selects nothing.
    /// </summary>
    public static bool SelectInNavigationPane(NotificationInfo? notification)
    {
        if (notification?.Connection == null)
        {
            return false;
        }

        return ActionManager.SelectConnection(notification.Connection.ID.ToString());
    }

    /// <summary>
    /// Unknown descriptor IDs return false; otherwise the descriptor handles the view and reports
    /// the result.
    /// </summary>
    public static bool View(NotificationInfo notification)
    {
        var descriptor = FindDescriptor(notification.DescriptorID);
        if (descriptor == null)
        {
            return false;
        }

        return descriptor.View(notification);
    }

    private static void OnNotificationListChanged(EventArgs e, ConnectionEngine? engine)
    {
        NotificationListChanged?.Invoke(engine, e);
    }
}
