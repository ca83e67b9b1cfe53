/*
 * Carries an Interactive object, fixed at construction, as an INTERACTIVE callback.
 */
namespace Daldevel.Protocols.Core
{
    class CallbackInteractive : Callback
    {
        public Interactive Interactive { get; private set; }

        public CallbackInteractive(Interactive interactive) : base(Method.INTERACTIVE)
        {
            this.Interactive = interactive;
        }

    }
}
