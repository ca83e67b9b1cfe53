/*
 * Window class bound by its registered name; both constructors call Initialize, which is empty.
 */
using System;
using AppKit;
using Foundation;

namespace FreeRDPSandboxed
{
	[Register("MainWindow")]
	public class MainWindow : NSWindow
	{
		public MainWindow (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public MainWindow (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
	}
}
