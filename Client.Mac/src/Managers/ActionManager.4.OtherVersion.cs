// Members of ActionManager moved whole from ActionManager.ViewAndHandlers.cs: another version's, which nothing calls (group tags
// over ITreeListNode.AllNodes, Connection.Tags and the quoting helpers; breadcrumb filtering over Connection.FolderPath,
// DataStoreManager and IOption.GetSessionManagerShowPath), none of which this version holds.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Client.AuthenticationServices;
using Daldevel.RemoteDesktopManager.Compatibility;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Client.ViewController;
using Client.Interface;
using Core.Shell;
using Core.Environments;
using Core.Data;
using RemoteDesktopManager.AddOn;
using Core.IO;

using Core.Graphics;
using Core.ExtensionMethods;
using Core.Managers;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Forms.Embedded;
using Daldevel.AutomationServerExtended;
using Daldevel.RemoteDesktopManager.Data;




using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
#if __MAC__
using Foundation;
using AppKit;
using CoreGraphics;
using WebKit;
using Client.Mac;
using MonoMac.UIAdapter;

#endif

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void UpdateGroupsTags(ITreeList treeList, string oldValue, string newValue)
        {
            var tags = treeList.Nodes[0].AllNodes().Where(p => ((Connection)p.Tag).IsGroup && ((Connection)p.Tag).Tags.SplitWithQuote().Contains(oldValue)).ToArray();

            if (tags != null && tags.Length > 0)
            {
                tags.ForEach(p =>
                {
                    var conn = (Connection)p.Tag;
                    var newTags = conn.Tags.SplitWithQuote().ReplaceFirst(oldValue, newValue);

                    conn.Tags = newTags.Select(f => f.QuoteIfNecessary()).JoinWithQuote();

                    PrepareSaveConnection(conn);
                    conn.MarkAllDirty();
                });
            }
        }
        private static Connection[] PrepareBreadcrumbConnections(bool applyFilter, OpenConnectionMode modeFromAction, Connection[] connections)
        {
            if (!applyFilter)
            {
                return connections;
            }

            if(modeFromAction == OpenConnectionMode.LinkOpenNewTab)
            {
                return connections;
            }

            return connections.Where(p =>  (p.FolderPath != null || !DataStoreManager.IsLocalPath(p.FolderPath)) || !OptionManager.Options.GetSessionManagerShowPath()).ToArray();
        }    }
}
