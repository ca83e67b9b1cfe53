namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How long an access approval asked from Secret Server's security prompt lasts; the prompt
    /// turns each into its expiration date.
    /// </summary>
    public enum SecretServerApprovalDuration
    {
        Minute30,
        Hour1,
        Hours4,
        Hours8,
        Hours12,
        Hours24,
        Hours48,
        Day7,
        Day30,
    }
}
