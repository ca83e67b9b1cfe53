/*
 * Launches an external VMware remote console for a VMRC entry on a background task and returns at
 * once. Connect prompts for missing credentials, shows a loading tooltip, and then, on the task,
 * creates a VMwareClient and starts the console. It finds the VM by name or by ID depending on the
 * console type. Dialogs and error messages are run on the UI thread through
 * Kernel.UIService.Invoke. The private helpers use the client field, so they only work after the
 * task has assigned it.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.VMware;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(VMwareVmrcConnectionTypeDescriptor))]
    public class VMwareVmrcConnector : BaseConnector
    {
        /// <summary>
        /// Assigned inside the background task and then read by both private helpers. Each Connect
        /// call replaces it.
        /// </summary>
        VMwareClient client;

        public VMwareVmrcConnector() { }

        #region Override
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // The prompt appears when either the user name or the password is empty. Its answers
            // are written back onto the entry's VMRC settings.
            if (String.IsNullOrEmpty(connection.VMRC.UserName) || string.IsNullOrEmpty(connection.VMRC.Password))
            {
                var login = Kernel.UIService.ShowLoginUsernamePassword(connection.VMRC.UserName, connection.VMRC.Password, UIResources.FrmVMWareLogin_WizardTitle, ImageResources.SessionVMWareConsoleLarge);

                // The login is abandoned on Cancel or when both fields come back empty. A single
                // filled field is accepted.
                if (String.IsNullOrEmpty(login.UserName) && String.IsNullOrEmpty(login.Password) || login.Cancel)
                {
                    return null;
                }
                
                connection.VMRC.UserName = login.UserName;
                connection.VMRC.Password = login.Password;
            }
            Kernel.UserNotificationService.ShowStatusToolTip(MsgResources.VMRC, MsgResources.LoadingVMRC, Resources.VMRCTemplate);
            // The task is not awaited, so Connect returns before the console starts. Exceptions
            // inside the task are caught and reported from within it.
            Task.Run(() =>
            {
                try
                {
                client = new VMwareClient(connection.VMRC.Hostname, connection.VMRC.UserName, connection.VMRC.Password);
                // Mkms looks the VM up by name and Server looks it up by ID. Workstation and
                // Player only show an unsupported message, and Fusion does nothing.
                switch (connection.VMRC.VMWareConsole)
                {
                    case VMWareConsoleType.VMWareMkms:
                        {
                            if (connection.VMRC.PromptForVMName)
                            {
                                string vmName = null; //MUST BE IN UI THREAD
                                // vmName is read right after Invoke returns, so this relies on
                                // Invoke running the dialog to completion first. An empty or
                                // cancelled answer ends the task.
                                Kernel.UIService.Invoke(() => { vmName = Kernel.UIService.ShowTextFieldDialog(UIResources.FrmEnterAVMName_Title, null, null); });

                                if (String.IsNullOrEmpty(vmName))
                                {
                                    return;
                                }

                                connection.VMRC.VMName = vmName;
                            }

                            var result = this.TryExtractConsoleSessionFromVMName(connection.VMRC);

                            // A null result means the VM was not found, and the helper has already
                            // shown a message. Only a non-null failed result is reported here.
                            if (result != null && !result.Success)
                            {
                                Kernel.UIService.Invoke(() => { Kernel.UIService.ShowErrorMessage(result.Error.Message); LogManager.LogError(result.Error); });
                            }
                        }
                        break;
                    case VMWareConsoleType.VMWareServer:
                        {
                            if (connection.VMRC.PromptForVMName)
                            {
                                string vmName = null; //MUST BE IN UI THREAD
                                // The same prompt flow as the Mkms case, except that the answer is
                                // stored as the VM ID rather than the name.
                                Kernel.UIService.Invoke(() => { vmName = Kernel.UIService.ShowTextFieldDialog(UIResources.FrmEnterAVMId_Title, null, null); });

                                if (String.IsNullOrEmpty(vmName))
                                {
                                    return;
                                }

                                connection.VMRC.VMid = vmName;
                            }
                            var result = this.TryExtractConsoleSessionFromVMid(connection.VMRC);

                            if (result != null && !result.Success)
                            {
                                Kernel.UIService.Invoke(() => { Kernel.UIService.ShowErrorMessage(result.Error.Message); LogManager.LogError(result.Error); });
                            }
                        }
                        break;
                    case VMWareConsoleType.VMWareWorkstation:
                        // This message is shown through Invoke so it runs on the UI thread.
                        Kernel.UIService.Invoke(() => { Kernel.UIService.ShowErrorMessage(MsgResources.VMwareRemoteConsoleVersionNotSupportedAnymorePleaseChangeSettings); });
                        break;
                    case VMWareConsoleType.VMWarePlayer:
                        Kernel.UIService.Invoke(() => { Kernel.UIService.ShowErrorMessage(MsgResources.VMwarePlayerNotSupportedMac); });
                        break;
                    case VMWareConsoleType.VMWareFusion:
                        // Fusion is matched but does nothing, so no console starts and no message
                        // is shown.
                        break;
                }
                }
                catch (Exception ex)
                {
                    // Any failure in login, lookup or console start is shown and logged on the UI
                    // thread.
                    Kernel.UIService.Invoke(() => { Kernel.UIService.ShowErrorMessage(ex.Message); LogManager.LogError(ex); });
                }
            });

            // The result is null on every path, so the caller gets no ConnectionResult for these
            // sessions.
            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// An empty VMid returns null with no message. An ID that is not found shows a message and
        /// returns null. Otherwise the StartVMRC result is returned.
        /// </summary>
        private VMwareCallResult TryExtractConsoleSessionFromVMid(VMRCConnection connection)
        {
            if (!string.IsNullOrEmpty(connection.VMid))
            {
                VMwareResult machineResult = client.GetVM(connection.VMid);

                if (machineResult != null)
                {
                    return client.StartVMRC(machineResult);
                }

                Kernel.UIService.Invoke(() => { Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.VirtualMachineXCouldNotBeFound, connection.VMid)); });
            }

            return null;
        }

        /// <summary>
        /// Unlike the ID variant, the name is passed to the lookup without an empty check. A VM
        /// that is not found shows a message and returns null.
        /// </summary>
        private VMwareCallResult TryExtractConsoleSessionFromVMName(VMRCConnection connection)
        {
            VMwareResult machineResult = client.GetVMFromName(connection.VMName);

            if (machineResult != null)
            {
                return client.StartVMRC(machineResult);
            }

            Kernel.UIService.Invoke(() => { Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.VirtualMachineXCouldNotBeFound, connection.VMName)); });
            return null;
        }

        #endregion

    }
}
