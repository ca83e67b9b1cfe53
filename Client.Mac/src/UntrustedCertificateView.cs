using System;
using Foundation;
using AppKit;
using System.Linq;
using Client;
using Client.Scaffolds;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// This view has no outlets or behaviour of its own; it only provides the native constructors
	/// needed to create it from a XIB file.
	/// </summary>
	[Register ("UntrustedCertificateView")]
    public class UntrustedCertificateView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public UntrustedCertificateView (IntPtr handle) : base (handle)
        {

        }

        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public UntrustedCertificateView (NSCoder coder) : base (coder)
        {
        }

        
        #endregion

		/// <summary>
		/// Empty because this view declares no outlets to release.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
		}
    }
}
