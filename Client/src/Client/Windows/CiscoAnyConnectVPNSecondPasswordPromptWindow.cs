/*
 * Prompts for a second password and exposes it through SecondPassword. When a configuration is
 * given, the label switches to the SMS text and an SMS button appears. That button starts the VPN
 * process, waits, sends the credentials and the SMS-code request, pumps UI events for a while, and
 * then ends the process. Without a configuration the dialog is a plain password prompt.
 */
using System.Diagnostics;
using System.Threading;
using Client.Utils;
using Client.Views.Controls;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows;

public class CiscoAnyConnectVPNSecondPasswordPromptWindow : BaseModalDialog
{
    [UI] private readonly Gtk.Label          lblSecondPassword;
    [UI] private readonly PasswordEntry      txtPassword;
    [UI] private readonly Gtk.Button         butOk;
    [UI] private readonly Gtk.Button         butSMS;
    private readonly      CiscoAnyConnectVPNConfiguration configuration;

    public CiscoAnyConnectVPNSecondPasswordPromptWindow(CiscoAnyConnectVPNConfiguration configuration = null)
    {
        this.configuration = configuration;

        lblSecondPassword.Text = configuration != null ? StaticResources.SMS : UIResources.lblSecondPassword;
        // The SMS button, and so OnSMSPasscode, is available only when a configuration was given.
        butSMS.Visible      = configuration != null;
    }

    public string SecondPassword => txtPassword.Password;

    private void OnPasswordChange(object sender, EventArgs args)
    {
        // OK stays disabled while the password is empty or whitespace.
        butOk.Sensitive = !string.IsNullOrWhiteSpace(SecondPassword);
    }

    private void OnSMSPasscode(object sender, EventArgs args)
    {
        using Process ciscoAnyConnectVPNProcess = CiscoAnyConnectVPNAddOn.StartProcess(configuration);

        // Waits WaitPriorCredential times 1000 before sending anything; a value of 2 becomes 2000.
        UIManager.Sleep(configuration.WaitPriorCredential * 1000);

        // A process that didn't start or has already exited gets nothing sent.
        if (ciscoAnyConnectVPNProcess == null || CiscoAnyConnectVPNAddOn.HasExited(ciscoAnyConnectVPNProcess))
        {
            return;
        }

        try
        {
            CiscoAnyConnectVPNAddOn.SendCredentials(configuration, ciscoAnyConnectVPNProcess);
            CiscoAnyConnectVPNAddOn.SendSecondPasswordGetSMSCode(configuration, ciscoAnyConnectVPNProcess);
            CiscoAnyConnectVPNAddOn.SendAfterCredentials(configuration, ciscoAnyConnectVPNProcess);

            // 1000 one-millisecond sleeps with DoEvents between them keep the UI responsive for at
            // least a second before the process is ended.
            for (int i = 0; i < 1000; i++)
            {
                Thread.Sleep(1);
                ApplicationManager.DoEvents();
            }
        }
        catch
        {
            // On a failure the process is killed before the exception is rethrown; after
            // successful sends it is killed below as well.
            if (!ciscoAnyConnectVPNProcess.HasExited)
            {
                ciscoAnyConnectVPNProcess.Kill();
            }
            throw;
        }

        if (!ciscoAnyConnectVPNProcess.HasExited)
        {
            ciscoAnyConnectVPNProcess.Kill();
        }
    }
}
