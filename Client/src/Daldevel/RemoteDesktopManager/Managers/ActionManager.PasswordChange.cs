// Members of ActionManager moved whole from ActionManager.3.cs (a GTK piece in the copies group): the only copy of them.
using System;
using System.Linq;
using System.Windows.Forms;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using ResponseType = Gtk.ResponseType;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void ChangePassword()
        {
            BaseConnectionDataSource dataSource = ConnectionManager.DataSource;
            // Only advanced data sources that allow password changes show the dialog.
            if (!dataSource.IsAdvancedDataSource || !dataSource.Security.IsChangePasswordAllowed)
            {
                return;
            }

            UIManager.ShowChangePassword(ConnectionManager.DataSource.Security, null, ConnectionManager.DataSource.Context.User.UserEntity.UserSecurity.ServerUserType == ServerUserType.Builtin, true);
        }

        public static void ChangeSavedCredential(IConnectionSource source)
        {
        }

        public static void ChangeSavedHostName(IConnectionSource source)
        {
        }

        public static void ClearApplicationPasswordState()
        {
            // Both account fields are cleared before the control states are recomputed.
            OptionManager.Options.DaldevelAccountUsername = null;
            OptionManager.Options.DaldevelAccountApplicationPassword = null;
            ((IMainForm)UIManager.FrmMain).SetControlStates();
        }
    }
}
