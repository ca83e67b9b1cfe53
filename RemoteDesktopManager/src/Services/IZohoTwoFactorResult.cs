/*
 * Describes the result of a Zoho two-factor prompt: whether it was cancelled, the code entered and
 * the remember choice.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    
    public interface IZohoTwoFactorResult
    {
        bool Cancel { get; }

        string Code { get; }
        bool RememberMe { get; }
    }
}
