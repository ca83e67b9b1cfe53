using System;

namespace Daldevel.AuthBroker.Views;

/// <summary>
/// A navigation about to start in the sign-in window; setting Cancel stops it.
/// </summary>
internal sealed class AuthBrokerNavigationStartingEventArgs : EventArgs
{
    public AuthBrokerNavigationStartingEventArgs(Uri request)
    {
        this.Request = request;
    }

    public bool Cancel { get; set; }

    public Uri Request { get; }
}
