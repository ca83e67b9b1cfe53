/*
 * Lets the user pick a template from a local or a shared list and set the options for applying it.
 * On nib load it builds one table model per source from the template service, seeds the option
 * flags from stored option values, and hooks both tables' activation. The selected-tab string
 * decides which list CurrentTemplate reads and which array controller's selection enables the
 * dialog's OK button. TemplateID is derived from CurrentTemplate.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RefactoringSelectTemplateViewController")]
	public partial class RefactoringSelectTemplateViewController : BaseViewController
	{
		/// <summary>
		/// The option flags below are bound to the view through their exported keys and take their
		/// starting values from stored options in AwakeFromNib.
		/// </summary>
		private bool addTemplateSubConnections;

		private bool clearCurrentSubConnections;

		private bool keepCredentials;

		private bool keepCustomImage;

		private bool keepDescription;

		private bool keepGroup;

		private bool keepHost;

		private bool keepInformation;

		private bool keepVPN;

		private DataTableModel localTemplateListModel;

		private DataTableModel sharedTemplateListModel;

		/// <summary>
		/// The same literal tab identifier is compared in CurrentTemplate and in the SelectedTab
		/// setter, and any other value counts as the shared tab, so all three places must stay in
		/// step.
		/// </summary>
		private string selectedTab = "FrmRefactoringSelectTemplate_LocalTemplateTab";

		#region Constructors

		public RefactoringSelectTemplateViewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public RefactoringSelectTemplateViewController (NSCoder coder) : base (coder)
		{
			
		}

		public RefactoringSelectTemplateViewController () : base(nameof(RefactoringSelectTemplateViewController), NSBundle.MainBundle)
		{
		}
		
		#endregion
		
		public Connection CurrentTemplate
		{
			get
			{
				DataRow dataRow;

				// Reads the current row of the list belonging to the active tab.
				if (selectedTab == "FrmRefactoringSelectTemplate_LocalTemplateTab")
				{
					dataRow = this.LocalTemplateListModel.CurrentRow;
				}
				else
				{
					dataRow = this.SharedTemplateListModel.CurrentRow;
				}

				if (dataRow == null)
				{
					return null;
				}
				
				Guid id;
				// The row's ID column holds the template's Guid as text, and a value that does not
				// parse yields null instead of an exception.
				if (!Guid.TryParse((string)dataRow["ID"], out id))
				{
					return null;
				}
					
				// Looks the Guid up in the full template collection, not only the list the row
				// came from, and returns null when no template has that ID.
				return Kernel.TemplateService.Templates.FirstOrDefault(t => t.ID == id);
			}
		}
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			
			this.headerView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmRefactoringSelectTemplate_WizardTitle;
			this.headerView.Image = ImageResources.RibbonTemplateLarge;

			// Called only here, so both lists reflect the templates that exist when the nib loads.
			this.SetTemplateListModel();
			
			// Each stored option is copied through its property setter, so observers see the
			// initial values.
			this.AddTemplateSubConnections = OptionExtension.RefactoringApplyTemplateAddTemplateSubConnections;
			this.ClearCurrentSubConnections = OptionExtension.RefactoringApplyTemplateClearSubConnections;
			this.KeepCredentials = OptionExtension.RefactoringApplyTemplateCredentials;
			this.KeepDescription = OptionExtension.RefactoringApplyTemplateDescription;
			this.KeepGroup = OptionExtension.RefactoringApplyTemplateGroupFolder;
			this.KeepHost = OptionExtension.RefactoringApplyTemplateHost;
			this.KeepInformation = OptionExtension.RefactoringApplyTemplateInformation;
			this.KeepVPN = OptionExtension.RefactoringApplyTemplateVPN;
			this.KeepCustomImage = OptionExtension.RefactoringApplyTemplateCustomImage;
			
			// Activating either table re-checks whether its array controller has a selection.
			this.tvLocalTemplates.Activated += this.OnLocalTableViewActivated;
			this.tvSharedTemplates.Activated += this.OnSharedTableViewActivated;
		}

		private void SetTemplateListModel ()
		{
			// ToArray snapshots each template collection before it is converted into a table for
			// the view.
			DataTable dt = UIHelper.GetTemplatesDataTable(Kernel.TemplateService.LocalTemplates.ToArray());
			this.LocalTemplateListModel = new DataTableModel(dt);
			
			DataTable dt2 = UIHelper.GetTemplatesDataTable(Kernel.TemplateService.SharedTemplates.ToArray());
			this.SharedTemplateListModel = new DataTableModel(dt2);
		}
		
		#region NSViewController

		private void OnLocalTableViewActivated (object sender, EventArgs e)
		{
			if (this.DialogHost != null)
			{
				// Enables OK only when this list has at least one selected object; with no dialog
				// host attached, nothing changes.
				this.DialogHost.OKButton.Enabled = this.acLocalTemplates.SelectedObjects.Any();
			}
		}

		private void OnSharedTableViewActivated (object sender, EventArgs e)
		{
			if (this.DialogHost != null)
			{
				this.DialogHost.OKButton.Enabled = this.acSharedTemplates.SelectedObjects.Any();
			}
		}

		#endregion

		public new RefactoringSelectTemplateView View
		{
			// The explicit cast throws if the nib's root view is of another type.
			get { return (RefactoringSelectTemplateView) base.View; }
		}

		#region Accessors

		[Export("addTemplateSubConnections")]
		public bool AddTemplateSubConnections
		{
			get { return this.addTemplateSubConnections; }
			set
			{
				// Each bound property brackets its assignment with change notifications named
				// after the property.
				this.WillChangeValue(nameof(AddTemplateSubConnections));
				this.addTemplateSubConnections = value;
				this.DidChangeValue(nameof(AddTemplateSubConnections));
			}
		}
		
		[Export("clearCurrentSubConnections")]
		public bool ClearCurrentSubConnections
		{
			get { return this.clearCurrentSubConnections; }
			set
			{
				this.WillChangeValue(nameof(ClearCurrentSubConnections));
				this.clearCurrentSubConnections = value;
				this.DidChangeValue(nameof(ClearCurrentSubConnections));
			}
		}

		/// <summary>
		/// These array controllers' selections decide whether OK is enabled.
		/// </summary>
		[Outlet] private NSArrayController acLocalTemplates { get; set; }

		[Outlet] private NSArrayController acSharedTemplates { get; set; }

		[Outlet] private HeaderView headerView { get; set; }

		[Export("keepCredentials")]
		public bool KeepCredentials
		{
			get { return this.keepCredentials; }
			set
			{
				this.WillChangeValue(nameof(KeepCredentials));
				this.keepCredentials = value;
				this.DidChangeValue(nameof(KeepCredentials));
			}
		}

		[Export ("keepCustomImage")]
		public bool KeepCustomImage
		{
			get { return this.keepCustomImage; }
			set
			{
				this.WillChangeValue(nameof(KeepCustomImage));
				this.keepCustomImage = value;
				this.DidChangeValue(nameof(KeepCustomImage));
			}
		}
		
		[Export("keepDescription")]
		public bool KeepDescription
		{
			get { return this.keepDescription; }
			set
			{
				this.WillChangeValue(nameof(KeepDescription));
				this.keepDescription = value;
				this.DidChangeValue(nameof(KeepDescription));
			}
		}

		[Export("keepGroup")]
		public bool KeepGroup
		{
			get { return this.keepGroup; }
			set
			{
				this.WillChangeValue(nameof(KeepGroup));
				this.keepGroup = value;
				this.DidChangeValue(nameof(KeepGroup));
			}
		}
		
		[Export("keepHost")]
		public bool KeepHost
		{
			get { return this.keepHost; }
			set
			{
				this.WillChangeValue(nameof(KeepHost));
				this.keepHost = value;
				this.DidChangeValue(nameof(KeepHost));
			}
		}
		
		[Export("keepInformation")]
		public bool KeepInformation
		{
			get { return this.keepInformation; }
			set
			{
				this.WillChangeValue(nameof(KeepInformation));
				this.keepInformation = value;
				this.DidChangeValue(nameof(KeepInformation));
			}
		}
		
		[Export("keepVPN")]
		public bool KeepVPN
		{
			get { return this.keepVPN; }
			set
			{
				this.WillChangeValue(nameof(KeepVPN));
				this.keepVPN = value;
				this.DidChangeValue(nameof(KeepVPN));
			}
		}
		
		[Export("localTemplateListModel")]
		public DataTableModel LocalTemplateListModel
		{
			get { return localTemplateListModel; }
			set
			{
				this.WillChangeValue(nameof(LocalTemplateListModel));
				this.localTemplateListModel = value;
				this.DidChangeValue(nameof(LocalTemplateListModel));
			}
		}
		
		[Export("selectedTab")]
		public string SelectedTab
		{
			get { return selectedTab; }		
			set
			{
				this.WillChangeValue(nameof(SelectedTab));
				this.selectedTab = value;
				// After notifying, re-evaluates OK against the newly active list. For example,
				// switching to the shared tab with nothing selected there disables OK, even if a
				// local template is selected.
				this.DidChangeValue(nameof(SelectedTab));
				
				if (DialogHost != null)
				{
					if (this.selectedTab == "FrmRefactoringSelectTemplate_LocalTemplateTab")
					{
						DialogHost.OKButton.Enabled = this.acLocalTemplates.SelectedObjects.Any();
					}
					else
					{
						DialogHost.OKButton.Enabled = this.acSharedTemplates.SelectedObjects.Any();
					}
				}
			}
		}
		
		[Export("sharedTemplateListModel")]
		public DataTableModel SharedTemplateListModel
		{
			get { return sharedTemplateListModel; }
			set
			{
				this.WillChangeValue(nameof(SharedTemplateListModel));
				this.sharedTemplateListModel = value;
				this.DidChangeValue(nameof(SharedTemplateListModel));
			}
		}
		
		public string TemplateID
		{
			get
			{
				// Reads CurrentTemplate once to test for null and again for its ID. Returns null
				// when no row is selected, the ID does not parse, or no template matches.
				if (this.CurrentTemplate == null)
				{
					return null;
				}

				// Guid.ToString() gives the hyphenated 36-character form, with hex digits grouped
				// 8-4-4-4-12.
				return this.CurrentTemplate.ID.ToString();
			}
		}
		
		/// <summary>
		/// The Activated events of these tables are hooked in AwakeFromNib.
		/// </summary>
		[Outlet] private NSTableView tvLocalTemplates { get; set; }

		[Outlet] private NSTableView tvSharedTemplates { get; set; }

		#endregion
		
		void ReleaseDesignerOutlets ()
		{
			// Disposes each outlet and clears it, so a second call does nothing.
			if (this.headerView != null) {
				this.headerView.Dispose ();
				this.headerView = null;
			}
			
			if (this.acLocalTemplates != null) {
				this.acLocalTemplates.Dispose ();
				this.acLocalTemplates = null;
			}
			
			if (this.acSharedTemplates != null) {
				this.acSharedTemplates.Dispose ();
				this.acSharedTemplates = null;
			}
			
			if (this.tvLocalTemplates != null) {
				this.tvLocalTemplates.Dispose ();
				this.tvLocalTemplates = null;
			}
			
			if (this.tvSharedTemplates != null) {
				this.tvSharedTemplates.Dispose ();
				this.tvSharedTemplates = null;
			}
		}
	}
}
