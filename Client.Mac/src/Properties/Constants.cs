namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// The application's constants the front end reads (the Dropbox view opens a downloaded file with the
    /// application it names); as in Resources, a name's value is its own name.
    /// </summary>
    public static class Constants
    {
        public static string RemoteDesktopManagerApplicationIdentifierV8 => nameof(RemoteDesktopManagerApplicationIdentifierV8);
    }
}
