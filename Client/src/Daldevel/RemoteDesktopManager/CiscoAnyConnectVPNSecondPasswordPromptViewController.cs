/*
 * Shows a prompt for a second password for a Cisco VPN connection, with an optional button that
 * asks the VPN client to send an SMS code. The text field is bound two-way to the exported
 * secondPassword key, and each change re-checks whether the host dialog's OK button should be
 * enabled. With a configuration, the field is labelled for SMS and the button is shown; without
 * one, the button stays hidden and the label is the generic second-password text. The button's
 * handler starts a client process, sends credentials and the SMS request, pumps the UI loop for
 * about a second, then kills and disposes the process.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Collections.Generic;
using System.Threading;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public class CiscoAnyConnectVPNSecondPasswordPromptViewController : BaseViewController
    {
        /// <summary>
        /// Created in the constructor, so AdditionalDialogControls returns the same instance
        /// whether or not LoadView has run; LoadView only styles it.
        /// </summary>
        private readonly NSButton butSMS;
        private string secondPassword;
        /// <summary>
        /// Null selects the plain mode: LoadView hides the SMS button and uses the generic label.
        /// </summary>
        private readonly CiscoAnyConnectVPNConfiguration _configuration;

        public CiscoAnyConnectVPNSecondPasswordPromptViewController(CiscoAnyConnectVPNConfiguration configuration = null) : base()
        {
            this._configuration = configuration;
            butSMS = new NSButton();
        }

        /// <summary>
        /// A new array is built on each access, but it always wraps the same button.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[] { this.butSMS };

        /// <summary>
        /// Exported so the text field binding in LoadView can read and write this property through
        /// key-value coding.
        /// </summary>
        [Export("secondPassword")]
        public string SecondPassword
        {
            get => this.secondPassword;
            set
            {
                this.WillChangeValue("secondPassword");
                this.secondPassword = value;
                this.DidChangeValue("secondPassword");
                // Runs after every set, including each keystroke pushed by the continuous binding,
                // so OK follows the field's content.
                this.SetControlStates();
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            this.View.TranslatesAutoresizingMaskIntoConstraints = false;
            var header = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = StaticResources.CiscoSecureClient,
                Image = ImageResources.VPNCiscoLarge,
            };
            header.EmbedUnder(this.View);

            var grid = new UIGrid.UIGrid(this.Class.Name);

            var box = grid.CreateBox();

            // With a configuration the row reads as SMS, matching the visible send-code button.
            var labelTitle = _configuration == null ? UIResources.lblSecondPassword : StaticResources.SMS;
            var passwordCell = new UITextFieldCell(400);
            // ContinuouslyUpdatesValue pushes each keystroke into SecondPassword instead of
            // waiting for editing to end.
            passwordCell.NativeTextField.Bind("value", this, "secondPassword", new BindingOptions() { ContinuouslyUpdatesValue = true });
            box.CreateStandardRow(new UILabelCell(labelTitle, bold: true), passwordCell);

            var size = grid.GetMinimumSize();
            // Width is the grid's minimum; height adds 75 points to the grid's minimum.
            this.View.PreferredSize = new CGSize(size.Width, size.Height + 75);

            grid.EmbedUnder(this.View, header);
            
            this.butSMS.Title = UIResources.butSendSmsValidationCode;
            this.butSMS.BezelStyle = NSBezelStyle.Rounded;
            this.butSMS.Bordered = true;
            this.butSMS.Font = NSFont.SystemFontOfSize(13);
            this.butSMS.SetButtonType(NSButtonType.MomentaryPushIn);

            EventSubscriptionHandler.RegisterEventHandler(GetSMSPasscode, handler => this.butSMS.Activated += handler, handler => this.butSMS.Activated -= handler);

            this.butSMS.Hidden = _configuration == null;
        }

        private void GetSMSPasscode(object obj, EventArgs e)
        {
            var process = CiscoAnyConnectVPNAddOn.StartProcess(_configuration);
            try
            {
                // WaitPriorCredential is in seconds, so a value of 3 sleeps 3000 ms before
                // credentials are sent.
                UIManager.Sleep(_configuration.WaitPriorCredential * 1000);

                // Returns without sending anything if the process did not start or has already
                // ended; the finally block still runs.
                if (process == null || CiscoAnyConnectVPNAddOn.HasExited(process))
                    return;

                // The steps run in this order: credentials first, then the SMS code request, then
                // the after-credentials step.
                CiscoAnyConnectVPNAddOn.SendCredentials(_configuration, process);
                CiscoAnyConnectVPNAddOn.SendSecondPasswordGetSMSCode(_configuration, process);
                CiscoAnyConnectVPNAddOn.SendAfterCredentials(_configuration, process);

                // That way background job are run on the UI thread
                for (int i = 0; i < 1000; i++)
                {
                    // 1000 passes of a 1 ms sleep plus DoEvents keep the UI loop running for at
                    // least about one second.
                    Thread.Sleep(1);
                    ApplicationManager.DoEvents();
                }

                // The client is not left running once the SMS request has had its time.
                if (!process.HasExited)
                    process.Kill();
            }
            catch
            {
                // Any failure stops a still-running client before the exception is rethrown to the
                // caller.
                if (process != null && !process.HasExited)
                    process.Kill();
                throw;
            }
            finally
            {
                // Runs on every path, including the early return, so the process handle is always
                // released.
                process?.Dispose();
            }
        }

        /// <summary>
        /// Whitespace-only input counts as empty, so OK stays disabled until real text is entered.
        /// </summary>
        private void SetControlStates()
        {
            (this.DialogHost.OKButton as NSButton).Enabled = !string.IsNullOrWhiteSpace(this.SecondPassword);
        }
    }
}
