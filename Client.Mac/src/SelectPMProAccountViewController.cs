/*
 * Lists the stored PMPro tokens from user settings in a table and reports the one the user
 * selects. AwakeFromNib fills the array controller through LoadPMProTokens, sorts its arranged
 * rows by userName and hooks up double-click. A double-click on a row with a selection closes the
 * dialog with OK. PmProToken then returns the first selected model, or null.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectPMProAccountViewController")]
	public partial class SelectPMProAccountViewController : BaseViewController
	{
		#region Fields

		#endregion
		
		#region Properties

		[Outlet]
		private NSArrayController acAccounts{ get; set; }

		[Outlet]
		private HeaderView hvHeaderView{ get; set; }
		
		[Outlet]
		private NSTableView tvAccounts{ get; set; }

		public PMProTokenModel PmProToken { 
			get
			{
				// Returns null when nothing is selected, and also when the selected object is not
				// a PMProTokenModel.
				if (acAccounts.SelectedObjects.Length < 1)
					return null;
				
				return acAccounts.SelectedObjects[0] as PMProTokenModel; 
			} 
		}

		public new SelectPMProAccountView View { get{ return (SelectPMProAccountView)base.View; } }

		private PMProTokenModel[] pmproTokenObjects
		{
			get
			{
				// Rows in the controller's arranged order, after its sort descriptors are applied.
				return acAccounts.ArrangedObjects().Cast<PMProTokenModel>().ToArray();
			}
		}

		#endregion

		#region Constructors

		public SelectPMProAccountViewController(IntPtr handle) : base (handle)
		{}

		[Export ("initWithCoder:")]
		public SelectPMProAccountViewController(NSCoder coder) : base (coder)
		{}

		public SelectPMProAccountViewController() : base ("SelectPMProAccountViewController", NSBundle.MainBundle)
		{}
		#endregion
		
		#region Private Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			hvHeaderView.Image = ImageResources.CredentialPMProLarge;
			hvHeaderView.Title = UIResources.FrmSelectPMProAccount_WizardTitle;
			tvAccounts.DoubleClick += TvAccountsOnDoubleClick;

			LoadPMProTokens(Kernel.DataSourceService.UserSettings.PMProTokenArray);
			
			this.acAccounts.SortDescriptors = new[] {new NSSortDescriptor("userName", true)};

			// The OK button is enabled only while the array controller has a selection, so OK is
			// disabled with no row selected.
			if (this.DialogHost != null)
				this.DialogHost.OKButton.Bind(new NSString("enabled"), this.acAccounts, "selectionIndexes", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
		}

		public void LoadPMProTokens(PMProToken[] pmproTokens)
		{
			// Sorts the caller's array in place by ordinal comparison, so uppercase names come
			// before lowercase ones: "Bob" precedes "alice". A null array makes Array.Sort throw.
			Array.Sort(pmproTokens, (first, second) => String.CompareOrdinal(first.UserName, second.UserName));

			foreach (var pmproToken in pmproTokens)
			{
				var tokenModel = new PMProTokenModel(pmproToken);
				this.acAccounts.AddObject(tokenModel);
			}
		}

#endregion

#region Action

		private void TvAccountsOnDoubleClick (object sender, EventArgs e)
		{
			// ClickedRow is -1 when the double-click lands outside any row, so clicks on empty
			// space do nothing.
			if (this.PmProToken == null || tvAccounts.ClickedRow < 0)
				return;
			
			// Does nothing when the controller has no dialog host.
			this.DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
		}
#endregion
	}
}
