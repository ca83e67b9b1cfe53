using System.CodeDom.Compiler;
using AppKit;
using Client;
using Core;
using Core.Graphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;

using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager {
    partial class CustomVariableOptionEditorViewController {
        [Outlet]
        Client.HeaderView headerView { get; set; }

        [Outlet]
        AppKit.NSTextField txtName { get; set; }

        void ReleaseDesignerOutlets () {
            if (headerView != null) {
                headerView.Dispose ();
                headerView = null;
            }

            if (txtName != null) {
                txtName.Dispose ();
                txtName = null;
            }
        }
    }
}
