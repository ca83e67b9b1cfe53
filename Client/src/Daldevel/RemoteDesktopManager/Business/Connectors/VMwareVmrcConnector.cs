/*
 * Starts a remote console for a virtual machine. Connect makes sure a user name and password
 * exist, prompting for them if either is empty, then shows a status tooltip and hands the rest to
 * a background task, returning null at once. That task builds a VMwareClient into _VMwareClient
 * and, depending on the console type, finds the VM by name or by id and starts the console,
 * optionally prompting for the name or id first. The Horizon and WorkstationPlayer types only show
 * a not-supported message. Both StartVmrc helpers read _VMwareClient, so they run only after the
 * task has assigned it.
 */
using System.Threading.Tasks;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.VMware;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(VMwareVmrcConnectionTypeDescriptor), false)]
    public class VMwareVmrcConnector : BaseConnector
    {
        #region Member

        /// <summary>
        /// Assigned inside Connect's background task and read by StartVmrcFromId and
        /// StartVmrcFromName. Each call to Connect replaces it.
        /// </summary>
        VMwareClient _VMwareClient;
        #endregion

        public VMwareVmrcConnector()
            : base()
        {
        }

        /// <summary>
        /// Returns null on every path, including success, because the console starts
        /// asynchronously; the outcome is reported only through dialogs and the log.
        /// </summary>
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // The login dialog appears only when either credential is empty; a stored pair skips
            // it. Entered values are written back to connection.VMRC, and the task below reads
            // them from there.
            if (string.IsNullOrEmpty(connection.VMRC.UserName) || string.IsNullOrEmpty(connection.VMRC.Password))
            {
                var login = Kernel.UIService.ShowLoginUsernamePassword(connection.VMRC.UserName, connection.VMRC.Password, UIResources.FrmVMWareLogin_WizardTitle, ImageResources.SessionVMWareConsoleLarge, true);
                // Connect stops when the dialog is cancelled or both fields are left empty. An
                // answer that fills only one of the two fields is still accepted.
                if ((string.IsNullOrEmpty(login.UserName) && string.IsNullOrEmpty(login.Password)) || login.Cancel)
                {
                    return null;
                }

                connection.VMRC.UserName = login.UserName;
                connection.VMRC.Password = login.Password;
            }

            Kernel.UserNotificationService.ShowStatusToolTip(MsgResources.VMRC, MsgResources.LoadingVMRC, Resources.VMRCTemplate);

            // The task is not awaited, so Connect returns before the client is created or any VM
            // is looked up. Dialogs shown from inside it go through Kernel.UIService.Invoke.
            Task.Run(() =>
            {
                // Built from the credentials settled above. It has to come before the StartVmrc
                // helpers, which read this field.
                _VMwareClient = new VMwareClient(connection.VMRC.Hostname, connection.VMRC.UserName, connection.VMRC.Password);
                switch (connection.VMRC.VMWareConsole)
                {
                    case VMWareConsoleType.WSDLGeneric:
                        {
                            if (connection.VMRC.PromptForVMName)
                            {
                                string vmname = null;
                                // vmname is read after Invoke returns. A null or empty answer ends
                                // the task with nothing started.
                                Kernel.UIService.Invoke(() =>
                                {
                                    vmname = Kernel.UIService.ShowTextFieldDialog((UIResources.FrmEnterAVMName_Title), null, null, null);
                                });
                                if (string.IsNullOrEmpty(vmname))
                                { return; }
                                connection.VMRC.VMName = vmname;
                            }

                            // A null result means no VM was found, which the helper has already
                            // reported, so it is not treated as a failure here. Only a non-null
                            // unsuccessful result shows and logs result.Error.
                            var result = StartVmrcFromName(connection.VMRC);
                            if ((result != null) && (!result.Success))
                            {
                                Kernel.UIService.Invoke(() =>
                                {
                                    Kernel.UIService.ShowErrorMessage(result.Error.Message, false);
                                    LogManager.LogError(result.Error);
                                });
                            }
                        }
                        break;

                    case VMWareConsoleType.VSphereClientVm:
                        {
                            if (connection.VMRC.PromptForVMName)
                            {
                                string vmid = null;
                                // Same flow as the name case, except the answer is stored in VMid.
                                Kernel.UIService.Invoke(() =>
                                {
                                    vmid = Kernel.UIService.ShowTextFieldDialog((UIResources.FrmEnterAVMId_Title), null, null, null);
                                });
                                if (string.IsNullOrEmpty(vmid))
                                { return; }
                                connection.VMRC.VMid = vmid;
                            }

                            // Besides a failed lookup, this also returns null when VMid is empty;
                            // that case shows no message at all.
                            var result = StartVmrcFromId(connection.VMRC);
                            if ((result != null) && (!result.Success))
                            {
                                Kernel.UIService.Invoke(() =>
                                {
                                    Kernel.UIService.ShowErrorMessage(result.Error.Message, false);
                                    LogManager.LogError(result.Error);
                                });
                            }
                        }
                        break;

                    case VMWareConsoleType.Horizon:
                        // Like the other dialogs, these two are shown through Invoke.
                        Kernel.UIService.Invoke(() =>
                        {
                            // Horizon is never launched; the user is only told to change the
                            // settings.
                            bool q = Kernel.UIService.ShowErrorMessage(MsgResources.VMwareRemoteConsoleVersionNotSupportedAnymorePleaseChangeSettings, false);
                        });
                        break;

                    // WorkstationPlayer is handled the same way. Any console type not listed in
                    // this switch does nothing.
                    case VMWareConsoleType.WorkstationPlayer:
                        Kernel.UIService.Invoke(() =>
                        {
                            bool r =Kernel.UIService.ShowErrorMessage(MsgResources.VMwarePlayerNotSupportedMac, false);
                        });
                        break;
                }
            });
            return null;
        }

        /// <summary>
        /// Returns null with no dialog when VMid is empty, and null after a not-found message when
        /// GetVM returns null. Otherwise it returns whatever StartVMRC returns.
        /// </summary>
        private VMwareCallResult StartVmrcFromId(VMRCConnection connection)
        {
            if (!string.IsNullOrEmpty(connection.VMid))
            {
                var vmResult = _VMwareClient.GetVM(connection.VMid);
                if (vmResult != null)
                {
                    return _VMwareClient.StartVMRC(vmResult);
                }
                else
                {
                    Kernel.UIService.Invoke(() =>
                    {
                        bool q = Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.VirtualMachineXCouldNotBeFound, connection.VMid), false);
                    });
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the id variant, this calls GetVMFromName even when VMName is null or empty. A
        /// null lookup shows the not-found message with VMName filled into it.
        /// </summary>
        private VMwareCallResult StartVmrcFromName(VMRCConnection connection)
        {
            var vmResult = _VMwareClient.GetVMFromName(connection.VMName);
            if (vmResult != null)
            {
                return _VMwareClient.StartVMRC(vmResult);
            }
            else
            {
                Kernel.UIService.Invoke(() =>
                {
                    bool q = Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.VirtualMachineXCouldNotBeFound, connection.VMName), false);
                });
            }

            return null;
        }
    }
}
