/*
 * MutableLiveData whose PostValue queues every value instead of keeping only the latest pending
 * one, then replays the values in order through SetValue on the main looper.
 */
using Android.OS;
using AndroidX.Lifecycle;
using Java.Lang;
using System.Collections.Generic;

namespace Client.ViewModels;
public class QueuedMutableLiveData : MutableLiveData
{
    private readonly object lockObject = new object();
    private readonly Queue<Java.Lang.Object> updates = new Queue<Java.Lang.Object>();
    private readonly Handler mainHandler = new Handler(Looper.MainLooper);

    public override void PostValue(Java.Lang.Object value)
    {
        lock (lockObject)
        {
            updates.Enqueue(value);

            // Each post schedules a drain; a drain that runs after an earlier one has emptied the
            // queue does nothing.
            mainHandler.Post(new Java.Lang.Runnable(() =>
            {
                lock (lockObject)
                {
                    while (updates.Count > 0)
                    {
                        SetValue(updates.Dequeue());
                    }
                }
            }));
        }
    }
}
