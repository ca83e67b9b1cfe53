/*
 * Shows a message in a sheet whose progress fills over a given number of seconds, and then closes
 * the sheet by itself. A System.Timers.Timer ticking every 50 ms adds its interval to an elapsed
 * counter and pushes the total through ThreadManager.Invoke into the bound "current" property,
 * which runs up to maximum (seconds × 1000). When elapsed reaches that limit, the timer stops,
 * current is set to maximum and the host closes with DialogResult.None. Show builds the controller
 * and returns the sheet's result.
 */
using System;
using System.Windows.Forms;
using AppKit;
using Foundation;
using Core.Graphics;
using Client;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TimedMessageViewController")]
	public class TimedMessageViewController : BaseViewController
	{
		private readonly bool hideCancelButton;
		private readonly int seconds;
		private int current;
		private NSImage icon;
		private string message = string.Empty;
		/// <summary>
		/// Milliseconds counted so far; they are kept across a stop and restart of the timer.
		/// </summary>
		private double elapsed;
		private int maximum = 1;
		
		System.Timers.Timer timer = new System.Timers.Timer();

		public TimedMessageViewController (System.IntPtr handle) : base (handle)
		{
			
		}

		[Export("initWithCoder:")]
		public TimedMessageViewController(NSCoder coder) : base(coder)
		{
		}

		public TimedMessageViewController(string text, int seconds, NSImage icon, bool hideCancelButton = false) : base("TimedMessageView", NSBundle.MainBundle)
		{
			this.message = text;
			this.icon = icon;
			this.hideCancelButton = hideCancelButton;

			// Zero or negative durations are raised to one second, giving a maximum of 1000.
			if (seconds < 1)
			{
				seconds = 1;
			}

			this.seconds = seconds;

			timer.Interval = 50;
			timer.Elapsed += Timer_Elapsed;

			maximum = seconds * 1000;
			// Counting starts at construction, before the sheet appears.
			timer.Start();
		}

        #region Dispose

        void ReleaseDesignerOutlets()
        {
        }
        #endregion

        public new TimedMessageView View => (TimedMessageView)base.View;

		#region Bindings

		[Export("current")]
		private int Current
		{
			get
			{
				return current;
			}
			set
			{
				WillChangeValue("current");
				current = value;
				DidChangeValue("current");
			}
		}

		[Export("icon")]
		private NSImage Icon
		{
			get
			{
				return icon;
			}
			set
			{
				WillChangeValue("icon");
				icon = value;
				DidChangeValue("icon");
			}
		}

		[Export("maximum")]
		private int Maximum => maximum;

		[Export("message")]
		private string Message
		{
			get
			{
				return message;
			}
			set
			{
				WillChangeValue("message");
				message = value;
				DidChangeValue("message");
			}
		}


		#endregion

		public static DialogResult Show(string text, int seconds, NSImage icon = null, bool hideCancelButton = false)
		{
			var viewController = new TimedMessageViewController(text, seconds, icon, hideCancelButton);
			var result = DialogHelper.RunSheetForController(viewController);
			return result;
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			DialogHost.CancelButton.Hidden = hideCancelButton;
		}

		public override void ViewDidAppear()
		{
			base.ViewDidAppear();

			timer.Start();
		}

		public override void ViewDidDisappear()
		{
			base.ViewDidDisappear();

			// Hiding the view pauses the countdown, and ViewDidAppear resumes it from the elapsed
			// time already counted.
			timer.Stop();
		}

		private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// For example, with 3 seconds the limit is 3000: sixty ticks bring elapsed to 3000,
			// and the sixty-first tick takes the closing branch.
			if (elapsed < seconds * 1000)
			{
				elapsed += timer.Interval;

				ThreadManager.Invoke(() =>
				{
					Current = (int)elapsed;
				});
			}
			else
			{
				timer.Stop();
				ThreadManager.Invoke(() =>
				{
					Current = Maximum;
					DialogHost.Close(DialogResult.None);
				});
			}
		}
	}
}
