/*
 * Holds one long compile-time constant, ExpiryCutoff, in a static class.
 */
#nullable enable

static class ExpirationLimits
{
    public const long ExpiryCutoff = 1789344000;
}
