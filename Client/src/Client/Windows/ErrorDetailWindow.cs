/*
 * Shows the details of an exception in a modal dialog. It lists the message, type name,
 * application version, memory usage, running time and stack trace, followed by the chain of inner
 * exceptions. The user can close the dialog or send the message and trace text through
 * CloudManager.
 */
using System;

using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class ErrorDetailWindow : BaseModalDialog
    {
        private const string InnerExceptionSeparator = "------------------------------------------";

        [UI] private readonly Image image = null;
        [UI] private readonly Label lblMessage = null;
        [UI] private readonly Label lblRunningSince = null;
        [UI] private readonly Label lblMemoryUsage = null;
        [UI] private readonly Label lblExceptionType = null;
        [UI] private readonly Label lblVersion = null;
        [UI] private readonly TextView txtStackTrace = null;

        public ErrorDetailWindow(Exception ex) : base()
        {
            image.Pixbuf = (Gdk.Pixbuf)ImageResources.ErrorLarge;

            lblMessage.Text = ex.Message;
            lblExceptionType.Text = ex.GetType().Name;
            lblVersion.Text = UIManager.VersionLabel;
            lblMemoryUsage.Text = Daldevel.RemoteDesktopManager.Kernel.ApplicationService.MemoryUsageText;
            lblRunningSince.Text = Daldevel.RemoteDesktopManager.Kernel.ApplicationService.RunningSinceText;
            txtStackTrace.Buffer.Text = ex.StackTrace;

            if (ex.InnerException != null)
            {
                // The outer exception's type and message already appear in the labels, so only its
                // trace is shown. Each inner exception follows after a separator line.
                txtStackTrace.Buffer.Text += $"\n\n{InnerExceptionSeparator}\n\n" + BuildErrorDetails(ex.InnerException);
            }
        }

        private static string BuildErrorDetails(Exception exception)
        {
            // Recurses down the InnerException chain. For A wrapping B, the result is A's type,
            // message and trace, then a separator, then the same for B, with no limit on depth.
            string text = $"{exception.GetType().Name} - {exception.Message}\r\n\r\n{exception.StackTrace}";

            if (exception.InnerException != null)
            {
                text += $"\n\n{InnerExceptionSeparator}\n\n" + BuildErrorDetails(exception.InnerException);
            }

            return text;
        }

        private void OnOk(object sender, EventArgs args)
        {
            Hide();
        }

        private void OnSendToSupport(object sender, EventArgs args)
        {
            // The dialog hides and thanks the user only when the send reports success; otherwise
            // it stays open.
            if (CloudManager.SendErrorMessage(lblMessage.Text + "\n" + txtStackTrace.Buffer.Text, null))
            {
                Hide();
                UIManager.ShowMessage(MsgResources.YourErrorMessageWasSentToUsThankYou);
            }
        }
    }
}
