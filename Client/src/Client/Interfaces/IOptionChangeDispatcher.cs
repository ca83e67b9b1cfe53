/*
 * Sender contract for option changes, with a settable readiness flag alongside.
 */
namespace Client.Interfaces
{
    public interface IOptionChangeDispatcher
    {
        bool IsReady { get; set; }

        void DispatchSignal(object sender, string optionName, object option);
    }
}
