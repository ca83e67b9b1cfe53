/*
 * Shows a countdown dialog while waiting for an agent, counting one step per second up to Delay
 * and closing itself when the count is reached. AwakeFromNib starts a one-second timer with
 * AutoReset off; each tick stops it, routes ElapsedChanged through ThreadManager.Invoke, and
 * restarts it unless Canceled is set. ElapsedChanged raises Progress, whose setter rebuilds
 * RemainingTime, and Delay's setter does the same, so the exported key-value values stay in step.
 * The dialog's OK button is relabelled as Cancel; pressing it, Hide, Release, or reaching the
 * limit stops the timer. ShowDialogWithDelay opens the dialog later, but only if no cancel, hide
 * or release has happened by then.
 */
using System;
using System.Timers;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Foundation.Mac;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WaitingForAgentViewController")]
	public class WaitingForAgentViewController : BaseViewController, Managers.IWaitingForAgent
	{
		private Boolean _released;
		private Boolean _hidden;
		private int Progress_Storage;
		private string Remaining_Storage;
		/// <summary>
		/// Countdown length in timer ticks; with the one-second timer, the starting value of 30
		/// means about thirty seconds.
		/// </summary>
		private int Delay_Storage = 30;

		public WaitingForAgentViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WaitingForAgentViewController(NSCoder coder) : base(coder)
		{
		}

		public WaitingForAgentViewController() : base(Resources.WaitingForAgentViewXib, NSBundle.MainBundle)
		{
		}

		readonly Timer progressTimer = new Timer(1000);

		public bool Canceled { get; private set; }

		[Export("delay")]
		public int Delay
		{
			get { return Delay_Storage; }
			set
			{
				// Callers on any thread can set this, because the change notices and the
				// RemainingTime update all run inside the invoked action.
				ThreadManager.Invoke(() =>
				{
					this.WillChangeValue(nameof(Delay));
					Delay_Storage = value;
					this.DidChangeValue(nameof(Delay));
					updateTime();
				});

			}
		}

		[Export("minTime")]
		public int MinTime => 0;

		[Export("remainingTime")]
		public string RemainingTime
		{
			get { return Remaining_Storage; }
			set
			{
				this.WillChangeValue(nameof(RemainingTime));
				Remaining_Storage = value;
				this.DidChangeValue(nameof(RemainingTime));
			}
		}

		[Export("progress")]
		private int Progress
		{
			get { return Progress_Storage; }
			set
			{
				this.WillChangeValue(nameof(Progress));
				Progress_Storage = value;
				this.DidChangeValue(nameof(Progress));
				updateTime();
			}
		}

		public new WaitingForAgentView View => (WaitingForAgentView) base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			if (DialogHost != null)
			{
				DialogHost.CancelButton.Hidden = true;
				DialogHost.OKButton.Title = UIResources.butCancel;
			}

			progressTimer.Elapsed += OnProgressTimerElapsed;
			// With AutoReset off, each tick restarts the timer itself after queuing the UI update,
			// so setting Canceled ends the chain.
			progressTimer.AutoReset = false;
			progressTimer.Start();

		}

		public void Hide()
		{
			_hidden = true;
			progressTimer.Stop();
			DialogHost?.Close();
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			progressTimer.Stop();
			Canceled = true;

			return true;
		}

		public void ShowDialogWithDelay(int delayMilliseconds)
		{
			Timer timer = new Timer();
			timer.Interval = delayMilliseconds;
			timer.Elapsed += (source, e) =>
			{
				((Timer) source).Stop();

				ThreadManager.Invoke(() =>
				{
					// Checked on the UI thread when the delay ends, so a cancel, hide or release during
					// the wait keeps the dialog from opening.
					if (Canceled || _released || _hidden)
						return;

					try
					{
						var dialogResult = this.ShowDialog(null);
					}
					catch
					{
						// ignored
					}


				});

				((Timer) source).Dispose();
			};
			timer.Start();
		}

		public override bool Release()
		{

			if (!base.Release())
				return false;

			_released = true;
			progressTimer.Stop();
			progressTimer.Elapsed -= OnProgressTimerElapsed;
			progressTimer.Dispose();

			return true;
		}

		private void OnProgressTimerElapsed(Object sender, ElapsedEventArgs e)
		{
			progressTimer.Stop();
			ThreadManager.Invoke(ElapsedChanged);
			if (!Canceled)
				progressTimer.Start();
		}

		private void updateTime()
		{
			// Example: Delay 30 and Progress 12 give "18 " followed by the localized label, since
			// the int difference becomes text through string concatenation.
			RemainingTime = Delay - Progress_Storage + " " + UIResources.lblRemainingTime;

		}

		private void ElapsedChanged()
		{
			// Progress stops at Delay; the tick after it reaches Delay sets Canceled and closes
			// the dialog host instead.
			if (Progress < Delay)
			{
				Progress++;
			}
			else
			{
				Canceled = true;
				DialogHost?.Close();
			}
		}
	}
}
