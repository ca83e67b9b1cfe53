/*
 * Int enum of four email categories, numbered 0 to 3.
 */
namespace Daldevel.Hub.Interoperability.Common
{
    public enum AssetEmailCategory : int
    {
        HUB_ERROR = 0,
        HUB_INVITE = 1,
        HUB_TWO_FACTOR = 2,
        HUB_INFO = 3
    }
}
