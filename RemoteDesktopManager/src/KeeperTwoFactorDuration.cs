namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How long Keeper remembers a two-factor sign-in (the Keeper SDK's TwoFactorDuration, under
    /// names the front end translates): NEVER asks at every login.
    /// </summary>
    public enum KeeperTwoFactorDuration
    {
        NEVER,
    }
}
