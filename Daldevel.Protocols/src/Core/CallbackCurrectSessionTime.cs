namespace Daldevel.Protocols.Core
{
    class CallbackCurrectSessionTime : Callback
    {
        public ulong Time { get; private set; }

        public CallbackCurrectSessionTime(ulong time) : base(Method.CURRENT_SESSION_TIME)
        {
            this.Time = time;
        }

    }
}
