/*
 * Builds the embedded VMware remote console view for a VMRC entry. CreateFrame can first ask for a
 * VM ID in a sheet. It then logs in to the host with the entry's VMRC credentials and requests a
 * WebMKS ticket for the VM, preferring the VM ID over the VM name. If no ticket is obtained, the
 * failure is shown to the user and logged, and no view is created. Otherwise an
 * EmbeddedVMRCViewController is built from the result.
 */
using System;
using System.Web.Services.Protocols;

using AppKit;

using Client;

using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.VMware;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof (VMwareVmrcConnectionTypeDescriptor), true)]
    public class EmbeddedVMwareVmrcConnector : EmbeddedConnector
    {
        /// <summary>
        /// Holds the VMwareClient created by the most recent CreateFrame call; each call replaces
        /// it.
        /// </summary>
        private VMwareClient client;

        public EmbeddedVMwareVmrcConnector()
        {

        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            VimApi.VirtualMachineTicket ticket;
            // The ID typed into the sheet is written into the entry's VMid, so it drives the
            // ticket request below. Cancelling returns null and creates no view.
            if (result.Connection.VMRC.PromptForVMName)
            {
                var controller = new NewNameViewController(UIResources.FrmEnterAVMId_Title,
                                                            (NSImage)ImageResources.RibbonVMWareLarge);
                if (DialogHelper.RunSheetForController(controller) != System.Windows.Forms.DialogResult.OK)
                {
                    return null;
                }

                result.Connection.VMRC.VMid = controller.TextValue;
            }

            ticket = null;
            try
            {
                client = new VMwareClient(result.Connection.VMRC.Hostname, result.Connection.VMRC.UserName,
                                          result.Connection.VMRC.Password);
                // A non-empty VMid wins, and VMName is used only when VMid is empty. The same
                // choice names the VM in the error message below.
                ticket = client.AcquireWebMksTicket(string.IsNullOrEmpty(result.Connection.VMRC.VMid)
                                                        ? result.Connection.VMRC.VMName
                                                        : result.Connection.VMRC.VMid);
            }
            catch (Exception ex)
            {
                // A SoapException whose message matches the login failure text gets the
                // bad-credentials message. Any other SOAP fault names the VM, and any non-SOAP
                // exception gets a generic server message. Every case is logged.
                if (ex is SoapException)
                {
                    if (ex.Message.Contains("Cannot complete login due to an incorrect user name or password."))
                    {
                        MessageBox.Show(MsgResources.CannotCompleteLoginDueToAnIncorrectUsernameOrPassword);
                    }
                    else
                    {
                        MessageBox.Show(String.Format(MsgResources.CouldNotObtainTicketForVM,
                                                      string.IsNullOrEmpty(result.Connection.VMRC.VMid)
                                                          ? result.Connection.VMRC.VMName
                                                          : result.Connection.VMRC.VMid));
                    }
                }
                else
                {
                    MessageBox.Show(MsgResources.CouldNotConnectToVMwareServer);
                }

                LogManager.LogError(ex.Message);
            }

            // The ticket is only checked for null here and is not passed to the view controller.
            if (ticket == null)
            {
                return null;
            }

            return new EmbeddedVMRCViewController(result);
        }
    }
}
