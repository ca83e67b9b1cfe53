/*
 * A binding value transformer that turns a tree node into a ConnectionModel. A Connection in the
 * node's Tag is used directly. A non-empty string Tag is taken as a group id and looked up through
 * the data source engine; failing that, a virtual group connection is built from the id.
 */
using AppKit;
using CoreGraphics;
using Client.Helpers;
using Client.Localization;
using Client.Scaffolds;
using Daldevel.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Languages;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.UI.macOS;
using Daldevel.RemoteDesktopManager.Utils;
using Foundation;

namespace Client
{
    [Foundation.Register("TreeListNodeToConnectionModelTransformer")]
    public class TreeListNodeToConnectionModelTransformer : NSValueTransformer
    {
        public TreeListNodeToConnectionModelTransformer()
        {
        }

        public override NSObject TransformedValue(NSObject value)
        {
            var node = value as TreeListNode;

            if (node != null)
            {
                var con = node.Tag as Connection;
                if (con == null)
                {
                    // Only reached when Tag is not a Connection; a null or empty id leaves con
                    // null.
                    var conId = node.Tag as string;

                    if (!string.IsNullOrEmpty(conId))
                    {

                        con = EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(conId, true);

                        if (con == null)
                        {
                            con = ConnectionService.CreateVirtualGroupConnection(conId);
                        }
                    }
                }

                if (con != null)
                {
                    return new ConnectionModel(con);
                }

                // Nodes whose Tag yields no connection, and any input that is not a TreeListNode,
                // transform to null.
                return null;
            }
            return null;
        }
    }
}
