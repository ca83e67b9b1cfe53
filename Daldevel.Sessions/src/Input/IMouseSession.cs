/*
 * Defines mouse input sent to a session as coordinates plus a MouseButton flags set of the buttons
 * held. Down and up calls also name the one button that changed.
 */
using System;

namespace Daldevel.Sessions.Input
{
    [Flags]
    public enum MouseButton
    {
        None,
        Left = 1,
        Right = 2,
        Middle = 4
    }

    public interface IMouseSession
    {
        void HandleMouseMove(int x, int y, MouseButton buttons);
        void HandleMouseDown(int x, int y, MouseButton button, MouseButton buttons);
        void HandleMouseUp(int x, int y, MouseButton button, MouseButton buttons);
        void HandleMouseWheel(int x, int y, int delta, MouseButton buttons);
    }
}
