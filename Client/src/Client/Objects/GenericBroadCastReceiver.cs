/*
 * Broadcast receiver that forwards each broadcast to the delegate in BroadcastReceiverAction; with
 * none assigned it does nothing, and an exception from the delegate is logged silently instead of
 * propagating.
 */
using System;
using Android.Content;

namespace Client.Objects
{		
    public class GenericBroadCastReceiver : BroadcastReceiver
    {	
        public Action<Context, Intent> BroadcastReceiverAction;
		
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                if (BroadcastReceiverAction != null)
                    BroadcastReceiverAction.Invoke(context, intent);
            }
            catch (Exception exc)
            {
                Daldevel.RemoteDesktopManager.Managers.LogManager.LogSilentError(exc);
            }
        }
    }
}
