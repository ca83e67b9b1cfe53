/*
 * Drives a challenge page whose state is the friendlyName and friendlyText keys. Each of these
 * raises will and did change notifications, so anything observing those keys updates when they are
 * set.
 */
using Foundation;
using AppKit;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("WaykChallengeViewController")]
	public class WaykChallengeViewController : Client.BaseViewController
	{
		public WaykChallengeViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WaykChallengeViewController (NSCoder coder) : base (coder)
		{
		}

		public WaykChallengeViewController () : base ("WaykChallengeViewController", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Sets the name through the property rather than the field, so observers get the change
		/// notifications.
		/// </summary>
		public WaykChallengeViewController (string friendlyName) : base ("WaykChallengeViewController", NSBundle.MainBundle)
		{
			FriendlyName = friendlyName;
		}

		string _friendlyName = string.Empty;

		[Export ("friendlyName")]
		public string FriendlyName {
			get { return _friendlyName; }
			set {
				WillChangeValue ("friendlyName");
				_friendlyName = value;
				DidChangeValue ("friendlyName");
			}
		}

		/// <summary>
		/// Starts empty, so reading the key before anything sets it returns an empty string rather
		/// than null.
		/// </summary>
		string _friendlyText = string.Empty;

		[Export ("friendlyText")]
		public string FriendlyText {
			get { return _friendlyText; }
			set {
				WillChangeValue ("friendlyText");
				_friendlyText = value;
				DidChangeValue ("friendlyText");
			}
		}

		public new WaykChallengeView View {
			get {
				return (WaykChallengeView)base.View;
			}
		}
	}
}
