namespace Daldevel.RemoteDesktopManager
{
    using System;

    using Foundation;
    using AppKit;

    using RemoteDesktopManager.Business.DataSources;

    /// <summary>
    /// AWS S3 connection parameters Connection tab view.
    /// </summary>
    [Register("S3ConnectionTabView")]
    public class S3ConnectionTabView : Client.BaseView
    {
        /// <summary>
        /// Initialize a new instance of <see cref="S3ConnectionTabView"/>
        /// </summary>
        /// <param name="handle"></param>
        public S3ConnectionTabView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Initialize a new instance of <see cref="S3ConnectionTabView"/>
        /// </summary>
        /// <param name="coder">Bindings to Interface Builder.</param>
        [Export("initWithCoder:")]
        public S3ConnectionTabView(NSCoder coder) : base(coder)
        {
        }
    }
}
