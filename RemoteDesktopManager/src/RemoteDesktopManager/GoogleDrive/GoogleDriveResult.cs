/*
 * Immutable outcome of a Drive operation; the error message defaults to an empty string when none
 * is given.
 */
namespace RemoteDesktopManager.GoogleDrive
{
    public class GoogleDriveResult
    {
        public readonly GoogleDriveResultType Result;
        public readonly string ErrorMessage;

        public GoogleDriveResult(GoogleDriveResultType result, string errorMessage = "")
        {
            this.Result = result;
            this.ErrorMessage = errorMessage;
        }
    }
}
