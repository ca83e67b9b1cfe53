using System;
using System.CodeDom.Compiler;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// General preferences view.
	/// </summary>
	[Register("GeneralGeneralPreferencesView")]
	public class GeneralGeneralPreferencesView : Client.BaseView
	{
		

		/// <summary>
		/// Initializes a new instance of the <see cref="GeneralGeneralPreferencesView"/> class.
		/// </summary>
		/// <param name="handle">
		/// Handle.
		/// </param>
		public GeneralGeneralPreferencesView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GeneralGeneralPreferencesView"/> class.
		/// </summary>
		/// <remarks>
		/// Required for supporting Cocoa bindings.
		/// </remarks>
		[Export("initWithCoder:")]
		public GeneralGeneralPreferencesView(NSCoder coder) : base(coder)
		{
		}
	}

	/// <summary>
	/// General preferences view controller.
	/// </summary>
	[Register("GeneralGeneralPreferencesViewController")]
	public class GeneralGeneralPreferencesViewController : BasePreferencesViewController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GeneralGeneralPreferencesViewController"/> class.
		/// </summary>
		/// <remarks>
		/// Required for supporting Cocoa bindings.
		/// </remarks>
		/// <param name="coder">
		/// Coder.
		/// </param>
		[Export("initWithCoder:")]
		public GeneralGeneralPreferencesViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GeneralGeneralPreferencesViewController"/> class.
		/// </summary>
		public GeneralGeneralPreferencesViewController() : base("RemoteDesktopManager.Free.macOS.Preferences.Legacy.GeneralGeneralPreferencesView")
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
		public new GeneralGeneralPreferencesView View
		{
			get
			{
				return (GeneralGeneralPreferencesView)base.View;
			}
		}

		/// <summary>
		/// Raises the close event.
		/// </summary>
		public override void OnClose()
		{
			base.OnClose();

			if (!Model.Option.ShareUsageData)
			{
				Managers.OptionManager.OptionExtension.AnalyticsOpenedConnectionEvents.Clear();
				Managers.OptionManager.SaveOptionExtension();
			}
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		protected override void Initialize()
		{
			Title = Properties.UIResources.butGeneral;

			base.Initialize();
		}
	}
}
