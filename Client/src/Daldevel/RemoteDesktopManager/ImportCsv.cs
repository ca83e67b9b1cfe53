/*
 * Drives a dialog that imports connections from a CSV file into a given group, optionally applying
 * a template connection picked from either the shared (cloud database) or the local template list.
 * AwakeFromNib wires the OK button and an "edit imported sessions" checkbox through key-value
 * bindings, observes selection changes on both template array controllers, fills both lists and
 * immediately opens a file picker. Filename, IsSelectedTemplate, SelectedTab and the observed
 * selections all feed GetCanComplete, whose result is published as canComplete for the OK button.
 * On OK, Import parses the file and adds each connection inside one data-source batch. Release
 * removes the observers that AwakeFromNib adds.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.CsvFormat;
using Client.Scaffolds;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager
{
	// Provides functionality to the NSView
	[Register ("ImportCsvView")]
	public class ImportCsvView : BaseView
	{
		#region Constructors

		public ImportCsvView(IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ImportCsvView(NSCoder coder) : base (coder)
		{
		}
		#endregion
	}

	// Provides functionality to the ViewController
	[Register ("ImportCsvViewController")]
	public class ImportCsvViewController: BaseViewController
	{
		#region Constructors
		public ImportCsvViewController (IntPtr handle) : base (handle)
		{

		}

		[Export ("initWithCoder:")]
		public ImportCsvViewController (NSCoder coder) : base (coder)
		{
			
		}

		/// <summary>
		/// Loads the ImportCsvView nib; currentGroup is the group handed to CsvImport.ImportFromCsv
		/// for every imported connection.
		/// </summary>
		public ImportCsvViewController (string currentGroup)
			: base("ImportCsvView", NSBundle.MainBundle)
		{
			this.currentGroup = currentGroup;
		}
		
		#endregion

		#region Constants
		
		private readonly string currentGroup;
		
		#endregion

		#region Variables

		private bool _canComplete;

		private bool _editImportedSessions;

		private string _filename;

		private bool _isSelectedTemplate;

		/// <summary>
		/// Starts on the cloud database tab; GetCanComplete and Import only recognise the two
		/// TemplateManager tab constants, so any other value means no template can be resolved.
		/// </summary>
		private string _selectedTab = TemplateManager.CLOUDDATABASE;

		/// <summary>
		/// Created in code rather than in the nib and exposed through AdditionalDialogControls so
		/// the dialog host can show it; its value is bound to editImportedSessions in AwakeFromNib.
		/// </summary>
		private readonly NSButton butEditImportedSessions = new NSButton ();

		#endregion

		#region UI
		
		[Outlet]
		private NSArrayController acDatabaseTemplates { get; set; }
		[Outlet]
		private NSArrayController acLocalTemplates { get; set; }
		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (acLocalTemplates != null)
			{
				acLocalTemplates.Dispose();
				acLocalTemplates = null;
			}

			if (acDatabaseTemplates != null)
			{
				acDatabaseTemplates.Dispose();
				acDatabaseTemplates = null;
			}

			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}
		#endregion

		#region Properties

		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get { return new[] {butEditImportedSessions}; }
		}

		[Export("canComplete")]
		public bool CanComplete
		{
			get { return _canComplete; }
			set
			{
				// The Will/Did change notifications let bound controls, such as the OK button's
				// enabled state, refresh when the value is set from code.
				WillChangeValue("canComplete");
				_canComplete = value;
				DidChangeValue("canComplete");
			}
		}

		[Export("editImportedSessions")]
		public bool EditImportedSessions
		{
			get { return _editImportedSessions; }
			set
			{
				WillChangeValue("editImportedSessions");
				_editImportedSessions = value;
				DidChangeValue("editImportedSessions");
			}
		}

		[Export("filename")]
		public string Filename
		{
			get { return _filename; }
			set
			{
				WillChangeValue("filename");
				_filename = value;
				DidChangeValue("filename");
				// Filename, IsSelectedTemplate and SelectedTab each recompute CanComplete after
				// changing, so the OK button follows every input without a separate refresh step.
				CanComplete = GetCanComplete();
			}
		}

		[Export("isSelectedTemplate")]
		public bool IsSelectedTemplate
		{
			get { return _isSelectedTemplate; }
			set
			{
				WillChangeValue("isSelectedTemplate");
				_isSelectedTemplate = value;
				DidChangeValue("isSelectedTemplate");
				CanComplete = GetCanComplete();
			}
		}

		[Export("selectedTab")]
		public string SelectedTab
		{
			get { return _selectedTab; }
			set
			{
				WillChangeValue("selectedTab");
				_selectedTab = value;
				DidChangeValue("selectedTab");
				CanComplete = GetCanComplete();
			}
		}

		public new ImportCsvView View
		{
			get { return (ImportCsvView)base.View; }
		}
		#endregion

		#region Methods
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Title = UIResources.FrmImportCsvWizard_WizardTitle;
			hvHeaderView.Image = ImageResources.RibbonImportLarge;

			butEditImportedSessions.SetButtonType(NSButtonType.Switch);
			butEditImportedSessions.Title = UIResources.lblEditImportedSession;
			butEditImportedSessions.Bind(new NSString("value"), this, "editImportedSessions", ObjectHelper.NSDictionaryEmpty);

			// Without a dialog host the OK button gets no bindings.
			if (DialogHost != null)
			{
				// The transformers turn the filename string into an enabled flag and into the
				// button title.
				DialogHost.OKButton.Bind(new NSString("enabled"), this, "filename", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
				DialogHost.OKButton.Bind(new NSString("title"), this, "filename", NSDictionary.FromObjectAndKey(new FileExistsTransformer(), AppkitConstants.NSValueTransformerBindingOption));
				DialogHost.OKButton.Bind(new NSString("enabled"), this, "canComplete", ObjectHelper.NSDictionaryEmpty);
			}
			
			// Selection changes do not pass through any setter here, so they are observed to rerun
			// GetCanComplete; the zero context matches the one used in Release.
			acLocalTemplates.AddObserver(this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);
			acDatabaseTemplates.AddObserver(this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);

			InitializeLocalTemplates();
			InitializeDatabaseTemplates();
			
			// Opening the picker at once means the dialog appears with a file chosen; if the user
			// cancels, Filename stays empty and CanComplete is false.
			Browse();
			CanComplete = GetCanComplete();
		}

		public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{
			// Only selection changes from the two template controllers are handled here; every
			// other notification goes to the base class.
			if (keyPath == "selectedObjects" && (observed == acLocalTemplates || observed == acDatabaseTemplates))
			{
				CanComplete = GetCanComplete();
			}
			else
			{
				base.ObserveValue(keyPath, observed, change, context);
			}
		}

		public override bool OnBeforeOKClick()
		{
			if(!base.OnBeforeOKClick())
				return false;

			// Import returns false only when it catches an exception; a parse failure shows an
			// error but still returns true.
			return Import(Filename, currentGroup);
		}

		public override bool Release()
		{
			if (!base.Release())
				return false;
			
			// Reached only when base.Release succeeds, otherwise the observers stay registered.
			acLocalTemplates.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
			acDatabaseTemplates.RemoveObserver(this, "selectedObjects", IntPtr.Zero);

			return true;
		}

		private void Browse()
		{
			// Takes the first returned path; a null or empty result leaves Filename unchanged.
			Kernel.UIService.ShowOpenPanel(FilterConsts.CSV_FILTER, false, file => { if(file != null && file.Length > 0) { Filename = file[0]; } }, false, true);
		}

		/// <summary>
		/// With a filename set and no template required the result is true; with a template
		/// required on the cloud tab and nothing selected in acDatabaseTemplates it is false.
		/// </summary>
		private bool GetCanComplete()
		{
			if(string.IsNullOrEmpty(Filename))
				return false;
			if(!IsSelectedTemplate)
				return true;

			switch (SelectedTab)
			{
				case TemplateManager.CLOUDDATABASE:
					return acDatabaseTemplates.SelectedObjects != null && acDatabaseTemplates.SelectedObjects.Length > 0;
				case TemplateManager.LOCALDATABASE:
					return acLocalTemplates.SelectedObjects != null && acLocalTemplates.SelectedObjects.Length > 0;
				default:
					return false;
			}
		}

		private bool Import(string path, string group)
		{
			try
			{
				var result = new List<Connection>();
				var imported = new List<Connection>();
				string error = string.Empty;
				Connection template = null;

				if (IsSelectedTemplate)
				{
					ConnectionModel model = null;
					if (SelectedTab == TemplateManager.CLOUDDATABASE)
					{
						// Only the first selected object is used; anything that is not a
						// ConnectionModel leaves model null, so the import runs without a
						// template.
						model = acDatabaseTemplates.SelectedObjects?.Length > 0 ? acDatabaseTemplates.SelectedObjects[0] as ConnectionModel : null;
					}
					else if (SelectedTab == TemplateManager.LOCALDATABASE)
					{
						model = acLocalTemplates.SelectedObjects?.Length > 0 ? acLocalTemplates.SelectedObjects[0] as ConnectionModel : null;
					}

					if (model != null)
						template = model.Connection;
				}

				// ImportFromCsv fills imported and reports failure through its return value and
				// the error text; an empty error text falls back to the generic message.
				if (CsvImport.ImportFromCsv(path, group, template, ref error, imported))
				{
					// The batch is closed in finally so an exception from AddConnection cannot
					// leave it open; the refresh and selection also run there and select only the
					// connections AddConnection accepted.
					Kernel.DataSourceService.DataSource.BeginBatch();
					try
					{
						foreach (var currentSession in imported)
						{
							// Marks each imported connection as created from CSV before it is
							// added.
							currentSession.CreationSource = ImportCreationSource.CSV.ToString();
							if (ActionManager.AddConnection(currentSession, false, EditImportedSessions, false))
								result.Add(currentSession);
						}
					}
					finally
					{
						Kernel.DataSourceService.DataSource.EndBatch();

						UIManager.FrmMain.RefreshView(true);
						UIManager.FrmMain.SelectConnections(result.ToArray(), false);
					}
				}
				else if (!string.IsNullOrEmpty(error))
					UIManager.ShowErrorMessage(error);
				else
					UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
				
				return true;
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
				return false;
			}
		}

		private void InitializeDatabaseTemplates()
		{
			acDatabaseTemplates.Clear();
			foreach (var connection in TemplateManager.SharedTemplates)
			{
				// Shared templates are cloned before being wrapped, whereas local templates are
				// wrapped as the same objects TemplateManager holds.
				var entry = connection.Clone(true, true);
				acDatabaseTemplates.AddObject(new ConnectionModel(entry));
			}
		}

		private void InitializeLocalTemplates()
		{
			acLocalTemplates.Clear();
			foreach (var connection in TemplateManager.LocalTemplates)
			{
				var entry = connection;
				acLocalTemplates.AddObject(new ConnectionModel(entry));
			}
		}
		#endregion

		#region Actions
		
		[Action("butBrowseClick:")]
		private void butBrowseClick(NSObject sender)
		{
			Browse();
		}

		[Action("butHelpClick:")]
		private void butHelpClick(NSObject sender)
		{
			TrackingManager.OpenUrl("OpenUrl_CSVImport", TrackingManager.CampaignHelp);
		}
		#endregion
	}
}
