/*
 * Reports a CompletionCode, fixed at construction, as a SEQUENCE_COMPLETE callback.
 */
namespace Daldevel.Protocols.Core
{
    class CallbackSequenceComplete : Callback
    {
        public CompletionCode Result { get; private set; }

        public CallbackSequenceComplete(CompletionCode result) : base(Method.SEQUENCE_COMPLETE)
        {
            this.Result = result;
        }

    }
}
