namespace Daldevel.Cloud.ApiWrapper
{
    /// <summary>
    /// A sign-in browser shown as a dialog: before each sign-in the user to prefill is given and the source is
    /// cleared (WebAuthenticationProvider).
    /// </summary>
    public interface IAuthenticationDialog
    {
        string UserName { get; set; }

        string Source { get; set; }
    }
}
