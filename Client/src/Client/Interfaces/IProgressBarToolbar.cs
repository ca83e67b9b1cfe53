/*
 * Contract for showing and hiding a progress bar shown in a toolbar.
 */
namespace Client.Interfaces
{
    public interface IProgressBarToolbar
    {
        void ShowProgressBarToolbar();
        void HideProgressBarToolbar();
    }
}
