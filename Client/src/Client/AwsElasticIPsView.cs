/*
 * Gives the AwsElasticIPsView nib a registered view class that can be built from a native handle
 * or an archive.
 */
using System;
using AppKit;
using Foundation;

namespace Client
{
	[Register ("AwsElasticIPsView")]
	public class AwsElasticIPsView : BaseView
	{
		public AwsElasticIPsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AwsElasticIPsView (NSCoder coder) : base (coder)
		{
		}
	}
}
