// Members of ActionManager moved whole from ActionManager.NetworkScanAndLogs.cs (a GTK piece): they use no GTK type and the macOS side calls them.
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

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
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
