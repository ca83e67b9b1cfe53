/*
 * AppKit view registered with the Objective-C runtime as AwsRegisteredDomainsView so its XIB can
 * create it; it only forwards the native handle or the coder to BaseView.
 */
using Foundation;

using AppKit;

using MJLib.MacBuilder;
using System;

namespace Client
{
	[Register("AwsRegisteredDomainsView")]
	public class AwsRegisteredDomainsView : BaseView
	{
        #region Properties


        #endregion

        #region Constructor

        public AwsRegisteredDomainsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AwsRegisteredDomainsView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        #region Private Methods


        #endregion

        #region Public Methods


        #endregion
    }
}
