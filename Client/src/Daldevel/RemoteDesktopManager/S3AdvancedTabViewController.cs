namespace Daldevel.RemoteDesktopManager
{
    using System;

    using AppKit;
    using Foundation;

    using RemoteDesktopManager.Business;
    using RemoteDesktopManager.Business.DataSources;

    /// <summary>
    /// AWS S3 connection parameters Advanced tab view controller.
    /// </summary>
    [Register("S3AdvancedTabViewController")]
    public partial class S3AdvancedTabViewController : BgalvoTecSourceViewController
    {
        const string storyboardIdentifier = "S3AdvancedTabView";

        /// <summary>
        /// Initialize a new instance of <see cref="S3AdvancedTabViewController"/>
        /// </summary>
        /// <param name="handle"></param>
        public S3AdvancedTabViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Initialize a new instance of <see cref="S3AdvancedTabViewController"/>
        /// </summary>
        /// <param name="coder">Bindings to Interface Builder.</param>
        [Export("initWithCoder:")]
        public S3AdvancedTabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Initialize a new instance of <see cref="S3AdvancedTabViewController"/>
        /// </summary>
        /// <param name="model">Model implementing <see cref="S3ConnectionDataSource"/>.</param>
        public S3AdvancedTabViewController(S3ConnectionDataSource model) : base(S3AdvancedTabViewController.storyboardIdentifier, NSBundle.MainBundle, model)
        {
        }

        /// <inheritdoc/>
        public new S3AdvancedTabView View => (S3AdvancedTabView)base.View;
    }
}
