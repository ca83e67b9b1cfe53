/*
 * Drives a dialog that imports connections from a CSV file into a given group, optionally basing
 * them on a template chosen from a shared list or a local list. AwakeFromNib fills both template
 * array controllers, binds the host dialog's OK button to the filename and canComplete keys,
 * starts observing selection changes on both controllers, and opens the file picker at once.
 * CanComplete is recomputed whenever the template flag, the selected tab or either selection
 * changes. On OK, ImportCsv parses the file, adds each parsed connection inside one data source
 * batch, then refreshes the main view and selects what was added. Release removes the observers
 * that AwakeFromNib added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.CsvFormat;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Posix;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Resources;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ImportCsvViewController")]
    public class ImportCsvViewController : BaseViewController
    {
        /// <summary>
        /// Hands the edit-after-import checkbox to the base class as an extra dialog control; the
        /// checkbox is built in code, not loaded from the nib.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new NSButton[] { cbEdit };
            }
        }

        #region Constructors
        public ImportCsvViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ImportCsvViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Loads the ImportCsv nib; currentGroup is the destination group later passed to the CSV
        /// import.
        /// </summary>
        public ImportCsvViewController(string currentGroup)
            : base("ImportCsv", NSBundle.MainBundle)
        {
            this.currentGroup = currentGroup;
        }

        #endregion

        #region Variables/ Outlets
                    
        private readonly string currentGroup;
        private bool _canComplete;
        private bool _editImportedSessions;
        private string _filename;
        private bool _isSelectedTemplate;
		private NSArrayController _acDatabaseTemplates;
		private NSArrayController _acLocalTemplates;
		private HeaderView _hvHeaderView;
        /// <summary>
        /// Holds the active template tab; it is compared with the File_Database and File_Local
        /// resource strings to choose which array controller supplies the template, and starts on
        /// the database tab.
        /// </summary>
        private String template_KeyPath = ConnectionCreationExtendedResources.File_Database;

        /// <summary>
        /// Created here rather than as an outlet; AwakeFromNib sets its style and title and binds
        /// its value to editImportedSessions.
        /// </summary>
        private readonly NSButton cbEdit = new NSButton();

        #endregion
        

        #region Properties (Outlets/ Binding)

		[Outlet]
		private NSArrayController acDatabaseTemplates
		{
			get { return _acDatabaseTemplates; }
			set { _acDatabaseTemplates = value; }
		}

		[Outlet]
		private NSArrayController acLocalTemplates
		{
			get { return _acLocalTemplates; }
			set { _acLocalTemplates = value; }
		}

		[Outlet]
		private HeaderView hvHeaderView
		{
			get { return _hvHeaderView; }
			set { _hvHeaderView = value; }
		}
		
		/// <summary>
		/// Each exported setter wraps the assignment in WillChangeValue/DidChangeValue so observers
		/// and bindings of that key see the change; the key string must match the Export name or
		/// bound controls stop updating.
		/// </summary>
		[Export("canComplete")]
        public bool CanComplete
        {
            get
            {
                return this._canComplete;
            }
            set
            {
                this.WillChangeValue("canComplete");
                this._canComplete = value;
                this.DidChangeValue("canComplete");
            }
        }

        [Export("editImportedSessions")]
        public bool EditImportedSessions
        {
            get
            {
                return this._editImportedSessions;
            }
            set
            {
                this.WillChangeValue("editImportedSessions");
                this._editImportedSessions = value;
                this.DidChangeValue("editImportedSessions");
            }
        }  
		[Export("filename")]
		public string Filename
		{
			get
			{
				return this._filename;
			}
			set
			{
				this.WillChangeValue("filename");
				this._filename = value;
				this.DidChangeValue("filename");
			}
		}  
		/// <summary>
		/// Changing this flag, like changing SelectedTab, recomputes CanComplete, since whether a
		/// template selection is required depends on both values.
		/// </summary>
		[Export("isSelectedTemplate")]
        public bool IsSelectedTemplate
        {
            get
            {
                return this._isSelectedTemplate;
            }
            set
            {
                this.WillChangeValue("isSelectedTemplate");
                this._isSelectedTemplate = value;
                this.DidChangeValue("isSelectedTemplate");
                this.CanComplete = this.CalculateCanComplete();
            }
        }
        /// <summary>
        /// Reads and writes template_KeyPath under the selectedTab key, so the tab value and the
        /// template source stay the same field.
        /// </summary>
        [Export("selectedTab")]
        public string SelectedTab
        {
            get
            {
                return this.template_KeyPath;
            }
            set
            {
                this.WillChangeValue("selectedTab");
                this.template_KeyPath = value;
                this.DidChangeValue("selectedTab");
                this.CanComplete = this.CalculateCanComplete();
            }
        }
		public new ImportCsvView View
		{
			get
			{
				return (ImportCsvView)base.View;
			}
		}

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            this.hvHeaderView.Title = UIResources.FrmImportCsvWizard_WizardTitle;
            this.hvHeaderView.Image = ImageResources.RibbonImportLarge;

            // Switch type turns the plain button into a checkbox.
            cbEdit.SetButtonType(NSButtonType.Switch);
            cbEdit.Title = UIResources.lblEditImportedSession;
            cbEdit.Bind(new NSString("value"), this, "editImportedSessions", ObjectHelper.NSDictionaryEmpty);

            // DialogHost can be null; then the OK button bindings are skipped and only the
            // template observers are set up.
            if (base.DialogHost != null)
			{
				// OK is hidden while filename passes IsNullOrEmptyTransformer and enabled through
				// FileExistsTransformer; its editable state follows canComplete.
				base.DialogHost.OKButton.Bind(new NSString("hidden"), this, "filename", NSDictionary.FromObjectAndKey(new IsNullOrEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
				base.DialogHost.OKButton.Bind(new NSString("enabled"), this, "filename", NSDictionary.FromObjectAndKey(new FileExistsTransformer(), AppkitConstants.NSValueTransformerBindingOption));
				base.DialogHost.OKButton.Bind(new NSString("editable"), this, "canComplete", ObjectHelper.NSDictionaryEmpty);
			}

			// Selection changes in the controllers go through no setter of this class, so they are
			// observed here; ObserveValue handles them and Release must remove both observers.
			acLocalTemplates.AddObserver(this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);
			acDatabaseTemplates.AddObserver(this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);

			// Lists are filled before CanComplete is computed so the selection checks see the
			// loaded templates; InitButtonBrowse opens the picker as soon as the view loads.
			this.RefreshLocalTemplates();
			this.RefreshDatabaseTemplates();
			this.InitButtonBrowse();
			this.CanComplete = this.CalculateCanComplete();
		}

		/// <summary>
		/// Only selectedObjects changes from the two template controllers are handled; every other
		/// notification goes to the base implementation.
		/// </summary>
		public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{			
			if(keyPath == "selectedObjects")
			{				
				if(observed == acLocalTemplates || observed == acDatabaseTemplates)
				{
					CanComplete = CalculateCanComplete();

					return;
				}
			}
			base.ObserveValue(keyPath, observed, change, context);
		}

        /// <summary>
        /// Returning false keeps the dialog from accepting: this happens when the base check fails
        /// or the import throws, while a failed parse still returns true after its message.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            return this.ImportCsv(this.Filename, this.currentGroup);
        }

		/// <summary>
		/// Observers are removed only when the base release succeeds; they pair with the two
		/// AddObserver calls in AwakeFromNib.
		/// </summary>
		public override bool Release()
		{
			if(!base.Release())
			{
				return false;
			}

			acLocalTemplates.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
			acDatabaseTemplates.RemoveObserver(this, "selectedObjects", IntPtr.Zero);

			return true;
		}  

		/// <summary>
		/// Only the first chosen path is used; a null or empty result leaves Filename unchanged, so
		/// cancelling the picker keeps the previous file.
		/// </summary>
		private void InitButtonBrowse()
		{
            Kernel.UIService.ShowOpenPanel(FilterConsts.CSV_FILTER, false, (string[] files) =>
            {
                if (files != null && files.Length != 0)
                {
                    this.Filename = files[0];
                }
            }, false, true);
		}

		/// <summary>
		/// Without a template the dialog can always complete; with one, the active tab's controller
		/// needs at least one selection, and a tab value matching neither resource string gives
		/// false. Example: template on, tab File_Local, nothing selected in acLocalTemplates gives
		/// false.
		/// </summary>
		private bool CalculateCanComplete()
		{
			if (IsSelectedTemplate)
			{
				if (this.template_KeyPath == ConnectionCreationExtendedResources.File_Database)
				{
					return acDatabaseTemplates.SelectedObjects != null && acDatabaseTemplates.SelectedObjects.Length != 0;
				}
				else if (this.template_KeyPath == ConnectionCreationExtendedResources.File_Local)
				{
					return acLocalTemplates.SelectedObjects != null && acLocalTemplates.SelectedObjects.Length != 0;
				}

				return false;
			}

			return true;
		}
		     
		/// <summary>
		/// Takes the first selected template of the active tab, if any, and passes it with the file
		/// and group to CsvImport.ImportFromCsv, which fills the parsed connection list and the
		/// error message.
		/// </summary>
		private bool ImportCsv(string csvFilename, string group)
		{
			try
			{
				var successfullImportedSession = new List<Connection>();
                var successfullyImportedWithWarnSession = new List<Connection>();
				var errorMessage = string.Empty;
				// Stays null when no template is wanted, nothing is selected, or the selection is
				// not a ConnectionModel.
				Connection template = null;
				if (IsSelectedTemplate)
				{
					ConnectionModel connectionModel = null;
					if (this.template_KeyPath == ConnectionCreationExtendedResources.File_Database)
					{
						connectionModel = acDatabaseTemplates.SelectedObjects != null && acDatabaseTemplates.SelectedObjects.Length != 0 ? acDatabaseTemplates.SelectedObjects[0] as ConnectionModel : null;
					}
					else if (this.template_KeyPath == ConnectionCreationExtendedResources.File_Local)
					{
						connectionModel = acLocalTemplates.SelectedObjects != null && acLocalTemplates.SelectedObjects.Length != 0 ? acLocalTemplates.SelectedObjects[0] as ConnectionModel : null;
					}

					if (connectionModel != null)
					{
						template = connectionModel.Connection;
					}
				}

                if (CsvImport.ImportFromCsv(csvFilename, group, template, ref errorMessage, successfullyImportedWithWarnSession))
				{
					// The finally block ends the batch and refreshes and selects in the main
					// window even if an add throws; the exception then reaches the outer catch.
					Kernel.DataSourceService.DataSource.BeginBatch();
					try
					{
                        foreach (var connection in successfullyImportedWithWarnSession)
						{                          
							connection.CreationSource = ImportCreationSource.Csv.ToString();
							// Only connections that AddConnection accepts are kept for the final
							// selection; the checkbox state is passed through as one of its
							// arguments.
							if(ActionManager.AddConnection(connection, false, EditImportedSessions, false))
							{
								successfullImportedSession.Add(connection);
							}
						}
					}
					finally
					{
						Kernel.DataSourceService.DataSource.EndBatch();
						UIManager.FrmMain.RefreshView(true);
						UIManager.FrmMain.SelectConnections(successfullImportedSession.ToArray(), false);
					}
				}
				else
				{
					// The error box is shown without awaiting, and the method still returns true
					// afterwards.
					if (!string.IsNullOrEmpty(errorMessage))
					{						
						var result = MessageBox.ShowErrorAsync(errorMessage);
					}
					else
					{
						var result = MessageBox.ShowErrorAsync(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
					}
				}

				return true;
			}
			catch (Exception e)
			{
				// Any exception is logged, reported with a generic message and turned into false.
				LogManager.LogSilentError(e);				
				var result = MessageBox.ShowErrorAsync(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
				return false;
			}
		}

		private void RefreshDatabaseTemplates()
		{
			// Clearing first keeps repeated refreshes from duplicating entries.
			acDatabaseTemplates.Clear();

			foreach (Connection template in TemplateManager.SharedTemplates)
			{
				// Shared templates are wrapped as clones, while local templates below are wrapped
				// as they are.
				Connection clone = template.Clone(true, true);

				acDatabaseTemplates.AddObject(new ConnectionModel(clone));
			}
		}

		private void RefreshLocalTemplates()
		{
			acLocalTemplates.Clear();

			foreach (Connection template in TemplateManager.LocalTemplates)
			{				
				acLocalTemplates.AddObject(new ConnectionModel(template));
			}
		}

		/// <summary>
		/// Reopens the same picker used at load; a new choice replaces Filename and so updates the
		/// OK button bindings.
		/// </summary>
		[Action("butBrowseClick:")]
		private void butBrowseClick(NSObject sender)
		{
			this.InitButtonBrowse();
		}

		[Action("butHelpClick:")]
		private void butHelpClick(NSObject sender)
		{
			// Opens the help page through TrackingManager, tagged with the help campaign.
			TrackingManager.OpenUrl("https://www.daldevel.net/support/kb.php?c=52", TrackingManager.CampaignHelp);
		}

		/// <summary>
		/// Disposes each nib outlet and sets it to null; the null checks make a second call do
		/// nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.acLocalTemplates != null)
			{
				this.acLocalTemplates.Dispose();
				this.acLocalTemplates = null;
			}

			if (this.acDatabaseTemplates != null)
			{
				this.acDatabaseTemplates.Dispose();
				this.acDatabaseTemplates = null;
			}

			if (this.hvHeaderView != null)
			{
				this.hvHeaderView.Dispose();
				this.hvHeaderView = null;
			}
		}

		#endregion
	}
}
