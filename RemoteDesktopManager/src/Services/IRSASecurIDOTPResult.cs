/*
 * Carries a one-time-password prompt's result: the code entered, or a cancel flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRSASecurIDOTPResult
    {
        bool Canceled { get; }

        string OTP { get; }
    }
}
