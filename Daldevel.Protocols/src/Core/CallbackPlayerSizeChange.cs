/*
 * Reports a player width and height, fixed at construction, as a PLAYER_SIZE_CHANGE callback.
 */
namespace Daldevel.Protocols.Core
{
    class CallbackPlayerSizeChange : Callback
    {

        public int Width { get; private set; }
        public int Height { get; private set; }
        public CallbackPlayerSizeChange(int width, int height)  : base(Method.PLAYER_SIZE_CHANGE)
        {
            this.Width = width;
            this.Height = height;
        }
    }

}
