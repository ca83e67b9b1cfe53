/*
 * Contract for a disposable keyboard capture that can be switched on and off.
 */
namespace PririLix.IronVnc.Core.Keyboard;

public interface IKeyboardController : IDisposable
{
    void EnableCapture();

    void DisableCapture();
}
