namespace Daldevel.RemoteDesktopManager
{
    using System;

    using Foundation;
    using AppKit;

    using RemoteDesktopManager.Business.DataSources;

    /// <summary>
    /// AWS S3 connection parameters Advanced tab view.
    /// </summary>
    [Register("S3AdvancedTabView")]
    public class S3AdvancedTabView : Client.BaseView
    {
        /// <summary>
        /// Initialize a new instance of <see cref="S3AdvancedTabView"/>
        /// </summary>
        /// <param name="handle"></param>
        public S3AdvancedTabView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Initialize a new instance of <see cref="S3AdvancedTabView"/>
        /// </summary>
        /// <param name="coder">Bindings to Interface Builder.</param>
        [Export("initWithCoder:")]
        public S3AdvancedTabView(NSCoder coder) : base(coder)
        {
        }
    }
}
