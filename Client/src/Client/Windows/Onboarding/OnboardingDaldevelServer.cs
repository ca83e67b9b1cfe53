/*
 * Collects a server host and user name and closes with Ok only when both pass validation; the
 * caller reads them through Host and Username. OnConfirm checks, in order, that a host is present,
 * that it is an absolute http or https URL, and that a user name is given. It stops at the first
 * failure and shows a message on the failing entry.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Onboarding;

public class OnboardingDaldevelServer : BaseModalDialog
{
    [Builder.Object] private readonly Entry txtHost;
    [Builder.Object] private readonly Entry txtUsername;

    public OnboardingDaldevelServer() : this(BuilderHelper.CreateBuilder())
    {
    }

    private OnboardingDaldevelServer(Builder builder) : base(builder
        .GetRawOwnedObject("OnboardingDaldevelServerWindow"))
    {
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);
    }

    public string Host => txtHost.Text;
    public string Username => txtUsername.Text;


    private void OnConfirm(object sender, EventArgs args)
    {
        if (string.IsNullOrEmpty(Host))
        {
            UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, txtHost);
            return;
        }

        if (!IsValidWebUrl(Host))
        {
            UIManager.ShowValidationErrorMessage(MsgResources.TheUrlNeedToStartWithHttpOrHttps, txtHost);
            return;
        }

        if (string.IsNullOrEmpty(Username))
        {
            UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, txtUsername);
            return;
        }

        Respond(ResponseType.Ok);
        Hide();
    }

    private static bool IsValidWebUrl(string uriString, bool allowEmpty = false)
    {
        if (!uriString.StartsWith("http://") && !uriString.StartsWith("https://"))
        {
            return false;
        }

        return Uri.IsWellFormedUriString(uriString, UriKind.Absolute);
    }
}
