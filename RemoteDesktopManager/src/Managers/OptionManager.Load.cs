namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Reloads the options from where OptionService keeps them (RDMProxy, when another instance changed them).
    /// </summary>
    internal static class OptionManagerLoad
    {
        extension(OptionManager)
        {
            internal static void LoadOptions() => Kernel.OptionService.LoadOptions();

            internal static void LoadSensitiveOptions() => Kernel.OptionService.LoadSensitiveOptions();
        }
    }
}
