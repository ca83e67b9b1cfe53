/*
 * Edits VMware console connection settings: a password field bound to the model, a tab view whose
 * page follows the display mode and console type, and checks run before the dialog is accepted.
 * AwakeFromNib binds the password, starts observing the display mode and console type, then runs
 * ControlChanged once so the first page is right. Each observed change reruns ControlChanged,
 * which picks a tab and sets displayDropDown. OnBeforeOKClick rejects missing fields, then clears
 * the VM id or VM name depending on console type when the connection opens externally.
 */
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(VMwareVmrcConnectionTypeDescriptor))]
    [Register("VMwareVmrcConnectionSettingsViewController")]
    public class VMwareVmrcConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Properties

        /// <summary>
        /// Hides the base View with a typed cast, so it throws if the loaded view is of another
        /// type.
        /// </summary>
        public new VMwareVmrcConnectionSettingsView View => (VMwareVmrcConnectionSettingsView)base.View;

        /// <summary>
        /// Each value is the index of a page in tvConsoleSettings, passed straight to SelectTab.
        /// </summary>
        public enum ConsoleTab
        {
            Unsupported = 0,
            VMName = 1,
            VMId = 2
        }

        bool _displayDropDown;

        /// <summary>
        /// Exported with Will/DidChangeValue so key-value observers of "displayDropDown" see every
        /// assignment.
        /// </summary>
        [Export("displayDropDown")]
        bool displayDropDown
        {
            get { return _displayDropDown; }
            set
            {
                WillChangeValue("displayDropDown");
                _displayDropDown = value;
                DidChangeValue("displayDropDown");
            }
        }

        #endregion

        #region Outlets

        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        [Outlet]
        NSTabView tvConsoleSettings { get; set; }

        #endregion

        #region Constructors

        public VMwareVmrcConnectionSettingsViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VMwareVmrcConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes the descriptor, the view name and the main bundle to the base constructor.
        /// </summary>
        public VMwareVmrcConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "VMwareVmrcConnectionSettingsView", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;


            // Two-way link: typing in the field updates ConnectionModel.VMRC.Password and model
            // changes refresh the field.
            pvPassword.TextField.Bind(new NSString("value"), this, "ConnectionModel.VMRC.Password", ObjectHelper.NSDictionaryEmpty);

            ObservingHandler.StartObserving(this, "ConnectionModel.Connection.DisplayMode", NSKeyValueObservingOptions.New, ControlChanged);
            ObservingHandler.StartObserving(this, "ConnectionModel.Connection.VMRC.VMWareConsole", NSKeyValueObservingOptions.New, ControlChanged);

            // The observers are registered with only the New option, so they don't fire now; this
            // direct call sets the starting tab and drop-down state.
            ControlChanged(null, null, null);
        }

        public override bool OnBeforeOKClick()
        {
            // Needs a host name plus a VM id, a VM name, or the prompt-for-name flag; for example
            // host "esx" with empty id and name and no prompt shows the message and keeps the
            // dialog open.
            if (string.IsNullOrEmpty(ConnectionModel.VMRC.Hostname) || ((string.IsNullOrEmpty(ConnectionModel.VMRC.VMid) && (string.IsNullOrEmpty(ConnectionModel.VMRC.VMName) && !ConnectionModel.VMRC.PromptForVMName))))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.ServerNameAndVMNameVMIdIsRequired);
                return false;
            }
            
            //Remove the VMID/VMName from the connectionmodel if we are opening the connection externally
            if (ConnectionModel.Connection.VMRC.VMWareConsole == VMWareConsoleType.VMRC && !ConnectionModel.OpenEmbedded)
            {
                ConnectionModel.VMRC.VMid = string.Empty;
            }
            else if (ConnectionModel.Connection.VMRC.VMWareConsole == VMWareConsoleType.VMWareRemoteConsole && !ConnectionModel.OpenEmbedded)
            {
                ConnectionModel.VMRC.VMName = string.Empty;
            }

            return base.OnBeforeOKClick();
        }

        /// <summary>
        /// The three arguments are ignored, so the method can be called directly with nulls.
        /// </summary>
        private void ControlChanged(string keyPath, NSObject ofObject, NSDictionary change)
        {
            // Embedded and full-screen modes always use the VM id page and hide the console-type
            // drop-down.
            if (ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.Embedded || ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.FullScreen)
            {
                SelectTab(VMwareVmrcConnectionSettingsViewController.ConsoleTab.VMId);
                displayDropDown = false;
            }
            else
            {
                displayDropDown = true;

                switch (ConnectionModel.Connection.VMRC.VMWareConsole)
                {
                    case Business.VMWareConsoleType.VMRC:
                        {
                            SelectTab(VMwareVmrcConnectionSettingsViewController.ConsoleTab.VMName);
                        }
                        break;
                    case Business.VMWareConsoleType.VMWareRemoteConsole:
                        {
                            SelectTab(VMwareVmrcConnectionSettingsViewController.ConsoleTab.VMId);
                        }
                        break;
                    // Any other console type lands on page 0, the Unsupported page.
                    default:
                        SelectTab(VMwareVmrcConnectionSettingsViewController.ConsoleTab.Unsupported);
                        break;
                }
            }
        }

        private void SelectTab(ConsoleTab index)
        {
            tvConsoleSettings.SelectAt((int)index);
        }

        /// <summary>
        /// Disposes each outlet that is still set and nulls it, so a second call skips it.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (tvConsoleSettings != null)
            {
                tvConsoleSettings.Dispose();
                tvConsoleSettings = null;
            }
        }

        #endregion
    }
}
