/*
 * Native window class for the diagnostic screen; its constructors let AppKit wrap an existing
 * native window or load it from a nib.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager {
	public partial class DiagnosticWindow : BaseWindow
	{
		#region Constructor

		public DiagnosticWindow (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DiagnosticWindow(NSCoder coder) : base (coder)
		{
		}
		#endregion
	}
}
