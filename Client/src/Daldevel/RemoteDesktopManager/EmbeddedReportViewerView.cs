using System;
using Foundation;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Container view for the embedded report viewer; it holds no outlets of its own.
	/// </summary>
	[Register("EmbeddedReportViewerView")]
	public class EmbeddedReportViewerView : Client.BaseView
	{
		public EmbeddedReportViewerView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public EmbeddedReportViewerView(NSCoder coder) : base(coder)
		{
		}

		private new void ReleaseDesignerOutlets()
		{
		}
	}
}
