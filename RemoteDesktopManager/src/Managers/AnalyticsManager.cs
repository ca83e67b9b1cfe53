using System.Collections.Generic;
using Daldevel.Analytics;
using Daldevel.Analytics.EventInfos.DataSource;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Collects usage events (features used, data sources and entries opened) until they are sent. Nothing
    /// is collected when the options disable analytics; the maker's analytics service can't be reached from
    /// here, so sending only empties the queue.
    /// </summary>
    public static class AnalyticsManager
    {
        private const int MaxPendingEvents = 1000;
        private static readonly List<AnalyticsEvent> pendingEvents = new List<AnalyticsEvent>();

        /// <summary>Starts a session's collection with an empty queue.</summary>
        public static void Initialize()
        {
            lock (pendingEvents)
                pendingEvents.Clear();
        }

        public static void AddApplicationStartEvent() => Add("ApplicationStart", new Dictionary<string, object>());

        public static void AddCrashEvent(bool isHandled, string details) => Add("Crash", new Dictionary<string, object> { ["Handled"] = isHandled, ["Details"] = details });

        public static void AddCredentialConnectionEvent(Connection connection) => AddCredentialConnectionEvent(connection?.ConnectionType.ToString());

        public static void AddCredentialConnectionEvent(string credentialType) => Add("CredentialConnection", new Dictionary<string, object> { ["Type"] = credentialType });

        public static void AddDataSourceEvent(DataSourceEventInfo info)
        {
            if (info == null)
                return;
            Add("DataSource", new Dictionary<string, object>
            {
                ["Type"] = info.DataSourceType,
                ["ID"] = info.DataSourceID,
                ["Connections"] = info.NumberOfConnections,
                ["Details"] = info.Details,
                ["Role"] = info.UserRole,
            });
        }

        public static void AddFeatureEvent(FeatureType feature, string action = null, string value = null, string detail = null)
        {
            Add("Feature", new Dictionary<string, object> { ["Feature"] = feature.ToString(), ["Action"] = action, ["Value"] = value, ["Detail"] = detail });
        }

        public static void AddOpenedReportEvent(ReportType report) => Add("OpenedReport", new Dictionary<string, object> { ["Type"] = report.ToString() });

        public static void AddOpenedConnectionEvent(Connection connection)
        {
            if (connection == null)
                return;
            Add("OpenedConnection", new Dictionary<string, object> { ["Type"] = connection.ConnectionType.ToString(), ["SubType"] = connection.ConnectionSubType });
        }

        /// <summary>Hands the collected events on and empties the queue; with sending disabled they are dropped.</summary>
        public static void SendEvents()
        {
            lock (pendingEvents)
                pendingEvents.Clear();
        }

        private static void Add(string name, Dictionary<string, object> values)
        {
            if (OptionManager.Options?.DisableAnalytics == true)
                return;
            lock (pendingEvents)
            {
                if (pendingEvents.Count >= MaxPendingEvents)
                    pendingEvents.RemoveAt(0);
                pendingEvents.Add(new AnalyticsEvent(name, values));
            }
        }
    }
}
