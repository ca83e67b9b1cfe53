/*
 * Shows a waiting dialog with an image and a spinning progress indicator, polling
 * LucidAuthentication once per second. AwakeFromNib sets up the dialog and starts the timer.
 * Elapsed fires on a thread-pool thread, so closing the dialog goes through ThreadManager.Invoke.
 */
using System;
using System.Windows.Forms;
using AppKit;
using Foundation;
using System.Timers;
using Client;
using Daldevel.RemoteDesktopManager.Business.WebAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	public partial class LucidWaitingViewController : BaseViewController
	{
		// timer is one second interval
		System.Timers.Timer timer = new System.Timers.Timer(1000);

		#region Constructors

		// Called when created from unmanaged code
		public LucidWaitingViewController (nint handle) : base (handle)
		{
			
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public LucidWaitingViewController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public LucidWaitingViewController () : base ("LucidWaitingViewController", NSBundle.MainBundle)
		{
		}

		#endregion

		//strongly typed view accessor
		public new LucidWaitingView View
		{
			get
			{
				return (LucidWaitingView)base.View;
			}
		}
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			imgImage.Image = ImageResources.RibbonCloudEditAccountLarge.ToNSImage();
			// The host's cancel button is hidden and its OK button is relabeled Cancel, so the
			// only visible button goes through OnBeforeOKClick and dismisses with Cancel.
			DialogHost.CancelButton.Hidden = true;
			DialogHost.OKButton.Title = UIResources.butCancel;
			progress.StartAnimation(this);

			timer.Elapsed += TimerOnElapsed;
			timer.AutoReset = true;
			timer.Start();
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			progress.StopAnimation(this);
			timer.Stop();
			timer.Dispose();
			DialogHost?.Close(DialogResult.Cancel);
			// Returns false after closing the dialog itself, so the click's normal OK result never
			// goes through.
			return false;
		}

		private void TimerOnElapsed(object s, ElapsedEventArgs elapsedEventArgs)
		{
			if (Business.LucidAuthentication.LucidAuthentication.AuthenticationComplete)
			{
				timer.Stop();
				ThreadManager.Invoke(() => DialogHost?.Close(DialogResult.OK));
				return;
			}

			// Completion is checked first, so if both flags are set on one tick the dialog closes
			// with OK.
			if(Business.LucidAuthentication.LucidAuthentication.DeviceTimeoutHit)
			{
				timer.Stop();
				ThreadManager.Invoke(() => DialogHost?.Close(DialogResult.Cancel));
			}
		}
	}
}
