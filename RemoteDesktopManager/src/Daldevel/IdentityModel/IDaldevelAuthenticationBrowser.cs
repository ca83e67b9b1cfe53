using System;

namespace Daldevel.IdentityModel
{
    /// <summary>
    /// The window a web sign-in runs in: the front end implements it; the sign-in follows the pages it reports and
    /// closes it when done.
    /// </summary>
    public interface IDaldevelAuthenticationBrowser
    {
        event DaldevelAuthenticationBrowserClosingEventHandler OnClosing;

        event DaldevelAuthenticationBrowserNavigatingEventHandler OnNavigating;

        void Close();

        void Open(string url);

        void SetObjectForScripting(object forScripting);
    }

    /// <summary>The window is closing; ok is false when the user cancelled.</summary>
    public delegate void DaldevelAuthenticationBrowserClosingEventHandler(object sender, bool ok);

    /// <summary>The window went to a new address.</summary>
    public delegate void DaldevelAuthenticationBrowserNavigatingEventHandler(object sender, Uri uri);
}
