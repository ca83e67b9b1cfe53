/*
 * Shows one CSV import mapping as a row loaded from a nib and pinned to fill this view. The row
 * exposes key-value coding properties: the list of import properties, the chosen import property
 * and the selected mapping field. Writes to these go straight into the shared Mapping object. The
 * Delete action raises OnDelete with the row itself so its owner can remove it.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Data.RemoteDesktop;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ImportGenericCsvMappingsView")]
	public class ImportGenericCsvMappingsView : BaseView
	{
		#region Constructors

		public ImportGenericCsvMappingsView(IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ImportGenericCsvMappingsView(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Mapping and MappingList are set only here, and only this constructor loads the nib, so
		/// the Mapping-based properties need this constructor.
		/// </summary>
		public ImportGenericCsvMappingsView(Managers.CsvImportManager.CsvImportMapping mapping, string[] mappingList)
		{
			Mapping = mapping;
			MappingList = mappingList;
			Initialize ();
		}

		#endregion

		#region Events
        
		public delegate void DeleteEventHandler(ImportGenericCsvMappingsView view);
		/// <summary>
		/// Receives the row being deleted, so one handler can serve many rows.
		/// </summary>
		public event DeleteEventHandler OnDelete;
        
		#endregion

		#region Properties

		NSArray availableImportProperties;
        
		/// <summary>
		/// These constraints are settable from outside; nothing in this class reads them.
		/// </summary>
		public NSLayoutConstraint BottomConstraint { get; set; }
        
		public NSLayoutConstraint LeftConstraint { get; set; }

		public Managers.CsvImportManager.CsvImportMapping Mapping { get; private set; }
        
		[Export("mappingList")]
		public string[] MappingList { get; private set; }
        
		public NSLayoutConstraint RightConstraint { get; set; }
        
		public NSLayoutConstraint TopConstraint { get; set; }
        
		[Export ("availableImportProperties")]
		NSArray AvailableImportProperties => availableImportProperties ?? (availableImportProperties = UIHelper.GetEnumValues<ImportProperty>(null));

		[Export ("importProp")]
		Client.Scaffolds.EnumValueModel ImportProp {
			set {
				// The Will/Did change calls bracket the write so key-value observers see a
				// consistent change.
				WillChangeValue(A.Strings.Get(161240));

				// A null model or a value matching no ImportProperty member stores 0, so an
				// out-of-range pick never reaches Mapping.
				if (value == null || !Enum.IsDefined(typeof(ImportProperty), value.Value))
				{
					Mapping.ImportProperty = 0;
				}
				else
				{
					Mapping.ImportProperty = (ImportProperty)value.Value;
				}

				DidChangeValue(A.Strings.Get(161240));
			}
		}

		[Export ("selectedMapping")]
		string SelectedMapping {
			get {
				return Mapping.MappingField;
			}
			set {
				WillChangeValue (A.Strings.Get(161261));
					
				Mapping.MappingField = value;
				
				DidChangeValue (A.Strings.Get(161261));
			}
		}
        
		#endregion

		#region Methods

		void Initialize()
		{
			base.Initialize ();
			
			// Loading with this view as owner connects the topView outlet that the next lines use.
			NSBundle.MainBundle.LoadNibNamed (A.Strings.Get(161292), this, out NSArray topLevelObjects);
			
			// Autoresizing translation is turned off on both views so only the four constraints
			// below govern layout.
			topView.TranslatesAutoresizingMaskIntoConstraints = false;
			AddSubview(topView);
			TranslatesAutoresizingMaskIntoConstraints = false;
			
			// Each constraint has multiplier 1 and constant 0, which makes topView fill this view
			// edge to edge.
			AddConstraints(new []
			{
				NSLayoutConstraint.Create(topView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(topView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(topView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(topView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
			});
		}

		#endregion
        
		#region NSView

		[Action("Delete:")]
		void OnDeleteView(NSObject sender)
		{
			// With no subscribers, the delete action does nothing.
			OnDelete?.Invoke(this);
		}

		#endregion

		#region Outlets

		[Outlet]
		NSView topView { get; set; }
		
		#endregion

		#region NSObject

		void ReleaseDesignerOutlets()
		{
			// The null check makes repeated release calls harmless.
			if (topView != null)
			{
				topView.Dispose ();
				topView = null;
			}
		}
		#endregion
		
		bool IsSelectedImportProperty(Client.Scaffolds.EnumValueModel model)
		{
			// This is true only for the model whose integer value equals the mapping's current
			// ImportProperty.
			return model.Value == (int)Mapping.ImportProperty;
		}
	}
}
