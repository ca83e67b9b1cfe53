/*
 * Defines a challenge view and a controller that exposes two strings, FriendlyName and
 * FriendlyText, for nib bindings. Both setters wrap the assignment in key-value change
 * notifications, so bound controls refresh when either value changes. One constructor takes a
 * friendly name and stores it through the property before the view is used. Both values start as
 * empty strings instead of null.
 */
using System;
using RestSharp;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.Utils;
using System.Security.Policy;
using Daldevel.Wayk.Net.macOS;
using System.Drawing;
using Daldevel.RemoteDesktopManager.Business.Settings.Wayk;
using Daldevel.Wayk.Graphics;
using System.Net.NetworkInformation;
using Daldevel.RemoteDesktopManager.Classes;
using Daldevel.Wayk.Resource.Messages;
using Color = System.Drawing.Color;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WaykChallengeView")]
	public class WaykChallengeView : BaseView
	{
		#region Constructors

		public WaykChallengeView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WaykChallengeView(NSCoder coder) : base (coder)
		{
		}
		#endregion
	}

	[Register("WaykChallengeViewController")]
	public class WaykChallengeViewController : BaseViewController
	{
		#region Constructors

		public WaykChallengeViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WaykChallengeViewController (NSCoder coder) : base (coder)
		{
		}

		public WaykChallengeViewController () : base ("WaykChallengeViewController", NSBundle.MainBundle) {
		
		}

		/// <summary>
		/// Loads the same nib as the parameterless constructor, and goes through the FriendlyName
		/// setter so the value is ready before any binding reads it.
		/// </summary>
		public WaykChallengeViewController(string friendlyName) : base("WaykChallengeViewController", NSBundle.MainBundle)
		{
			this.FriendlyName = friendlyName;
		}
		#endregion
	
		//strongly typed view accessor
		public new WaykChallengeView View {
			get {
				return (WaykChallengeView)base.View;
			}
		}
		/// <summary>
		/// Empty by default, so a binding to "friendlyName" shows blank text when the other
		/// constructors are used.
		/// </summary>
		private string _friendlyName = string.Empty;
		[Export("friendlyName")]
		public string FriendlyName
		{
			get { return this._friendlyName; }
			set
			{
				WillChangeValue("friendlyName");
				this._friendlyName = value;
				DidChangeValue("friendlyName");
			}
		}

		/// <summary>
		/// In this controller the value is only ever written through the FriendlyText setter;
		/// callers must set it for any text to appear.
		/// </summary>
		private string _friendlyText = string.Empty;
		[Export("friendlyText")]
		public string FriendlyText
		{
			get { return this._friendlyText; }
			set
			{
				WillChangeValue("friendlyText");
				this._friendlyText = value;
				DidChangeValue("friendlyText");
			}
		}
    
	}

}
