namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An add-on for an application the user may have installed: whether it ships with the program, and whether an
    /// installation path names its application.
    /// </summary>
    public interface IAddOnOptionalInfo
    {
        bool IsIntegratedAddOn { get; set; }

        bool IsApplicationInstallationPath(string name);
    }
}
