/*
 * Keeps HubInstance objects in one process-wide static dictionary keyed by host and email: Set
 * adds or replaces an instance, Has and Get look it up, and Remove deletes it.
 */
using System;
using System.Collections.Generic;
using Daldevel.Hub.Interoperability.Entities.Instances;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public static class HubInstanceRegistry
    {
        /// <summary>
        /// The dictionary uses the default string comparer, which is ordinal and case-sensitive, so
        /// the same host or email in a different case is a separate entry.
        /// </summary>
        private static readonly Dictionary<string, HubInstance> Instances = new Dictionary<string, HubInstance>();

        public static HubInstance Get(string host, string email)
        {
            var key = GenerateKey(host, email);
            if (!Instances.ContainsKey(key))
            {
                // A missing key throws a plain Exception, so callers that cannot be sure a session
                // exists should call Has first.
                throw new Exception("Session not found");
            }

            return Instances[key];
        }

        public static bool Has(string host, string email)
        {
            var key = GenerateKey(host, email);
            return Instances.ContainsKey(key);
        }

        public static void Remove(string host, string email)
        {
            var key = GenerateKey(host, email);
            // Removing a key that is not present does nothing.
            Instances.Remove(key);
        }

        public static void Set(string host, string email, HubInstance instance)
        {
            var key = GenerateKey(host, email);
            Instances[key] = instance;
        }

        private static string GenerateKey(string host, string email)
        {
            // For example, host "a" and email "b" give the key "a##b"; a null part joins as an
            // empty string.
            return host + "##" + email;
        }
    }
}
