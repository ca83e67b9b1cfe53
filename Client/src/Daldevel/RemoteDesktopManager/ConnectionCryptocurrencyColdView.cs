using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The view of ConnectionCryptocurrencyColdViewController, registered under this name for its
    /// interface file.
    /// </summary>
    [Register("ConnectionCryptocurrencyColdView")]
    public class ConnectionCryptocurrencyColdView : global::Client.BaseView
    {
        public ConnectionCryptocurrencyColdView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionCryptocurrencyColdView(NSCoder coder) : base(coder)
        {
        }
    }
}
