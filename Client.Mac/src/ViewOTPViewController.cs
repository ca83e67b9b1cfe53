/*
 * Shows a connection's current one-time password and the seconds left before it changes.
 * ViewDidLoad creates a one-second timer and computes the first code, and the timer runs only
 * between appearing and disappearing. Each tick is moved to the main thread, where _UpdateCode
 * regenerates the code from the connection's OTP settings and records a password view when the
 * code changes. It then updates the bound Code and RemainingSeconds properties. On a failed
 * generation it stops the timer, shows the error and closes the dialog host if there is one.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Timers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ViewOTPViewController")]
	public class ViewOTPViewController : Client.BaseViewController
	{
		private readonly Connection _connection;
		private readonly OpenSessionComment _prompt;

		private string _code;
		private string _remainingSeconds;
		private Timer _timer;

		public ViewOTPViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ViewOTPViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// The connection supplies the OTP settings, and the prompt is passed along when a view of
		/// the password is recorded.
		/// </summary>
		public ViewOTPViewController (Connection connection, OpenSessionComment prompt) : base ("ViewOTPViewController", NSBundle.MainBundle)
		{
			_connection = connection;
			_prompt = prompt;
		}

		#region Actions

		[Action ("butCopyToClipboardClick:")]
		private void butCopyToClipboardClick (NSObject sender)
		{
			bool result = ClipboardManager.Copy(Code, false);
		}

		#endregion

		#region Properties

		[Export ("code")]
		public string Code
		{
			get { return _code; }

			set
			{
				this.WillChangeValue ("code");
				_code = value;
				this.DidChangeValue ("code");
			}
		}

		[Export ("remainingSeconds")]
		public string RemainingSeconds
		{
			get { return _remainingSeconds; }

			set
			{
				this.WillChangeValue ("remainingSeconds");
				_remainingSeconds = value;
				this.DidChangeValue ("remainingSeconds");
			}
		}

		new public ViewOTPView View
		{
			get { return (ViewOTPView) base.View; }
		}

		#endregion

		#region Methods

		public override void ViewDidAppear ()
		{
			base.ViewDidAppear ();

			_timer.Start ();
		}

		public override void ViewDidDisappear ()
		{
			base.ViewDidDisappear ();

			_timer.Stop ();
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			_timer = new Timer();
			// The interval is in milliseconds, so the code and the countdown refresh every second.
			_timer.Interval = 1000;
			_timer.Elapsed += _timer_Elapsed;

			if (IsDialog)
			{
				DialogHost.CancelButton.Hidden = true;
			}

			_UpdateCode ();
		}
		
		private void _UpdateCode()
		{
			OtpResult result = OtpHelper.Generate(_connection.Credentials.OTPKey, _connection.Credentials.OTPTimeStep, _connection.Credentials.OTPHashAlgorithm, _connection.Credentials.OTPCodeSize);

			if (result.Status != OTPResultStatus.Success)
			{
				string message = string.Empty;

				switch (result.Status)
				{
					case OTPResultStatus.KeyParsingError:
						message = MsgResources.TheKeyIsEitherEmptyOrContainsInvalidCharacters;
						break;
					case OTPResultStatus.OTPGenerationError:
						message = MsgResources.ThereWasAnErrorGeneratingTheCode;
						break;
				}

				// Stopping first keeps further ticks from regenerating and showing more messages
				// while this one is open.
				_timer.Stop ();

				bool messageBoxResult = AppKitMessageBox.Show(message);

				DialogHost?.Close();

				return;
			}

			if (!string.IsNullOrEmpty(result.Code))
			{
				// Comparing with the previous code records one view per new code rather than one
				// per tick. With a 30-second step, about thirty ticks share a code and only the
				// first triggers the touch. On the first call Code is still null, so opening the
				// view records one as well.
				if (Code != result.Code)
				{
					// Touch the connection here when the code is updated.
					DataEntryConnectionTypeManager.TouchViewPassword(_connection, _prompt);
				}
			}

			Code = result.Code;
			RemainingSeconds = result.RemainingSeconds.ToString ();
		}

		private void _timer_Elapsed (object sender, ElapsedEventArgs e)
		{
			((NSObject)NSApplication.SharedApplication).InvokeOnMainThread (_UpdateCodeOnMainThread);
		}

		private void _UpdateCodeOnMainThread ()
		{
			_UpdateCode();
		}

		#endregion
	}
}
