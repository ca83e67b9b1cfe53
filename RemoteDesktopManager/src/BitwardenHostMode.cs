/*
 * Bitwarden host choices: Default 0, Custom 1, then CustomUrl 2 through Cloud 9.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum BitwardenHostMode
    {
        Default = 0,
        Custom = 1,
        CustomUrl,
        OnPrem,
        USA,
        Europe,
        Vaultwarden,
        UseOfficialUrl,
        UseCustomUrl,
        Cloud,
    }
}
