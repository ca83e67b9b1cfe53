/*
 * AppKit view registered with the Objective-C runtime as AwsRulesView so a XIB can create it; it
 * adds nothing to BaseView beyond its two native constructors.
 */
using Foundation;

using AppKit;

using MJLib.MacBuilder;
using System;

namespace Client
{
	[Register("AwsRulesView")]
	public class AwsRulesView : BaseView
	{
        #region Properties


        #endregion

        #region Constructor

        public AwsRulesView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AwsRulesView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        #region Private Methods


        #endregion

        #region Public Methods


        #endregion
    }
}
