/*
 * Runs the Resources tab of the RDP settings: keyboard layout, redirected drives, and an
 * IsModernEngine flag for bindings. The flag is computed at load and recomputed whenever
 * UseLegacyRDPEngineMac changes, with Default resolved against the global option. On OK, the RDP
 * connection's pending changes are committed before base validation runs. The two button actions
 * open pickers whose results are written back only when the user confirms.
 */
using System;

using Foundation;
using AppKit;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Views;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.DBRepository.Local;
using Daldevel.RemoteDesktopManager.DBRepository.UserData;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Remotedesktopmanager;
using Core;
using Daldevel.RemoteDesktopManager.Business.Settings.Types;
using Daldevel.RemoteDesktopManager.Properties;
using ObjectType = Remotedesktopmanager.ObjectType;
using Daldevel.RemoteDesktopManager.Webview;
using PassMan.Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopConnectionResourcesTabViewController")]
    public partial class RemoteDesktopConnectionResourcesTabViewController : BaseSettingsViewController
    {
        /// <summary>
        /// False until ObserveModernGui runs during AwakeFromNib.
        /// </summary>
        bool _isModernEngine = false;
        
        /// <summary>
        /// Exported so nib bindings can read it. The setter raises key-value notifications so that
        /// bound controls refresh.
        /// </summary>
        [Export("isModernEngine")]
        bool IsModernEngine
        {
            get { return _isModernEngine; }
            set {
                WillChangeValue("isModernEngine");
                _isModernEngine = value;
                DidChangeValue("isModernEngine");
            }
        }
        
        public RemoteDesktopConnectionResourcesTabViewController(IntPtr handle)
            : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionResourcesTabViewController(NSCoder coder)
            : base(coder)
        {
        }

        public RemoteDesktopConnectionResourcesTabViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "RemoteDesktopConnectionResourcesTabViewController", NSBundle.MainBundle)
        {

        }

        public new RemoteDesktopConnectionResourcesTabView View
        {
            get { return (RemoteDesktopConnectionResourcesTabView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Computed once directly, so the flag is correct before any engine change is observed.
            ObserveModernGui();
            ObservingHandler.StartObserving(this, "ConnectionModel.Connection.RDP.UseLegacyRDPEngineMac", NSKeyValueObservingOptions.New, ObserveModernGui);
            butKeyboardLayout.SizeToFit();
            
        }

        /// <summary>
        /// Adapter overload that matches the observer callback signature; it ignores its arguments
        /// and recomputes the flag.
        /// </summary>
        void ObserveModernGui(string keyPath, NSObject ofObject, NSDictionary change)
        {
            ObserveModernGui();
        }

        void ObserveModernGui()
        {
            // Default defers to the global option; any other value decides on its own. For
            // example, per-connection Default with global True gives false (legacy), and
            // per-connection False with global True gives true (modern).
            IsModernEngine = ConnectionModel.Connection.RDP.UseLegacyRDPEngineMac == DefaultBoolean.Default ? OptionManager.Options.UseLegacyRDPEngine != DefaultBoolean.True : ConnectionModel.Connection.RDP.UseLegacyRDPEngineMac != DefaultBoolean.True;
        }

        public override bool OnBeforeOKClick()
        {
            // Commit runs first and short-circuits, so base validation is skipped when committing
            // the RDP changes fails.
            return ConnectionModel.RDPConnection.CommitChanges() && base.OnBeforeOKClick();
        }

        partial void butChangeKeyboardLayoutClick(NSObject sender)
        {
            string value;
            // The layout changes only when the picker returns a value; the button is then resized
            // for the new setting.
            if (DialogHelper.TrySelectKeyboardLayout(out value))
            {
                ConnectionModel.RDPConnection.KeyboardLayoutStr = value;
                butKeyboardLayout.SizeToFit();
            }
        }

        partial void butSetRedirectedDrivesClick(NSObject sender)
        {
            SelectRDPDrivesViewController selectRDPDrivesViewController = new SelectRDPDrivesViewController();
            // The dialog starts from the connection's current redirected drive folders.
            selectRDPDrivesViewController.Folders = ConnectionModel.RDPConnection.RedirectedDrivesMac;
            

            var result = DialogHelper.RunSheetForController(selectRDPDrivesViewController);
            // Only OK writes the dialog's folders back; any other result leaves the connection's
            // drives as they were.
            if(result ==  System.Windows.Forms.DialogResult.OK)
            {
                ConnectionModel.RDPConnection.RedirectedDrivesMac = selectRDPDrivesViewController.Folders;
            }
            
        }
    }
}
