// Members of ActionManager moved whole from ActionManager.2.2.cs (a GTK piece in the copies group): the only copy of them.
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Importers;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Windows.Select;
using Client.Windows.Import;
using GLib;
using Client.Windows;
using Gtk;
using Gdk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void ImportFromNetworkScan()
        {
            using (ImportNetworkScanWindow frm = new ImportNetworkScanWindow())
            {
                frm.Run();
            }
        }

        public static void ApplicationLogs()
        {
            EmbeddedViewManager.OpenEmbeddedLogView();
        }

        public static void BeginCustomFavoriteFolderRename(ITreeConnectionSource source)
        {
            if (source == null)
            {
                return;
            }

            if (source.IsConnectionRootSelected)
            {
                return;
            }

            if (ConnectionStateManager.IsCheckedOutByOtherUser(source.CurrentConnectionWithGroup, true) ||
                !ConnectionStateManager.IsRequiredCheckOutFulfilled(source.CurrentConnectionWithGroup))
            {
                return;
            }

            DoRefreshBeforeEditEntry(source);

           source.BeginRename();
        }

        /// <summary>
        /// Any credential descriptor that disallows copying credentials or copying the domain
        /// blocks a custom copy. Entries without a descriptor fall through to the
        /// sensitive-information check.
        /// </summary>
        public static bool CanCopyCustom(Business.Connection connection)
        {
            if (!ConnectionTypeService.IsSupported(connection))
            {
                return false;
            } 
            
            var credentialDescriptor = CredentialTypeManager.Find(connection);
            if (credentialDescriptor != null)
            {
                if (!credentialDescriptor.SupportCopyCredentials || !credentialDescriptor.SupportCopyDomain)
                {
                    return false;
                }
            }

            return EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection);
        }
    }
}
