/*
 * Carries a flag, fixed at construction, saying whether the cursor is enabled, as a SHOW_CURSOR
 * callback.
 */
namespace Daldevel.Protocols.Core
{
    class CallbackShowCursor : Callback
    {
        public bool IsEnabled { get; private set; }

        public CallbackShowCursor(bool isEnabled) : base(Method.SHOW_CURSOR)
        {
            this.IsEnabled = isEnabled;
        }
    }


}
