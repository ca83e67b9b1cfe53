/*
 * Carries one log message and its LogType, both fixed at construction, as a LOG callback.
 */
using System;

namespace Daldevel.Protocols.Core
{
    class CallbackLog : Callback
    {
        public String Text { get; private set; }
        public LogType Type { get; private set; }

        public CallbackLog(LogType type, String text) : base(Method.LOG)
        {
            this.Text = text;
            this.Type = type;
        }
    }
}
