/// <summary>
/// Holds one assembly-wide long constant, Epoch, which is fixed at compile time.
/// </summary>
internal static class Constants
{
    public const long Epoch = 1788220800L;
}
