/*
 * Carries a prompt's outcome: a cancel flag and the string it returned.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPromptCyberArkAIMResult
    {
        bool Canceled { get; }

        string Result { get; }
    }
}
