namespace Daldevel.Protocols.Core
{
    class CallbackCompleted : Callback
    {
        public Transfer Transfer { get; private set; }

        public CallbackCompleted(Transfer transfer) : base(Method.TRANSFER_COMPLETED)
        {
            this.Transfer = transfer;
        }

    }
}
