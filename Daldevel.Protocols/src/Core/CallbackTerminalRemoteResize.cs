/*
 * Reports a terminal width and height, fixed at construction, as a TERMINAL_REMOTE_RESIZE
 * callback; both properties are read-only outside the class.
 */
namespace Daldevel.Protocols.Core
{
    class CallbackTerminalRemoteResize : Callback
    {

        public int Width { get; private set; }
        public int Height { get; private set; }
        public CallbackTerminalRemoteResize(int width, int height)  : base(Method.TERMINAL_REMOTE_RESIZE)
        {
            this.Width = width;
            this.Height = height;
        }
    }

}
