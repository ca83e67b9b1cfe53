/*
 * Carries a OneDrive sign-in outcome: the OneDriveApi instance, a success flag and the dialog
 * result.
 */
using System.Windows.Forms;
using KoenZomers.OneDrive.Api;

namespace Core
{
    public interface IOneDriveAuthenticationResult
    {
        OneDriveApi OneDriveApi { get; set; }
        bool Success { get; set; }
        DialogResult DialogResult { get; set; }
    }
}
