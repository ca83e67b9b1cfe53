/*
 * Keeps one process-wide map from data source ID strings to HubInstance objects. Each Guid
 * overload forwards Guid.ToString(), so Guid and string callers share the same keys.
 * Guid.ToString() produces lowercase hyphenated text, so a string ID in another case or format is
 * a different key.
 */
using System;
using System.Collections.Generic;
using Daldevel.Hub.Interoperability.Entities.Instances;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public static class HubDataSourceInstanceRegistry
    {
        private static readonly Dictionary<string, HubInstance> _instances = new Dictionary<string, HubInstance>();

        public static HubInstance Get(Guid dataSourceID)
        {
            return Get(dataSourceID.ToString());
        }

        public static HubInstance Get(string dataSourceID)
        {
            // An unknown ID throws a plain Exception rather than returning null, so callers that
            // may miss should call Has first.
            if (!_instances.ContainsKey(dataSourceID))
            {
                throw new Exception("HubInstance not found");
            }
            return _instances[dataSourceID];
        }

        public static bool Has(Guid dataSourceID)
        {
            return Has(dataSourceID.ToString());
        }

        public static bool Has(string dataSourceID)
        {
            return _instances.ContainsKey(dataSourceID);
        }

        public static void Remove(Guid dataSourceID)
        {
            Remove(dataSourceID.ToString());
        }

        public static void Remove(string dataSourceID)
        {
            // Removing an ID that is not present does nothing.
            _instances.Remove(dataSourceID);
        }

        public static void Set(Guid dataSourceID, HubInstance instance)
        {
            Set(dataSourceID.ToString(), instance);
        }

        public static void Set(string dataSourceID, HubInstance instance)
        {
            // The indexer adds a new entry or replaces an existing one, so repeated Set calls for
            // the same ID keep only the last instance.
            _instances[dataSourceID] = instance;
        }
    }
}
