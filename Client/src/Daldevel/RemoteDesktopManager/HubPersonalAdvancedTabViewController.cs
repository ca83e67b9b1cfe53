/*
 * Builds the advanced tab in code rather than from a nib. A UIGrid holds one 32-point row with a
 * server label and a text field, and the grid is then embedded under a new 800 by 300 BaseView.
 * The text field writes to DataSourceModel.Address on each edit because of
 * ContinuouslyUpdatesValue. Its enabled state is bound to the negated
 * DataSourceModel.IsEditingLocked, so the field is disabled while editing is locked.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class HubPersonalAdvancedTabViewController : BgalvoTecSourceViewController
    {
        #region Constructors

        public HubPersonalAdvancedTabViewController(IntPtr handle) : base(handle)
        {
        }

        public HubPersonalAdvancedTabViewController(NSCoder coder) : base(coder)
        {
        }

        public HubPersonalAdvancedTabViewController(BaseConnectionDataSource dataSource) : base(dataSource)
        {
        }

        public HubPersonalAdvancedTabViewController(string nibName, NSBundle bundle, BaseConnectionDataSource dataSource) : base(nibName, bundle, dataSource)
        {
        }

        #endregion

        #region NSViewController

        public override void LoadView()
        {
            var uIGrid = new Daldevel.UIGrid.UIGrid(nameof(HubPersonalAdvancedTabViewController));
            var rowServer = uIGrid.CreateBox().CreateRow(32f);
            var lblServer = new UILabelCell(UIResources.lblServer, 160, true);
            var txtServer = new UITextFieldCell(300);
            txtServer.NativeControl.Bind("value", this, "DataSourceModel.Address", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            txtServer.NativeControl.Bind("enabled", this, "DataSourceModel.IsEditingLocked", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            rowServer.AddCells(lblServer, txtServer);

            // The view is assigned after the grid is built, and EmbedUnder places the grid inside
            // it.
            this.View = new BaseView(new CoreGraphics.CGRect(0, 0, 800, 300));

            uIGrid.EmbedUnder(this.View);
        }

        #endregion
    }
}
