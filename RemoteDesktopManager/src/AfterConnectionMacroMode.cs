/*
 * After-connection macro modes, numbered implicitly from Default (0) to Linked (4).
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum AfterConnectionMacroMode
    {
        Default,
        Link,
        Embedded,
        Manual,
        Linked,
    }
}
