/*
 * Signs the user in by email, fetches the hub URLs available to that account and picks one,
 * closing with Ok when a hub is chosen. OnNext resets the shared flags and starts a 500 ms timer
 * and two background tasks. One task obtains the token and fetches the hubs; the other polls for a
 * device timeout or a cancellation. Both report through the connecting and userServicesFetched
 * flags. Timer_Tick reads these flags to switch the button between Cancel and Next, and once the
 * work is done it opens the hub selector if several hubs were found.
 */
using Client.Helpers;
using Daldevel.Cloud.ApiWrapper.Models;
using Daldevel.Hub.Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Gtk;
using Task = System.Threading.Tasks.Task;
using System.Linq;
using static Daldevel.RemoteDesktopManager.Kernel;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Onboarding;

public class OnboardingHubBusinessWindow : BaseModalDialog
{
    [Builder.Object] private readonly Entry txtEmail;
    [Builder.Object] private readonly Button butNext;
    private System.Timers.Timer timer = new System.Timers.Timer();
    /// <summary>
    /// Filled by the fetch task in OnNext and read by Timer_Tick to list the URLs in the selector.
    /// </summary>
    private UserService[] userHubs;
    private string selectedHub;
    private bool cancelAuthentication = false;
    private bool connecting = false;
    /// <summary>
    /// Set only when several hubs came back and none is selected yet; Timer_Tick then opens the
    /// selector.
    /// </summary>
    private bool showHubSelector = false;
    /// <summary>
    /// True once the fetch has finished, failed or been cancelled. When it is true and connecting
    /// is false, the work counts as done and Timer_Tick stops the timer.
    /// </summary>
    private bool userServicesFetched = false;
    private bool noHubAvailableCancel = false;

    public OnboardingHubBusinessWindow() : this(BuilderHelper.CreateBuilder())
    {
    }

    private OnboardingHubBusinessWindow(Builder builder) : base(builder
        .GetRawOwnedObject("OnboardingHubBusinessWindow"))
    {
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);
        timer.Interval = 500;
        timer.Elapsed += Timer_Tick;
    }

    public string Username => txtEmail.Text;

    public string SelectedHub
    {
        get => selectedHub;
        // A non-empty value closes the dialog with Ok; a null or empty value is only stored and
        // leaves the dialog open.
        set
        {
            selectedHub = value;
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            Respond(ResponseType.Ok);
            Hide();
        }
    }

    private bool NoHubAvailableCancel
    {
        get => noHubAvailableCancel;
        set
        {
            noHubAvailableCancel = value;
            // Any assignment of true shows the no-hub error, marshalled through
            // ThreadManager.Invoke; OnNext's reset to false shows nothing.
            if (value == true)
            {
                ThreadManager.Invoke(() => UIManager.ShowErrorMessage(UIResources.lblNoHubAvailableWithThisAccount, null, null));

            }
        }
    }

    private string GetAccessToken(string username, bool isRetry = false)
    {
        try
        {
            LucidAuthenticationParams @params = new LucidAuthenticationParams();
            @params.DefaultUser = username;
            return LucidAuthentication.Authenticate(@params).BearerToken;
        }
        catch (Exception ex)
        {
            // A user cancellation returns empty without a message; any other failure is shown
            // first. In both cases the empty result makes OnNext stop.
            if (!(ex is UserCancelConnectionException))
            {
                UIManager.ShowErrorMessage(ex.Message, null, null);
            }
            
            return string.Empty;
        }
    }

    private void OnCancel(object sender, EventArgs args)
    {

    }
    
    private void OnNext(object sender, EventArgs args)
    {
        if (string.IsNullOrEmpty(Username))
        {
            UIManager.ShowValidationErrorMessage(MsgResources.TheEmailIsRequired, txtEmail);
            return;
        }

        NoHubAvailableCancel = false;
        cancelAuthentication = false;
        userServicesFetched = false;
        showHubSelector = false;
        connecting = true;
        timer.Enabled = true;

        Task.Run(async () =>
        {
            // The token is requested through ThreadManager.InvokeAndReturn while this task waits
            // for the result.
            string token = ThreadManager.InvokeAndReturn(() => GetAccessToken(Username));
            if (string.IsNullOrEmpty(token))
            {
                userServicesFetched = true;
                connecting = false;
                return;
            }

            (userHubs, var exception) = await HubClientUtils.GetPasswordHubUrls(OptionManager.Options.RDMOUrl, Username, token);

            if (exception != null)
            {
                userServicesFetched = true;
                connecting = false;
                ThreadManager.Invoke(() => UIManager.ShowErrorMessage(exception.Message, null, null));
                return;
            }

            if(userHubs == null || userHubs.Length == 0)
            {
                userServicesFetched = true;
                connecting = false;
                NoHubAvailableCancel = true;
                return;
            }

            // With exactly one hub no selector is needed: its URL is assigned to SelectedHub,
            // whose setter closes the dialog with Ok.
            if (userHubs.Length == 1)
            {
                string hubUrl = userHubs[0].Url;
                ThreadManager.Invoke(() => SelectedHub = hubUrl);
                connecting = false;
                return;
            }

            // Example: three hubs and no hub chosen yet set showHubSelector, and the first tick
            // after the work is done offers all three URLs.
            if (string.IsNullOrEmpty(SelectedHub))
            {
                userServicesFetched = true;
                connecting = false;
                showHubSelector = true;
                return;
            }

            connecting = false;
        });

        Task.Run(() =>
        {
            do
            {
                Thread.Sleep(500);

                if (userServicesFetched)
                {
                    return;
                }

                if (LucidAuthentication.DeviceTimeoutHit)
                {
                    connecting = false;
                    return;
                }
            } while (!cancelAuthentication);

            // Reached only after cancelAuthentication becomes true. The device flow is marked
            // timed out, and the flags are set so Timer_Tick sees the work as done.
            LucidAuthentication.DeviceTimeoutHit = true;
            userServicesFetched = true;
            connecting = false;
        });
    }

    private void SetConnectingControlStates()
    {
        // While connecting, or before the fetch has finished, the entry is locked and the button
        // acts as Cancel; afterwards it acts as Next again.
        txtEmail.Sensitive = !connecting && userServicesFetched;

        var cancelNextCondition = !connecting && userServicesFetched;
        butNext.Label = cancelNextCondition ? UIResources.lblNext : UIResources.lblCancel;
        // Swaps the Clicked handler to match the label: the handler of the other state is detached
        // and the one for the current state is attached.
        butNext.Clicked -= cancelNextCondition ? OnCancel : OnNext;
        butNext.Clicked += cancelNextCondition ? OnNext : OnCancel;
    }

    private void Timer_Tick(object sender, EventArgs e)
    {
        ThreadManager.Invoke(() => SetConnectingControlStates());

        if(!connecting && userServicesFetched)
        {
            // Stopping the timer here ends the periodic control-state updates once the work is
            // done.
            timer.Enabled = false;

            if (showHubSelector)
            {
                ThreadManager.Invoke(() => SelectedHub = UIService.SelectDaldevelHubBusinessUrl(userHubs.Select(hub => hub.Url).ToArray()));
            }
        }
    }
}
