using System;
using System.CodeDom.Compiler;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Other session type preferences view.
	/// </summary>
	[Register("OtherSessionTypePreferencesView")]
	public class OtherSessionTypePreferencesView : Client.BaseView
	{
		

		/// <summary>
		/// Initializes a new instance of the <see cref="OtherSessionTypePreferencesView"/> class.
		/// </summary>
		/// <param name="handle">
		/// Handle.
		/// </param>
		public OtherSessionTypePreferencesView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OtherSessionTypePreferencesView"/> class.
		/// </summary>
		/// <remarks>
		/// Required for supporting Cocoa bindings.
		/// </remarks>
		[Export("initWithCoder:")]
		public OtherSessionTypePreferencesView(NSCoder coder) : base(coder)
		{
		}
	}

	/// <summary>
	/// Other session type preferences view controller.
	/// </summary>
	[Register("OtherSessionTypePreferencesViewController")]
	public class OtherSessionTypePreferencesViewController : BasePreferencesViewController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="OtherSessionTypePreferencesViewController"/> class.
		/// </summary>
		/// <remarks>
		/// Required for supporting Cocoa bindings.
		/// </remarks>
		/// <param name="coder">
		/// Coder.
		/// </param>
		[Export("initWithCoder:")]
		public OtherSessionTypePreferencesViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OtherSessionTypePreferencesViewController"/> class.
		/// </summary>
		public OtherSessionTypePreferencesViewController() : base("RemoteDesktopManager.Free.macOS.Preferences.Legacy.NetworkOtherSessionTypePreferencesView")
		{
		}

		/// <summary>
		/// Gets the icon.
		/// </summary>
		/// <value>
		/// The icon.
		/// </value>
		public override NSImage Icon
		{
			get
			{
				return NSImage.ImageNamed(Client.AppkitConstants.NSImageNameNetwork);
			}
		}

		/// <summary>
		/// Gets the view.
		/// </summary>
		/// <value>
		/// The view.
		/// </value>
		public new OtherSessionTypePreferencesView View
		{
			get
			{
				return (OtherSessionTypePreferencesView)base.View;
			}
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		protected override void Initialize()
		{
			Title = Properties.UIResources.butOthers;

			base.Initialize();
		}
	}
}
