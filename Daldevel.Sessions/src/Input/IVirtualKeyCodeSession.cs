/*
 * Accepts key down and key up events as virtual key codes with an extended flag.
 */
namespace Daldevel.Sessions.Input
{
    public interface IVirtualKeyCodeSession
    {
        bool HandleKeyDown(uint vkCode, bool extended);
        bool HandleKeyUp(uint vkCode, bool extended);
    }
}
