/*
 * LiveData observer that unwraps JavaObjectWrapper values and passes the payload to a callback;
 * null values go to the optional null callback instead.
 */
using AndroidX.Lifecycle;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils.Android;
using System;

namespace Client.ViewModels;

public class ViewModelObserver<T> : Java.Lang.Object, IObserver
{
    private readonly Action<T> onChangedClosure;
    private readonly Action onNullClosure;

    public ViewModelObserver(Action<T> onChangedClosure, Action onNullClosure = null)
    {
        this.onChangedClosure = onChangedClosure;
        this.onNullClosure = onNullClosure;
    }

    public void OnChanged(Java.Lang.Object value)
    {
        if (value == null)
        {
            onNullClosure?.Invoke();
            return;
        }

        // The wrapper's type argument must match T exactly. Any other value, such as a wrapper of
        // another type, is only logged silently and no callback runs.
        if (value is JavaObjectWrapper<T> immutableData)
            onChangedClosure.Invoke(immutableData.obj);
        else
            LogManager.LogSilentError("Please, if you see this dialog, you must wrap your stuff in a JavaObjectWrapper. Never use Java.Lang.String or Java.Lang.Bool to wrap your objects, they won't work.", true);
    }
}
