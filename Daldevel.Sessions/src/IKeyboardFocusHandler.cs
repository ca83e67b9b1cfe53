/*
 * Declares callbacks for an implementer losing and regaining keyboard focus.
 */
namespace Daldevel.Sessions
{
    public interface IKeyboardFocusHandler
    {
        void HandleKeyboardFocusLost();
        void HandleKeyboardFocusGained();
    }
}
