namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The names a login settings page is built with: its nib, and the keys its password view binds to on the
    /// entry's model.
    /// </summary>
    public static class LoginBootstrap
    {
        public const string ConnectionSettingKey = "ILOWebConnectionSettingsViewController";

        public const string ModelKeyEditedPassword = "value";

        public const string ModelKeyPassword = "ilo.password";

        public const string ModelKeyPasswordEnabled = "enabled";

        public const string ModelKeyUsername = "ilo.userName";
    }
}
