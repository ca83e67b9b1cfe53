/*
 * AuthAnvil password server list modes, numbered from All (0) to Unknown (4).
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum AuthAnvilPasswordServerListMode
    {
        All,
        Public,
        Private,
        Personal,
        Unknown,
    }
}
