/*
 * Carries icon name text, fixed at construction, as an ICON_NAME callback.
 */
using System;

namespace Daldevel.Protocols.Core
{
    class CallbackIconName : Callback
    {
        public string Text { get; private set; }

        public CallbackIconName(String text) : base(Method.ICON_NAME)
        {
            this.Text = text;
        }

    }
}
