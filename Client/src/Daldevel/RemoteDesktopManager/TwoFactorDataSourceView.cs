/*
 * Provides an NSView with one push button that opens the two-factor configuration sheet for the
 * bound data source model. Setting DataSourceModel retitles the button from that model's
 * two-factor authentication type and resizes it. The button's enabled state is bound to this
 * view's own Enabled key. A click runs the configuration controller as a sheet in data source mode
 * and then refreshes the title, so a changed type shows once the sheet returns.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using TwoFactorAuthenticationType = Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TwoFactorDataSourceView")]
	public class TwoFactorDataSourceView : NSView
	{
	    /// <summary>
	    /// Any NSObject may be set here. RefreshDataSource acts only when the object is an
	    /// IConnectionDataSourceModel.
	    /// </summary>
	    NSObject _dataSourceModel;

        readonly NSButton _configureButton = new NSButton();
	    bool _enabled;

        public TwoFactorDataSourceView(CGRect frameRect) : base(frameRect)
		{
			Initialize();
		}

		public TwoFactorDataSourceView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

        [Export("dataSourceModel")]
        public NSObject DataSourceModel
        {
			get { return _dataSourceModel; }
			// RefreshDataSource runs before DidChangeValue, so observers see the button already
			// retitled.
			set { WillChangeValue("dataSourceModel"); _dataSourceModel = value; RefreshDataSource(); DidChangeValue("dataSourceModel"); }
        }

        [Export("enabled")]
        public bool Enabled
        {
			get { return _enabled; }
			set { WillChangeValue("enabled"); _enabled = value; DidChangeValue("enabled"); }
        }

		public virtual void SaveDataSource(Client.Scaffolds.BaseConnectionDataSourceModel connectionDataSource)
		{
		}

		void Initialize()
		{
			_configureButton.BezelStyle = NSBezelStyle.RegularSquare;
			_configureButton.SetButtonType(NSButtonType.MomentaryPushIn);
			_configureButton.Activated += _configureButton_Activated;
			// The button follows this view's "enabled" key, which the Enabled setter's KVO calls
			// drive.
			_configureButton.Bind("enabled", this, "enabled", ObjectHelper.NSDictionaryEmpty);

			AddSubview(_configureButton);
			// The left and bottom margins stretch when the view resizes.
			_configureButton.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.MinYMargin;
		}

		void RefreshDataSource()
		{
			if (DataSourceModel is Client.Scaffolds.IConnectionDataSourceModel model)
			{
				var authType = model.DataSource.TwoFactorInfo.AuthenticationType;

				_configureButton.Title = Kernel.LocalizationService.GetEnumText(authType);

				_configureButton.SizeToFit();
				// The width comes from SizeToFit, and the height fills this view from the origin.
				_configureButton.Frame = new CGRect(0, 0, _configureButton.Frame.Width, this.Frame.Height);
			}
		}

		void _configureButton_Activated(object sender, EventArgs e)
		{
			// Starts with None. The model passed below is null when DataSourceModel is not an
			// IConnectionDataSourceModel.
			var vc = new TwoFactorConfigurationViewController(Managers.SecurityManager.DefaultManager, TwoFactorAuthenticationType.None);
			vc.InitializeDataSourceMode(DataSourceModel as Client.Scaffolds.IConnectionDataSourceModel);
			var result = DialogHelper.RunSheetForController(vc);

			// Refreshes whatever the sheet's result was.
			RefreshDataSource();
		}
	}
}
