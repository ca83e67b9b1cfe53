/*
 * Native-backed view that holds two designer outlets, a header and a scroll view.
 * ReleaseDesignerOutlets disposes each outlet that is set and then clears it.
 */
using Foundation;
using System;
using System.CodeDom.Compiler;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DiagnoseMCDFOfflineCacheView")]
	public class DiagnoseMCDFOfflineCacheView : BaseView
	{
		private HeaderView _hvHeader;
		private NSScrollView _svOutput;

		/// <summary>
		/// Used by the runtime when it wraps an existing native object.
		/// </summary>
		public DiagnoseMCDFOfflineCacheView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Called when the view is unarchived from the interface file.
		/// </summary>
		[Export("initWithCoder:")]
		public DiagnoseMCDFOfflineCacheView(NSCoder coder) : base(coder)
		{
		}

		[Outlet]
		private HeaderView hvHeader
		{
			get { return _hvHeader; }
			set { _hvHeader = value; }
		}

		[Outlet]
		private NSScrollView svOutput
		{
			get { return _svOutput; }
			set { _svOutput = value; }
		}

		private void ReleaseDesignerOutlets()
		{
			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}

			if (svOutput != null)
			{
				svOutput.Dispose();
				svOutput = null;
			}
		}
	}
}
