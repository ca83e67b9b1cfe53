/*
 * Static entry points that open, focus or replace tool windows, dashboard overviews and the cloud
 * session. Several keep one window at a time by holding it in a shared static reference
 * (diagnosticWindow, ProfileManager.Viewer, UIManager.FrmHandbookSearch) and checking it before
 * creating another. Each method stands alone and needs no call order.
 */
using Client.Windows;
using Client.Windows.DataSourceManagement;
using Client.Windows.Entities;
using Client.Windows.Forms.Wizards;
using Client.Windows.Tools;
using Core;
using Daldevel.RemoteDesktopManager.Business.Connections.Attributes;
using Daldevel.RemoteDesktopManager.Forms;
using Gtk;
using System;
using Client;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using Client.Managers;
using Client.Mvc;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Tools;
using Client.Tools.Attributes;
using Client.Tools.DataBinding;
using Client.Tools.ScriptRunner;
using Client.Tools.ScriptRunner.Instances;
using Client.Tools.ScriptRunner.Instances.SQLInstanceSource;
using Client.Views.Dashboard;
using Client.Windows.Dialogs;
using Client.Windows.ManageVaultDriver;
using Client.Windows.TemporaryAccess;
using Daldevel.Licensing;
using Daldevel.Rpc;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.RemoteConsole;
using Daldevel.RemoteDesktopManager.RPCClient;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {




        public static void RepositoriesManagement()
        {
            // Opens the shared security management view in its data-sources mode rather than a
            // dedicated window.
            ShowSecurityManagement(new SecurityManagementOpenParameters(SecurityManagementOpenMode.DataSources));
        }























        public static void SaveAsAdministrationDashboardOverView()
        {
            // Does nothing when no dashboard is embedded.
            EmbeddedViewManager.Dashboard?.SaveAsAdministrationDashboardOverView();
        }

        public static void SaveAsRootPamDashboardOverview()
        {
            // The embedded dashboard only gates the call; the save itself goes through the static
            // DashboardSecondaryView.
            if (EmbeddedViewManager.Dashboard is not null)
            {
                DashboardSecondaryView.SaveAsRootDashboardOverView();
            }
        }

        public static void SignOutRDMOAccount()
        {
            CloudManager.Logout(true);
            // Refreshes the main form's controls after logout so they reflect the signed-out
            // state.
            UIManager.FrmMain.SetControlStates();
        }




        public static void ShowDiagnostic()
        {
            // Keeps one diagnostic window; a repeated call while it is open returns without
            // bringing it forward.
            if (diagnosticWindow != null)
            {
                return;
            }

            diagnosticWindow = new DiagnosticWindow();
            // Clearing the field when the window is closed lets the next call create a fresh one;
            // otherwise the window could never be opened again.
            diagnosticWindow.DeleteEvent += (_, _) => diagnosticWindow = null;
            diagnosticWindow.Show();
        }

        public static void ShowNetworkScan()
        {
            EmbeddedViewManager.FocusNetworkScanView();
        }

        public static void ShowProfiler()
        {
            if (ProfileManager.Viewer is { } viewer)
            {
                // A registered viewer of another type is left as is, and the call does nothing.
                if (viewer is ProfilingViewerWindow profilingViewerWindow)
                {
                    profilingViewerWindow.Present();
                }
            }
            else
            {
                var profilingViewer = new ProfilingViewerWindow();
                ProfileManager.Viewer = profilingViewer;
                profilingViewer.ClearAll();
                profilingViewer.Show();
            }
        }

        public static void ShowHandbookSearch()
        {
            UIManager.FrmHandbookSearch?.GrabFocus();
            // Creates a replacement when no window exists or the existing one did not take focus,
            // overwriting the stored reference.
            if (UIManager.FrmHandbookSearch?.IsFocus != true)
            {
                UIManager.FrmHandbookSearch = new Client.Windows.Handbook.HandbookSearchWindow();
                UIManager.FrmHandbookSearch.ShowAll();
            }
        }






    }
}
