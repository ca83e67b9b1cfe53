/*
 * Hosts a WebCustomAutoFillSettingsView outlet, loaded from the WebBrowserAutoFillSettingsView
 * nib, to edit web auto-fill items. The items passed to the constructor are held until
 * AwakeFromNib, once the outlet exists, and then handed to the outlet. Its enabled state is then
 * bound to the KVO-compliant IsEditable property.
 */
#pragma warning disable 1591,0169

using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.FilterConsts;
using static Client.AppkitConstants;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WebBrowserAutoFillSettingsViewController")]
	public class WebBrowserAutoFillSettingsViewController : BaseViewController
	{
		private readonly WebCustomAutoFillHtmlItem[] items;
		private bool isEditable;

		public WebBrowserAutoFillSettingsViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WebBrowserAutoFillSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public WebBrowserAutoFillSettingsViewController(Managers.ConnectionEngine engine, WebCustomAutoFillHtmlItem[] items) : base(engine, "WebBrowserAutoFillSettingsView", NSBundle.MainBundle)
		{
			this.items = items;
		}

		/// <summary>
		/// Reads the items back from the outlet, so it reflects edits made in the view. Before the
		/// outlet is connected it returns an empty array, not null.
		/// </summary>
		public WebCustomAutoFillHtmlItem[] Items => WebCustomAutoFillSettings?.Items ?? new WebCustomAutoFillHtmlItem[0];

		public WebBrowserAutoFillSettingsView View
		{
			get { return (WebBrowserAutoFillSettingsView)base.View; }
		}

		#region Outlets

		[Export("isEditable")]
		public bool IsEditable
		{
			get
			{
				return isEditable;
			}
			set
			{
				// WillChangeValue/DidChangeValue notify the enabled binding set in AwakeFromNib,
				// so toggling IsEditable enables or disables the auto-fill view.
				WillChangeValue("isEditable");
				isEditable = value;
				DidChangeValue("isEditable");
			}
		}

		[Outlet]
		private WebCustomAutoFillSettingsView WebCustomAutoFillSettings { get; set; }

		#endregion

		/// <summary>
		/// The outlet is only connected once the nib has loaded, which is why items are added here
		/// and not in the constructor.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			WebCustomAutoFillSettings.AddItems(items);
			WebCustomAutoFillSettings.Bind("enabled", this, "isEditable");
		}

		void ReleaseDesignerOutlets()
		{
			if (WebCustomAutoFillSettings != null)
			{
				WebCustomAutoFillSettings.Dispose();
				WebCustomAutoFillSettings = null;
			}
		}
	}
}
