/*
 * A view model built on SharedViewModel that exposes its SharedObject as the dialog model, or null
 * when that object is absent or of another type.
 */
using Android.OS;
using AndroidX.Lifecycle;
using Client.ViewModels.Models;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils.Android;

namespace Client.ViewModels.Pam;

public class PamCheckoutSettingsVM : SharedViewModel
{
    public PamCheckoutSettingsVM(SavedStateHandle savedStateHandle) : base(savedStateHandle)
    {
    }

    public PamCheckoutSettingsDialogModel? PamCheckoutSettingsDialogModel => SharedObject as PamCheckoutSettingsDialogModel;

}
