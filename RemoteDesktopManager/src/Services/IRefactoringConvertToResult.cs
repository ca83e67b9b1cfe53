/*
 * Carries a convert-to prompt's choices: new entry name, whether to keep the group, and cancel.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRefactoringConvertToResult
    {
        bool Canceled { get; set; }

        string EntryName { get; set; }

        bool KeepInTheSameGroup { get; set; }
    }
}
