namespace Daldevel.RemoteDesktopManager
{
    public enum SealState
    {
        Active,
        Inherit,
        IntendedToBeSealed,
        locked,
        NotALegacySeal,
        Sealed,
        SealedAndUnlocked,
        SealedAndUnsealed,
        Unsealed,
    }
}
