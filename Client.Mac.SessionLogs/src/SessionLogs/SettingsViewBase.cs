using System;
using CoreGraphics;
using Foundation;

namespace SessionLogs
{
	/// <summary>
	/// Base of the settings pages' backing views: a plain view that answers the size its page prefers
	/// (its frame's size until a controller sets one).
	/// </summary>
	public class SettingsViewBase : Client.BaseView
	{
		private CGSize? preferredViewSize;

		public SettingsViewBase() {}

		public SettingsViewBase(IntPtr handle) : base(handle) {}

		[Export("initWithCoder:")]
		public SettingsViewBase(NSCoder coder) : base(coder) {}

		public CGSize PreferredViewSize
		{
			get => preferredViewSize ?? Frame.Size;
			set => preferredViewSize = value;
		}
	}

	/// <summary>
	/// Backing view of the gateway, credential and tunnel pages.
	/// </summary>
	public class GatewayViewBase : SettingsViewBase
	{
		public GatewayViewBase() {}

		public GatewayViewBase(IntPtr handle) : base(handle) {}

		[Export("initWithCoder:")]
		public GatewayViewBase(NSCoder coder) : base(coder) {}
	}
}
