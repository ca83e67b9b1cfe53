using System.Linq;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The engine-first form of the host browser the GTK settings views call (ActionManager.ImportAndBrowse.cs holds the form
    /// without the engine): the engine's hosts, or the given entries, in the select-entry window.
    /// </summary>
    public static partial class ActionManager
    {
        public static Connection BrowseHosts(ConnectionEngine engine, Connection[] connections = null)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (connections == null)
            {
                connections = engine.FindConnections(ConnectionContent.Host);
            }

            connections = connections?.Select(c =>
            {
                c.Group = c.IsChildLegacy ? c.ParentLegacy.Group : c.Group;
                return c;
            }).ToArray();

            using var win = new SelectEntryWindow(ConnectionContent.Any)
            {
                HeaderTitle = UIResources.lblHostList,
                HeaderImage = ImageResources.GetSvgLargeImage(SvgNames.Host, ImagePaletteType.Settings).ToPixbuf()
            };

            win.LoadConnectionList(connections);

            if (win.Run() != (int)ResponseType.Ok)
            {
                return null;
            }

            return win.SelectedConnection;
        }
    }
}
