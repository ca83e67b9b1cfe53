/*
 * Adapts an Android global layout callback to a C# delegate; each layout pass calls
 * OnGlobalLayoutAction, and nothing happens while no action is assigned.
 */
using Android.Views;
using Java.Lang;
using AUri = Android.Net.Uri;
using System;

namespace RemoteDesktopManager.Interfaces.Implementations
{
    public class OnGlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        System.Action action;
        public System.Action OnGlobalLayoutAction
        {
            private get
            {
                return action;
            }

            set
            {
                action = value;
            }
        }
        public void OnGlobalLayout()
        {
            if (OnGlobalLayoutAction != null)
                OnGlobalLayoutAction();
        }
    }
}
