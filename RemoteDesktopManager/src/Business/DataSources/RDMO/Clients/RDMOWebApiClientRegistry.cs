/*
 * Keeps one logged-in cloud web API client per identifier in a static dictionary shared by the
 * whole process, and the Guid overloads turn the id into its string form and delegate. On the
 * first Get for an id, a client is created, logged in and stored. Later calls with the same id
 * return that same instance until Remove drops it.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.RDMOProxy;

namespace Daldevel.RemoteDesktopManager.Business.DataSources.RDMO.Clients
{
    public class RDMOWebApiClientRegistry
    {
        private static readonly Dictionary<string, RDMOWebApiClient> _registry = new Dictionary<string, RDMOWebApiClient>();

        private static RDMOWebApiClient GetRdmOWebApiClient()
        {
            return RDMOService.CreateCloudClient() as RDMOWebApiClient;
        }

        public static RDMOWebApiClient Get(Guid id)
        {
            return Get(id.ToString());
        }

        public static RDMOWebApiClient Get(string id)
        {
            if (_registry.ContainsKey(id))
            {
                return _registry[id];
            }
            else
            {
                var client = GetRdmOWebApiClient();
                // Need to login to acquire a session
                var result = client.Login(null, true, UIResources.lblApplication, "");

                _registry.Add(id, client);
                return client;
            }
        }

        public static void Remove(Guid id)
        {
            Remove(id.ToString());
        }
        public static void Remove(string id)
        {
            // Removing an id that was never registered changes nothing, because Dictionary.Remove
            // just returns false.
            bool removed = _registry.Remove(id);
        }
    }
}
