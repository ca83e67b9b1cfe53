// Stand-in for the maker's usage-analytics SDK (Daldevel.Analytics): the event records the core fills.
// Nothing is sent anywhere.
using System.Collections.Generic;

namespace Daldevel.Analytics
{
    /// <summary>One usage event: its name and its values.</summary>
    public class AnalyticsEvent
    {
        public AnalyticsEvent(string name, IDictionary<string, object> values)
        {
            Name = name;
            Values = values;
        }

        public string Name { get; }

        public IDictionary<string, object> Values { get; }
    }
}

namespace Daldevel.Analytics.EventInfos.DataSource
{
    /// <summary>The data source opened: its type, ID, entry count, type-specific details and the user's role.</summary>
    public class DataSourceEventInfo
    {
        public DataSourceEventInfo(string dataSourceType, string dataSourceId, int numberOfConnections, object details, string userRole)
        {
            DataSourceType = dataSourceType;
            DataSourceID = dataSourceId;
            NumberOfConnections = numberOfConnections;
            Details = details;
            UserRole = userRole;
        }

        public string DataSourceType { get; }
        public string DataSourceID { get; }
        public int NumberOfConnections { get; }
        public object Details { get; }
        public string UserRole { get; }
    }

    public class SQLServerEventInfo
    {
        public SQLServerEventInfo(string loginMode, bool isAzure, int repositoryCount)
        {
            LoginMode = loginMode;
            IsAzure = isAzure;
            RepositoryCount = repositoryCount;
        }

        public string LoginMode { get; }
        public bool IsAzure { get; }
        public int RepositoryCount { get; }
    }

    public class DPSEventInfo
    {
        public DPSEventInfo(int repositoryCount)
        {
            RepositoryCount = repositoryCount;
        }

        public int RepositoryCount { get; }
    }
}
