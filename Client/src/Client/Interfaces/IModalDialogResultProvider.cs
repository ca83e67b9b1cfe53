/*
 * Declares a single call for types that set a modal dialog result.
 */
namespace Client.Interfaces
{
    public interface IModalDialogResultProvider
    {
        void SetModalResult();
    }
}
