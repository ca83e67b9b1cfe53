/*
 * Relays a dialog dismissal, with an optional payload, to every DialogDismissed subscriber.
 */
using AndroidX.Lifecycle;
using System;

namespace Client.ViewModels.Result;

public class DismissedViewModel : ViewModel
{
    public event Action<object> DialogDismissed;

    public void OnDialogDismissed(object data)
    {
        DialogDismissed?.Invoke(data);
    }
}
