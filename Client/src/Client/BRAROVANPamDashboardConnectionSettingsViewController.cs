/*
 * Edits the host and user name of a BRAROVANPam dashboard entry in the settings editor that the
 * attribute links to the matching type descriptor. LoadView builds a one-box grid with two
 * labelled text fields bound directly to the connection model, so this class copies no values by
 * hand.
 */
using System.Windows.Forms;

using AppKit;
using CoreGraphics;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;

using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Providers;
using DRDM = Daldevel.RemoteDesktopManager;
using DRDMBUSINESS = Daldevel.RemoteDesktopManager.Business;
using DRDMKERNEL = Daldevel.RemoteDesktopManager.Kernel;
using DRDMPROPERTIES = Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;

namespace Client
{
	[EditorForTypeDescriptorAttribute(typeof(BRAROVANPamDashboardConnectionTypeDescriptor))]
	public class BRAROVANPamDashboardConnectionSettingsViewController : DRDM.BaseSettingsViewController
	{
		#region Constructors
		
		public BRAROVANPamDashboardConnectionSettingsViewController(NativeHandle handle)
			: base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public BRAROVANPamDashboardConnectionSettingsViewController(NSCoder coder)
			: base(coder)
		{
		}
		
		public BRAROVANPamDashboardConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor)
			: base(engine, descriptor)
		{
		}

        public override void LoadView()
        {
            base.LoadView();

			// ContinuouslyUpdatesValue writes to the model on every keystroke rather than only
			// when a field loses focus, so the model stays current even if the dialog closes
			// during an edit.
			BindingOptions bind_options = new BindingOptions { ContinuouslyUpdatesValue = true };

			UIGrid g = new UIGrid(Class.Name);
			UIBox b1 = g.CreateBox(false);

			UITextFieldCell c2 = new UITextFieldCell(300);
            // The key path starts at the controller's connectionModel. Both rows share one options
            // object and a 150-point label column.
            c2.NativeTextField.Bind("value", this, "self.connectionModel.braroVanPamDashboardConnection.host", bind_options);
			b1.CreateStandardRow(new UICell[] { new UILabelCell(DRDMPROPERTIES.UIResources.lblServer, 150, true), c2 });

			UITextFieldCell c3 = new UITextFieldCell(300);
            c3.NativeTextField.Bind("value", this, "self.connectionModel.braroVanPamDashboardConnection.username", bind_options);
			b1.CreateStandardRow(new UICell[] { new UILabelCell(DRDMPROPERTIES.UIResources.lblUserName, 150, true), c3 });
			
			g.EmbedUnder(View, null, null);
        }
		#endregion
	}
}
