/*
 * Edits the data source's user template in a settings pane that is built in code rather than
 * loaded from a nib. LoadView captures the model's UserInfoTemplate and its CustomSecurity, lays
 * out a grid of pop-up buttons and check boxes, and pins that grid to all four edges of a new
 * BaseView. The pop-ups bind straight to key paths on DataSourceSettingsModel. Each check box
 * binds its value to a KVO-exported property on this controller, which reads and writes the
 * matching flag on CustomSecurity. Observation of UserInfoTemplate.UserType keeps
 * chkButtonsEnabled false for administrators and true for every other type. On OK, the captured
 * template is assigned back to the model.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using AppkitConstants = Client.AppkitConstants;

namespace Daldevel.RemoteDesktopManager
{
    public class DataSoureSettingsUserTemplateViewController : BgalvoTecSourceSettingsViewController
    {
        /// <summary>
        /// This is the backing field for the "chkButtonsEnabled" key. All five check boxes bind
        /// their Enabled state to that key.
        /// </summary>
        private bool chkButtonsEnabled;
        /// <summary>
        /// The five check-box properties read and write their flags through this field, which
        /// LoadView sets.
        /// </summary>
        private CustomSecurity _userSecurity;
        /// <summary>
        /// Captured in LoadView and assigned back to the model in OnBeforeOKClick.
        /// </summary>
        private UserInfoTemplate datasource;

        public DataSoureSettingsUserTemplateViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSoureSettingsUserTemplateViewController(NSCoder coder) : base(coder)
        {
		}

        public DataSoureSettingsUserTemplateViewController() : base("DataSoureSettingsUserTemplateViewController", NSBundle.MainBundle)
        {
        }
        
	    public override void LoadView()
	    {
		    datasource = DataSourceSettingsModel.UserInfoTemplate;
            _userSecurity = datasource.CustomSecurity;
		    
		    var grid = this.CreateGrid();
		    
		    // A multiplier of 1 and a constant of 0 on all four edges make the grid exactly fill
		    // this view.
		    View = new BaseView();
	        View.AddConstraints(new[]
	        {
		        NSLayoutConstraint.Create(grid, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(grid, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
		        NSLayoutConstraint.Create(grid, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
		        NSLayoutConstraint.Create(grid, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
	        });
            
	        View.AddSubview(grid);

	        // NSKeyValueObservingOptions.Initial makes UserInfoTemplateObserver run once
	        // immediately, so the check boxes start out with the correct enabled state before the
	        // user type changes.
	        ObservingHandler.StartObserving(DataSourceSettingsModel, "UserInfoTemplate.UserType", NSKeyValueObservingOptions.Initial, UserInfoTemplateObserver);
        }

	    public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

	        // The template is null only if LoadView never captured one. In that case a new default
	        // template is stored in its place.
	        if (datasource == null)
	        {
		        datasource = new UserInfoTemplate();
	        }
	        
	        DataSourceSettingsModel.UserInfoTemplate = datasource;

            return true;
        }
		
		private NSView CreateGrid()
		{
			// This options object is shared by every check box. It inverts HasSecurityRights
			// through the negate transformer, so a value of true yields false for the
			// "EnabledOrNot" binding.
			var dict = new AppKit.NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };
			var grid = new UIGrid.UIGrid("DGeneral");
			
            UIBox generalBox = grid.CreateBox(null);
            
            // The six rows are created in display order. Later, the drag-and-drop and import boxes
            // share one row, and the asset and export boxes share another.
            UIRow offlineModeRow = generalBox.CreateRow(32f);
            UIRow userTypeRow = generalBox.CreateRow(32f);
            UIRow userLicenceTypeRow = generalBox.CreateRow(32f);
            UIRow chkAllowDndRow = generalBox.CreateRow(32f);
            UIRow chkAssetRow = generalBox.CreateRow(32f);
            UIRow chkActivityLogsMessageRow = generalBox.CreateRow(32f);
            
            var offlineModeLabel = new UILabelCell(UIResources.lblOfflineMode, 200f, true);
            offlineModeRow.AddCell(offlineModeLabel);
            
            var cbOfflineMode = new UIPopUpButtonCell(200f);
            cbOfflineMode.NativeButton.Bind("ContentValues", DataSourceSettingsModel, "AvailableOfflineModes", null);
			cbOfflineMode.NativeButton.Bind("SelectedValue", DataSourceSettingsModel, "SelectedOfflineMode", null);
            cbOfflineMode.NativeButton.Bind("SelectedIndex", DataSourceSettingsModel, "SelectedOfflineModeIndex", null);
            offlineModeRow.AddCell(cbOfflineMode);
            
            var userTypeLabel = new UILabelCell(UIResources.lblUserType, 200f, true);
            userTypeRow.AddCell(userTypeLabel);
            
            var userTypeCombo = new UIPopUpButtonCell(200f);
            userTypeCombo.NativeButton.Bind("ContentValues", DataSourceSettingsModel, "AvailableUserTypes", null);
            userTypeCombo.NativeButton.Bind("SelectedValue", DataSourceSettingsModel, "SelectedUserType", null);
            // SelectedIndex is bound to the same key path that LoadView observes. Choosing a user
            // type therefore runs UserInfoTemplateObserver and turns the check boxes on or off.
            userTypeCombo.NativeButton.Bind("SelectedIndex", DataSourceSettingsModel, "UserInfoTemplate.UserType", null);
            userTypeRow.AddCell(userTypeCombo);
            
            var userLicenceTypeLabel = new UILabelCell(UIResources.lblUserLicenceType, 200f, true);
            userLicenceTypeRow.AddCell(userLicenceTypeLabel);
            
            var userLicenceTypeCombo = new UIPopUpButtonCell(200f);
            userLicenceTypeCombo.NativeButton.Bind("ContentValues", DataSourceSettingsModel, "AvailableLicenceTypes", null);
            userLicenceTypeCombo.NativeButton.Bind("SelectedValue", DataSourceSettingsModel, "SelectedLicenceType", null);
            userLicenceTypeCombo.NativeButton.Bind("SelectedIndex", DataSourceSettingsModel, "SelectedLicenceTypeIndex", null);
            userLicenceTypeRow.AddCell(userLicenceTypeCombo);
                        
            var chkDragAndDrop = new UICheckBoxCell(UIResources.lblAllowDragAndDrop, 200f);
            // Bindings name the exported KVO keys, not the C# property names. For example,
            // "allowDragAndDrop" resolves to the DnD property.
            chkDragAndDrop.NativeButton.Bind("Value", this, "allowDragAndDrop", null);
            chkDragAndDrop.NativeButton.Bind("Enabled", this, "chkButtonsEnabled", null);
            chkDragAndDrop.NativeButton.Bind("EnabledOrNot", DataSourceSettingsModel, "HasSecurityRights", dict);
            chkAllowDndRow.AddCell(chkDragAndDrop);

            var chkImport = new UICheckBoxCell(UIResources.lblImport, 200f);
            chkImport.NativeButton.Bind("Value", this, "canImport", null);
            chkImport.NativeButton.Bind("Enabled", this, "chkButtonsEnabled", null);
            chkImport.NativeButton.Bind("EnabledOrNot", DataSourceSettingsModel, "HasSecurityRights", dict);
            chkAllowDndRow.AddCell(chkImport);

            var chkAsset = new UICheckBoxCell(UIResources.lblAsset, 200f);
            chkAsset.NativeButton.Bind("Value", this, "canViewInformation", null);
            chkAsset.NativeButton.Bind("Enabled", this, "chkButtonsEnabled", null);
            chkAsset.NativeButton.Bind("EnabledOrNot", DataSourceSettingsModel, "HasSecurityRights", dict);
            chkAssetRow.AddCell(chkAsset);

            var chkExport = new UICheckBoxCell(UIResources.lblExport);
            chkExport.NativeButton.Bind("Value", this, "canExport", null);
            chkExport.NativeButton.Bind("Enabled", this, "chkButtonsEnabled", null);
            chkExport.NativeButton.Bind("EnabledOrNot", DataSourceSettingsModel, "HasSecurityRights", dict);
            chkAssetRow.AddCell(chkExport);
            
            var chkAudit = new UICheckBoxCell(UIResources.lblActivityLogsMessage, 200f);
            chkAudit.NativeButton.Bind("Value", this, "canViewGlobalLogs", null);
            chkAudit.NativeButton.Bind("Enabled", this, "chkButtonsEnabled", null);
            chkAudit.NativeButton.Bind("EnabledOrNot", DataSourceSettingsModel, "HasSecurityRights", dict);
            chkActivityLogsMessageRow.AddCell(chkAudit);
			
            return grid.GetView();
		}
        
        /// <summary>
        /// Each of these properties forwards to one CustomSecurity flag. Will/DidChangeValue
        /// surround the write so that bound controls see changes made through the setter.
        /// </summary>
        [Export("allowDragAndDrop")]
        private bool DnD
        {
            get => _userSecurity.AllowDragAndDrop;
            set
            {
                WillChangeValue("allowDragAndDrop");
                _userSecurity.AllowDragAndDrop = value;
                DidChangeValue("allowDragAndDrop");
            }
        }

        [Export("canExport")]
        private bool Export
        {
            get => _userSecurity.CanExport;
            set
            {
                WillChangeValue("canExport");
                _userSecurity.CanExport = value;
                DidChangeValue("canExport");
            }
        }

        [Export("canImport")]
        private bool Import
        {
            get => _userSecurity.CanImport;
            set
            {
                WillChangeValue("canImport");
                _userSecurity.CanImport = value;
                DidChangeValue("canImport");
            }
        }

        [Export("canViewGlobalLogs")]
        private bool Audit
        {
            get => _userSecurity.CanViewGlobalLogs;
            set
            {
                WillChangeValue("canViewGlobalLogs");
                _userSecurity.CanViewGlobalLogs = value;
                DidChangeValue("canViewGlobalLogs");
            }
        }

        /// <summary>
        /// The key "canViewInformation" maps onto the plural CustomSecurity.CanViewInformations.
        /// </summary>
        [Export("canViewInformation")]
        private bool Assets
        {
            get => _userSecurity.CanViewInformations;
            set
            {
                WillChangeValue("canViewInformation");
                _userSecurity.CanViewInformations = value;
                DidChangeValue("canViewInformation");
            }
        }
        
        /// <summary>
        /// Writes must go through this property and not the field, because only the property
        /// notifies the Enabled bindings of all five check boxes.
        /// </summary>
        [Export("chkButtonsEnabled")]
        private bool chkButtonsEnabled_KVO_Setter
        {
            get => chkButtonsEnabled;
            set
            {
                WillChangeValue("chkButtonsEnabled");
                this.chkButtonsEnabled = value;
                DidChangeValue("chkButtonsEnabled");
            }
        }

        private void UserInfoTemplateObserver()
        {
			// For example, a UserType of Administrator sets chkButtonsEnabled to false and greys
			// out all five check boxes, and any other user type enables them.
			if (DataSourceSettingsModel.UserInfoTemplate.UserType == UserType.Administrator)
			{
				this.chkButtonsEnabled_KVO_Setter = false;
			}
			else
			{
				this.chkButtonsEnabled_KVO_Setter = true;
			}
        }
    }
}
