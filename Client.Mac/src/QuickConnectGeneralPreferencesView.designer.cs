using System;
using System.CodeDom.Compiler;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Quick connect preferences view.
	/// </summary>
	[Register("QuickConnectGeneralPreferencesView")]
	public class QuickConnectGeneralPreferencesView : Client.BaseView
	{
		

		/// <summary>
		/// Initializes a new instance of the <see cref="QuickConnectGeneralPreferencesView"/> class.
		/// </summary>
		/// <param name="handle">
		/// Handle.
		/// </param>
		public QuickConnectGeneralPreferencesView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="QuickConnectGeneralPreferencesView"/> class.
		/// </summary>
		/// <remarks>
		/// Required for supporting Cocoa bindings.
		/// </remarks>
		[Export("initWithCoder:")]
		public QuickConnectGeneralPreferencesView(NSCoder coder) : base(coder)
		{
		}
	}

	/// <summary>
	/// Quick connect preferences view controller.
	/// </summary>
	[Register("QuickConnectGeneralPreferencesViewController")]
	public class QuickConnectGeneralPreferencesViewController : BasePreferencesViewController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="QuickConnectGeneralPreferencesViewController"/> class.
		/// </summary>
		/// <remarks>
		/// Required for supporting Cocoa bindings.
		/// </remarks>
		/// <param name="coder">
		/// Coder.
		/// </param>
		[Export("initWithCoder:")]
		public QuickConnectGeneralPreferencesViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="QuickConnectGeneralPreferencesViewController"/> class.
		/// </summary>
		public QuickConnectGeneralPreferencesViewController() : base("RemoteDesktopManager.Free.macOS.Preferences.Legacy.QuickConnectGeneralPreferencesView")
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
				return NSImage.ImageNamed(Client.AppkitConstants.NSImageNamePreferencesGeneral);
			}
		}

		/// <summary>
		/// Gets the view.
		/// </summary>
		/// <value>
		/// The view.
		/// </value>
		public new QuickConnectGeneralPreferencesView View
		{
			get
			{
				return (QuickConnectGeneralPreferencesView)base.View;
			}
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		protected override void Initialize()
		{
			Title = Properties.UIResources.butQuickConnect;

			base.Initialize();
		}
	}
}
