// Members of ActionManager moved whole from ActionManager.cs (a GTK piece in the copies group), the GTK forms: AddApplicationPassword runs the GTK DaldevelAccountApplicationPasswordPrompt; the macOS form built is 024's src/Managers/ActionManager.MacAccount.cs.
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Gtk;
using System.Timers;
using Daldevel.Cadeau;
using Client.Windows;
using System.Runtime.InteropServices;
using System.Linq;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Enums;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
using Daldevel.RemoteDesktopManager.Rpc;
using GtkMessageType = Gtk.MessageType;
using DialogResult = System.Windows.Forms.DialogResult;
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager.Business.Exceptions;
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void AddApplicationPassword()
        {
            // The dialog's result is not checked, so control states are refreshed however it
            // closes.
            using (var dialog = new Client.Windows.DaldevelAccountApplicationPasswordPrompt())
            {
                dialog.Run();
                UIManager.FrmMain.SetControlStates();
            }
        }
    }
}
