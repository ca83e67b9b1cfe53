/*
 * Carries window title text, fixed at construction, as a WINDOW_TITLE callback.
 */
using System;

namespace Daldevel.Protocols.Core
{
    class CallbackWindowTitle : Callback
    {
        public String Text { get; private set; }

        public CallbackWindowTitle(String text) : base(Method.WINDOW_TITLE)
        {
            this.Text = text;
        }

    }
}
