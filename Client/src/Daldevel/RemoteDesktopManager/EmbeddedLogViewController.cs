using System;

using AppKit;
using Foundation;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
    [RegisterAttribute("EmbeddedLogView")]
	public partial class EmbeddedLogView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public EmbeddedLogView (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public EmbeddedLogView (NSCoder coder) : base (coder)
		{
		}

		#endregion
		
	}

    [RegisterAttribute("EmbeddedLogViewController")]
	public partial class EmbeddedLogViewController : BaseViewController
	{
		#region Constructors
		
		// Called when created from unmanaged code
		public EmbeddedLogViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public EmbeddedLogViewController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public EmbeddedLogViewController () : base ("EmbeddedLogView", NSBundle.MainBundle)
		{
		}
		
        #endregion

		public new EmbeddedLogView View {
			get {
				return (EmbeddedLogView)base.View;
			}	
		}

		/// <summary>
		/// Starts empty so a text view bound to "log" shows nothing instead of null.
		/// </summary>
		string _log = string.Empty;

		[Export("log")]
		public string Log 
		{
			get 
			{ 
				return _log; 
			}
			set 
			{
				// Notifies bindings so the log view refreshes when the log text is replaced.
				WillChangeValue("log");
				_log = value;
				DidChangeValue("log");
			}
		}

		/// <summary>
		/// Always false, so a control bound to "enabled" stays read-only.
		/// </summary>
		[Export("enabled")]
		public bool Enabled 
		{
			get 
			{ 
				return false;
			}
		}

        [Export("font")]
        public NSFont Font
        {
            get
            {
                // Monospaced font so log columns line up.
                return FontHelper.GetFont("Menlo", 12);
            }
        }
	}
}
