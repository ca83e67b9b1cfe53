/*
 * AppKit view that the Register attribute exposes to the Objective-C runtime under the name
 * AwsInboundEndpointsView, so a XIB can create it; it adds nothing to BaseView beyond the two
 * native construction paths.
 */
using Foundation;

using AppKit;

using MJLib.MacBuilder;
using System;

namespace Client
{
	[Register("AwsInboundEndpointsView")]
	public class AwsInboundEndpointsView : BaseView
	{
        #region Properties


        #endregion

        #region Constructor

        public AwsInboundEndpointsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AwsInboundEndpointsView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        #region Private Methods


        #endregion

        #region Public Methods


        #endregion
    }
}
