namespace Daldevel.RemoteDesktopManager
{
    public enum PasswordTemplateMode
    {
        Default,
        Custom,
    }
}
