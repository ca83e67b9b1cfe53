namespace Daldevel.RemoteDesktopManager
{
    using System;

    using Foundation;
    using AppKit;

    using RemoteDesktopManager.Business.DataSources;

    /// <summary>
    /// SFTP connection parameters Advanced tab view.
    /// </summary>
    [Register("SFTPAdvancedTabView")]
    public class SFTPAdvancedTabView : Client.BaseView
    {
        /// <summary>
        /// Initialize a new instance of <see cref="SFTPAdvancedTabView"/>
        /// </summary>
        /// <param name="handle"></param>
        public SFTPAdvancedTabView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Initialize a new instance of <see cref="SFTPAdvancedTabView"/>
        /// </summary>
        /// <param name="coder">Bindings to Interface Builder.</param>
        [Export("initWithCoder:")]
        public SFTPAdvancedTabView(NSCoder coder) : base(coder)
        {
        }
    }
}
