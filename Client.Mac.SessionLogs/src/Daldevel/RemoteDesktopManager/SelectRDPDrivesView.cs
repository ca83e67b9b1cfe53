namespace Daldevel.RemoteDesktopManager
{
    using System;
    using Foundation;
    using AppKit;
    using Client;

    /// <summary>
    /// Select RDP drives view.
    /// </summary>
    [Register(nameof(SelectRDPDrivesView))]
    public class SelectRDPDrivesView : BaseView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Daldevel.RemoteDesktopManager.SelectRDPDrivesView"/> class.
        /// </summary>
        /// <param name="handle">Handle.</param>
        public SelectRDPDrivesView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Daldevel.RemoteDesktopManager.SelectRDPDrivesView"/> class.
        /// </summary>
        /// <param name="coder">Coder.</param>
        [Export("initWithCoder:")]
        public SelectRDPDrivesView(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Private method with an empty body, not called anywhere in this class.
        /// </summary>
        private void LockXcodePreview()
        {
        }
    }
}
