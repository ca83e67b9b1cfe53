/*
 * Window controller that can be built from a native handle, an archive or the "MainWindow" nib;
 * each constructor calls an empty Initialize.
 */
using System;

using Foundation;
using AppKit;

namespace FreeRDPSandboxed
{
	[Register ("MainWindowController")]
	public class MainWindowController : NSWindowController
	{
		#region Constructors

		public MainWindowController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		[Export ("initWithCoder:")]
		public MainWindowController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		public MainWindowController () : base ("MainWindow")
		{
			Initialize ();
		}
		#endregion
		
		/// <summary>
		/// Hides the base property to return the window cast to MainWindow; the cast throws if it
		/// is another type.
		/// </summary>
		new public MainWindow Window {
			get { return (MainWindow)base.Window; }
		}
		
		void Initialize ()
		{
		}
	}
}
