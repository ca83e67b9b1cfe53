/*
 * Signs in by email for the cloud data source and closes the dialog with Ok once a bearer token is
 * returned or authentication reports completion. OnConnect validates the email, then starts two
 * background tasks that share the captured needLogin flag. The first requests a token through
 * ThreadManager.Invoke. The second polls LucidAuthentication every 500 ms until a token arrives,
 * authentication completes, the device timeout is hit or cancelAuthentication is set. A timeout or
 * a cancellation closes the dialog with Cancel.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Task = System.Threading.Tasks.Task;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Onboarding;

public class OnboardingCloudDataSourceWindow : BaseModalDialog
{
    [Builder.Object] private readonly Entry txtEmail;
    private readonly System.Timers.Timer timer = new System.Timers.Timer();
    /// <summary>
    /// Polled by the second task in OnConnect; when true, the loop records a device timeout and
    /// closes the dialog with Cancel.
    /// </summary>
    private bool cancelAuthentication = false;
    private bool connecting = false;

    public OnboardingCloudDataSourceWindow() : this(BuilderHelper.CreateBuilder())
    {
    }

    private OnboardingCloudDataSourceWindow(Builder builder) : base(builder
        .GetRawOwnedObject("OnboardingCloudDataSourceWindow"))
    {
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);
    }

    public string Username => txtEmail.Text;

    private string GetAccessToken(string username)
    {
        LucidAuthenticationParams @params = new LucidAuthenticationParams();
        @params.DefaultUser = username;
        // The null-conditional yields null when Authenticate returns null, which OnConnect treats
        // like an empty token, meaning login is still needed.
        return LucidAuthentication.Authenticate(@params)?.BearerToken;
    }

    private void OnConnect(object sender, EventArgs args)
    {
        if (string.IsNullOrEmpty(Username))
        {
            UIManager.ShowValidationErrorMessage(MsgResources.TheEmailIsRequired, txtEmail);
            return;
        }

        cancelAuthentication = false;
        connecting = true;
        timer.Enabled = true;
        // Read once here, so the token request uses the email as it was when Connect was clicked.
        string username = Username;
        // Shared by both tasks. It starts true, so the polling loop runs at least one 500 ms pass.
        // It becomes false when the token request returns a non-empty token, which ends the
        // polling loop after its current pass.
        bool needLogin = true;
        Task.Run(() =>
        {
            ThreadManager.Invoke(() =>
            {
                string accessToken = GetAccessToken(username);
                needLogin = string.IsNullOrEmpty(accessToken);
                if (needLogin)
                {
                    return;
                }

                Respond(ResponseType.Ok);
                Hide();
            });
        });

        System.Threading.Tasks.Task.Run(() =>
        {
            while (needLogin)
            {
                Thread.Sleep(500);
                if (LucidAuthentication.AuthenticationComplete)
                {
                    ThreadManager.Invoke(() =>
                    {
                        Respond(ResponseType.Ok);
                        Hide();
                    });
                    return;
                }

                if (LucidAuthentication.DeviceTimeoutHit)
                {
                    connecting = false;
                    ThreadManager.Invoke(() =>
                    {
                        Respond(ResponseType.Cancel);
                        Hide();
                    });
                    return;
                }

                if (cancelAuthentication)
                {
                    // Marks the device flow as timed out in the shared LucidAuthentication state
                    // before closing with Cancel.
                    LucidAuthentication.DeviceTimeoutHit = true;
                    connecting = false;
                    ThreadManager.Invoke(() =>
                    {
                        Respond(ResponseType.Cancel);
                        Hide();
                    });
                    return;
                }
            }
        });
    }

    private void OnCreateAccount(object sender, EventArgs args)
    {
        ActionManager.CreateRDMOAccount();
    }
}
