/*
 * AppKit view registered with the Objective-C runtime as AwsPolicyRecordsView so a XIB can create
 * it; it adds nothing to BaseView beyond the handle and coder constructors.
 */
using Foundation;

using AppKit;

using MJLib.MacBuilder;
using System;

namespace Client
{
	[Register("AwsPolicyRecordsView")]
	public class AwsPolicyRecordsView : BaseView
	{
        #region Properties


        #endregion

        #region Constructor

        public AwsPolicyRecordsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AwsPolicyRecordsView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        #region Private Methods


        #endregion

        #region Public Methods


        #endregion
    }
}
