/*
 * Network callback that raises OnNetworkAvailable and OnNetworkLost when the connectivity manager
 * reports a matching network appearing or going away. The request built in the constructor lists
 * cellular and Wi-Fi transports, and a network with either one matches. Enable registers this
 * object with that request and Disabled unregisters it, each call wrapped in ExecuteCodeSafe.
 */
using System;
using Android.Content;
using Android.Net;

namespace Client.Objects
{
    public class NetworkReceiver : ConnectivityManager.NetworkCallback
    {
        #region Fields

        readonly Context mContext;
		readonly NetworkRequest mRequest;

        public event Action OnNetworkAvailable;

        public event Action OnNetworkLost;

        #endregion

        #region Ctor

        public NetworkReceiver(Context context)
        {
            mContext = context;
            mRequest = new NetworkRequest.Builder()
								         .AddTransportType(TransportType.Cellular)
								         .AddTransportType(TransportType.Wifi)
								         .Build();
        }

        #endregion

        #region Public methods

        public override void OnAvailable(Network network)
        {
            base.OnAvailable(network);
			
            // Copying the event to a local before the null check keeps a handler removed on
            // another thread from turning the call into a null invocation.
            var handler = OnNetworkAvailable;
			if (handler == null)
				return;
			
            handler();
        }

        public override void OnLost(Network network)
        {
            base.OnLost(network);
			
            var handler = OnNetworkLost;
			if (handler == null)
				return;
			
            // Same local-copy pattern as OnAvailable; with no subscribers the loss is ignored.
            handler();
        }

        public void Enable()
        {
            Daldevel.Utils.Android.ApplicationUtils.ExecuteCodeSafe(
                () =>
                {
                    // The connectivity service is fetched on each call instead of being kept in a
                    // field.
                    var mgr = (ConnectivityManager)mContext.GetSystemService(Context.ConnectivityService);
                    mgr.RegisterNetworkCallback(mRequest, this);
                });
        }
		
        public void Disabled()
        {
            Daldevel.Utils.Android.ApplicationUtils.ExecuteCodeSafe(
                () =>
                {
                    var mgr = (ConnectivityManager)mContext.GetSystemService(Context.ConnectivityService);
                    mgr.UnregisterNetworkCallback(this);
                });
        }

        #endregion
    }
}
