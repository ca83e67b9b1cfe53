/*
 * Controls the RDP Resources tab: redirected drives, keyboard layout and an isModernEngine flag
 * that bound controls read. The flag is computed at load and recomputed on every
 * settingsChangedScalar notification. Drive and layout choices come from modal dialogs and are
 * written to the RDP connection model only when the user confirms. On OK the RDP connection
 * commits its pending changes before the base check runs.
 */
using System;
using Foundation;
using AppKit;


using Client;
using Client.SshKey;
using System.Security.Cryptography;
using Client.Views.Security;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using static Client.ObservingHandler;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopConnectionResourcesTabViewController")]
    public class RemoteDesktopConnectionResourcesTabViewController : BaseSettingsViewController
    {
        public RemoteDesktopConnectionResourcesTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionResourcesTabViewController(NSCoder coder) : base(coder)
        {
        }

        public RemoteDesktopConnectionResourcesTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "RemoteDesktopConnectionResourcesTabViewController", NSBundle.MainBundle)
        {
        }

        new public RemoteDesktopConnectionResourcesTabView View
        {
            get { return (RemoteDesktopConnectionResourcesTabView)base.View; }
        }

        [Outlet]
        private NSArrayController acRedirectedDrives { get; set; }
        [Outlet]
        private NSButton butKeyboardLayout { get; set; }

        private bool isModernEngine = false;

        /// <summary>
        /// The property is private but exported under a KVO key, so nib bindings can read it; the
        /// will/did calls let bound controls refresh when it flips.
        /// </summary>
        [Export("isModernEngine")]
        private bool IsModernEngine
        {
            get => isModernEngine;
            set
            {
                this.WillChangeValue("isModernEngine");
                this.isModernEngine = value;
                this.DidChangeValue("isModernEngine");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The flag is computed before observing starts, so it is correct even if no change is
            // ever reported.
            CheckIfModernEngine();

            this.ObservingHandler.StartObserving(this, "settingsChangedScalar", NSKeyValueObservingOptions.New, ConnectionSettingsChangedEvent);

            // Sizes the button to fit its title at load.
            butKeyboardLayout.SizeToFit();
        }

        /// <summary>
        /// CommitChanges runs first; if it fails, the dialog stays open and the base check is never
        /// reached.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            //validate inputs
            if (!this.ConnectionModel.RDPConnection.CommitChanges())
            {
                return false;
            }

            return base.OnBeforeOKClick();
        }

        [Action("butChangeKeyboardLayoutClick:")]
        private void butKeyboardLayout_butChangeKeyboardLayoutClick(NSObject sender)
        {
            string cultureName = null;
            // The layout is replaced only when a selection is made; otherwise the stored layout is
            // kept.
            if (DialogHelper.TrySelectKeyboardLayout(out cultureName))
            {
                this.ConnectionModel.RDPConnection.KeyboardLayoutStr = cultureName;
                // Re-fits the button after the new layout is stored, as is done at load.
                butKeyboardLayout.SizeToFit();
            }
        }

        [Action("butSetRedirectedDrivesClick:")]
        private void butSetRedirectedDrives(NSObject sender)
        {
            SelectRDPDrivesViewController model = new SelectRDPDrivesViewController();
            // The sheet starts from the current drive list, and its result is written back only on
            // OK; any other result leaves the model's list as it was.
            model.Folders = this.ConnectionModel.RDPConnection.RedirectedDrivesMac;
            DialogResult result = DialogHelper.RunSheetForController(model);
            if (result == DialogResult.OK)
            {
                this.ConnectionModel.RDPConnection.RedirectedDrivesMac = model.Folders;
            }
        }

        private void ConnectionSettingsChangedEvent(string propertyName, NSObject sender, NSDictionary change)
        {
            CheckIfModernEngine();
        }

        /// <summary>
        /// Called from AwakeFromNib and from each change notification, so every update to the flag
        /// uses the same rule.
        /// </summary>
        private void CheckIfModernEngine()
        {
            // Exactly the complement of the legacy test in the Advanced tab: False, or Default while
            // the global option is not True.
            IsModernEngine = ConnectionModel.Connection.RDP.UseLegacyRDPEngineMac == DefaultBoolean.False || (ConnectionModel.Connection.RDP.UseLegacyRDPEngineMac == DefaultBoolean.Default && Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.UseLegacyRDPEngine != DefaultBoolean.True);
        }
    }
}
