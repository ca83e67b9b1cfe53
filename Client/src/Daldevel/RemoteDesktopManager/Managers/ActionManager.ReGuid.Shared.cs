// ActionManager.ReGuidConnections moved whole from ActionManager.TemplatesAndMessages.cs (a GTK piece): it uses no GTK type.
using System;
using Client;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Daldevel.Cadeau;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.IdentityModel;
using Daldevel.Licensing;
using Daldevel.NetworkManagement;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Device;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.ConnectionShare;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.ConnectionShare;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Resources;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Text;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Gives copies of the connections fresh IDs by serializing them, rewriting every ID in the
        /// text, and loading the result back.
        /// </summary>
        private static Connection[] ReGuidConnections(Connection[] connections)
        {
            //Clone can be based on other connection
            var listGuids = connections.Select(c => c.ID).Distinct().Select(id => (oldID: id, newID: Guid.NewGuid())).ToList();

            // Full serialization mode is set first so the text holds every property; otherwise
            // properties left out would be lost on the round trip.
            connections.ForEach(c => c.SerializationMode = SerializationMode.AllFull);

            string serializedConnections = SerializationManager.SaveObjectToString(connections);
            //Override all Guid for new Guid
            serializedConnections = listGuids.Aggregate(serializedConnections,
                                                        (current, keyValuePair) =>
                                                        Regex.Replace(current, keyValuePair.oldID + "", keyValuePair.newID + "", RegexOptions.IgnoreCase));
            
            // The returned array holds new objects; the passed-in connections keep their old IDs.
            return (Connection[]) SerializationManager.LoadObjectFromString(serializedConnections, typeof (Connection[]));
        }
    }
}
