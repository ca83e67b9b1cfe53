/*
 * Declares a registered AppKit view whose constructors cover native handles and nib decoding,
 * adding no behavior of its own.
 */
using AppKit;
using Foundation;
using System;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RoleInfoAssignView")]
	public class RoleInfoAssignView : Client.BaseView
	{
		/// <summary>
		/// Used when the runtime wraps an existing native instance.
		/// </summary>
		public RoleInfoAssignView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RoleInfoAssignView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
