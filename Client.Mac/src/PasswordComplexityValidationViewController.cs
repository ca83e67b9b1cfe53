/*
 * Message dialog that shows a large image, a message and details text through KVO-exported
 * properties bound in the nib. The parameterized constructor fills all three, using the
 * application's large image when none is given. AwakeFromNib hides Cancel when a dialog host
 * exists.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PasswordComplexityValidationView")]
	public class PasswordComplexityValidationView : BaseView
	{
		public PasswordComplexityValidationView(System.IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public PasswordComplexityValidationView(NSCoder coder) : base(coder) { }
	}
	
	[Register("PasswordComplexityValidationViewController")]
	public class PasswordComplexityValidationViewController : BaseViewController
	{
		public PasswordComplexityValidationViewController(System.IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")] 
		public PasswordComplexityValidationViewController(NSCoder coder) : base(coder) { }

		public PasswordComplexityValidationViewController() : base("PasswordComplexityValidationView", NSBundle.MainBundle) { }

		/// <summary>
		/// A null largeImage falls back to the application's large image; message and details are
		/// stored as given, null included.
		/// </summary>
		public PasswordComplexityValidationViewController(NSImage largeImage, string message, string details) : base("PasswordComplexityValidationView", NSBundle.MainBundle)
		{
			if (largeImage != null)
			{
				LargeImage = largeImage;
			}
			else
			{
				LargeImage = ImageResources.ApplicationLarge.ToNSImage();
			}

			Message = message;
			Details = details;
		}

		/// <summary>
		/// Each exported property raises Will/DidChangeValue around its assignment, so bound
		/// controls refresh even when values are set after the nib loads.
		/// </summary>
		[Export("details")]
		public string Details
		{
			get { return _details; }
			set
			{
				WillChangeValue("details");
				_details = value;
				DidChangeValue("details");
			}
		}
		string _details;

		[Export("largeImage")]
		public NSImage LargeImage
		{
			get { return _largeImage; }
			set
			{
				WillChangeValue("largeImage");
				_largeImage = value;
				DidChangeValue("largeImage");
			}
		}
		NSImage _largeImage;

		[Export("message")]
		public string Message
		{
			get { return _message; }
			set
			{
				WillChangeValue("message");
				_message = value;
				DidChangeValue("message");
			}
		}
		string _message;
		
		[Outlet]
		private HeaderView headerView { get; set; }

		public new PasswordComplexityValidationView View => (PasswordComplexityValidationView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// DialogHost can be null when the controller is not hosted in a dialog; then no button
			// is changed.
			if (DialogHost != null)
			{
				DialogHost.CancelButton.Hidden = true;
			}
		}	
	}
}
