/*
 * Builds the SQL Server settings tab as a grid with a ping method popup and an auto go offline
 * checkbox. Each control is bound by key path to ConnectionDataSource on this controller, so
 * values move through the bindings rather than through code here. The grid is then embedded under
 * a fixed-size base view.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	public class SQLServerSettingsTabViewController : BgalvoTecSourceViewController
	{
		public SQLServerSettingsTabViewController(SQLServerConnectionDataSource dataSource) : base(dataSource)
		{
		}
		
		/// <summary>
		/// Re-exposes the base property with the SQL Server model type so the key paths below
		/// resolve through it; the cast throws if the base holds another model type.
		/// </summary>
		public new SQLServerConnectionDataSourceModel ConnectionDataSource
		{
			get { return (SQLServerConnectionDataSourceModel)base.ConnectionDataSource; }
			set { base.ConnectionDataSource = value; }
		}
		
		public override void LoadView()
		{
			var grid = new UIGrid.UIGrid(Class.Name);
			var box = grid.CreateBox();
			
			// Shared by both controls, so each one's enabled state is the negated value of
			// AllowModification.
			var neg_bind_opts = new NSObjectExtensions.BindingOptions{ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName};
			
			var cboPingMethod = new UIPopUpButtonCell(210);
			// The content binding gives the items shown, content values gives the value behind
			// each item, and selected value picks the item whose value equals PingMethod.
			cboPingMethod.NativeButton.Bind(AppkitConstants.ContentArrayBindingName, this, "ConnectionDataSource.PingMethods", null);
			cboPingMethod.NativeButton.Bind(AppkitConstants.ContentValuesBindingName, this, "ConnectionDataSource.PingMethodValues", null);
			cboPingMethod.NativeButton.Bind(AppkitConstants.SelectedValueBindingName, this, "ConnectionDataSource.PingMethod", null);
			cboPingMethod.NativeButton.Bind(AppkitConstants.EnabledBindingName, this, "AllowModification", neg_bind_opts);
			
			var row1 = box.CreateStandardRow(
				new UILabelCell(UIResources.lblPingOnlineMethod, 230, true), 
				cboPingMethod
			);
			
			var chkAutoGoOffline = new UICheckBoxCell(UIResources.lblAutoGoOffline);
			chkAutoGoOffline.NativeButton.Bind(AppkitConstants.ValueBindingName, this, "ConnectionDataSource.AutoGoOffline", null);
			chkAutoGoOffline.NativeButton.Bind(AppkitConstants.EnabledBindingName, this, "AllowModification", neg_bind_opts);
			
			box.CreateCheckboxRow(
				new UISpaceCell(230),
				chkAutoGoOffline
			);
			
			View = new BaseView(new CGRect(0, 0, 660, 200));
			
			var scrollView = grid.EmbedUnder(View);
		}
	}
}
