/*
 * Builds the secure message settings tab: a grid holding one checkbox bound to the
 * daldevelSendRequirePassphrase key path of dataSourceSettingsModel. LoadView lets the base create
 * the view, then builds the grid, embeds it and sizes the view to the grid's minimum size.
 */
using CoreGraphics;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	public class DataSourceSettingsSecureMessageViewController : BgalvoTecSourceSettingsViewController  
	{ 
		public DataSourceSettingsSecureMessageViewController(ConnectionEngine engine) : base(engine)
		{
		}

        public override void LoadView()
        {
            // This call must come first, because embedding and resizing both act on View.
            base.LoadView();

            var uigrid = BuildUIGrid();
            uigrid.EmbedUnder(View);
            View.SetFrameSize(uigrid.GetMinimumSize());
        }

        private UIGrid.UIGrid BuildUIGrid()
        {
            var uigrid = new UIGrid.UIGrid(Class.Name);

            var box = uigrid.CreateBox();
            
            var uiPassphraseCheck = new UICheckBoxCell(UIResources.lblEnforcePassphraseWhenSendingMessages);
            uiPassphraseCheck.NativeButton.Bind("value", this, "self.dataSourceSettingsModel.daldevelSendRequirePassphrase");
            box.CreateCheckboxRow(uiPassphraseCheck);

            return uigrid;
        }
	}
}
