namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The nib names of the dialogs the view controllers load; each value is its own name.
    /// </summary>
    public static class Dialogs
    {
        public const string CredentialsPasswordBoxView = nameof(CredentialsPasswordBoxView);
        public const string EnterCredentialsPasswordBoxView = nameof(EnterCredentialsPasswordBoxView);
        public const string SelectPasswordBoxEntry = nameof(SelectPasswordBoxEntry);
    }
}
