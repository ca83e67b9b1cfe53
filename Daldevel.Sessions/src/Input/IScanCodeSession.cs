/*
 * Accepts key down and key up events as scan codes with an extended flag.
 */
namespace Daldevel.Sessions.Input
{
    public interface IScanCodeSession
    {
        bool HandleKeyDown(uint scanCode, bool extended);
        bool HandleKeyUp(uint scanCode, bool extended);
    }
}
