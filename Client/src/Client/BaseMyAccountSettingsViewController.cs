/*
 * Runs the shared flow for each provider's my-account settings page. It builds a header, an
 * optional save-location popup and a Clear button, asks the subclass for its own rows, and on OK
 * writes the values to either local or data-source user settings. LoadView chooses the save
 * location, loads the matching settings into the subclass and then builds the grid.
 * OnBeforeOKClick calls SaveDataFromControls, which stores the location through
 * SaveSettingsGeneral and routes the values through SaveSettings and ClearSettings. The
 * saveLocation field is shared by the popup binding, the subclass hooks and the save path.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Client
{
    public abstract class BaseMyAccountSettingsViewController : BaseViewController
    {
        /// <summary>
        /// Subclasses read this in SaveSettingsGeneral, and the popup binding reads and writes it
        /// through SelectedSaveLocation.
        /// </summary>
        protected MyAccountSettingsSaveLocation saveLocation;

        private NSArray availableSaveLocations;

        private ConnectionEngine engine;

        private readonly NSButton butClear = new NSButton();

        /// <summary>
        /// Created in LoadView, so SetMinimumViewHeight can only run after LoadView.
        /// </summary>
        private Daldevel.UIGrid.UIGrid grid;
        
        protected abstract MyAccountSettingsType MyAccountSettingsType { get; }

        public BaseMyAccountSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BaseMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public BaseMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
        {
        }

        public BaseMyAccountSettingsViewController(ConnectionEngine engine, string nibName, NSBundle bundle) : base(engine, nibName, bundle)
        {
        }

        protected abstract void AddAccountSpecificRowsToBox(UIBox box);
        
        protected abstract void ClearFields();

        protected abstract void ClearSettings(DataSourceUserSettings userSettings);

        protected abstract void LoadSettings(DataSourceUserSettings userSettings);

        protected abstract MyAccountSettingsSaveLocation LoadSettingsGeneral();
        
        protected abstract void SaveSettings(DataSourceUserSettings userSettings);

        protected abstract void SaveSettingsGeneral();

        /// <summary>
        /// The Clear button is shown among the dialog's own buttons. It only empties the bound
        /// fields through ClearFields; stored settings change only when OK runs
        /// SaveDataFromControls.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { butClear };

        public virtual bool SupportSaveInDatabase => true;

        // forced binding properties
        [Export("availableSaveLocations")]
        private NSArray AvailableSaveLocations
        {
            get
            {
                // Built once and cached. The Default entry's text is the Default label followed by
                // the global save location in parentheses, so it keeps the global location as it
                // was on the first read.
                if (availableSaveLocations == null)
                {
                    availableSaveLocations = UIHelper.GetEnumValues<MyAccountSettingsSaveLocation>(
                        new Dictionary<MyAccountSettingsSaveLocation, string>
                        {
                            {
                                MyAccountSettingsSaveLocation.Default,
                                BusinessResources.MyAccountSettingsSaveLocation_Default + " (" +
                                LocalizationManager.GetEnumText(DataSourceManager.UserSettings.GlobalSaveLocation) + ")"
                            }
                        });
                }
                
                return availableSaveLocations;
            }
        }

        // forced binding properties
        [Export("selectedSaveLocation")]
        private EnumValueModel SelectedSaveLocation
        {
            get
            {
                var locations = AvailableSaveLocations;
                // Scans the entries in order for the one whose value equals saveLocation and
                // returns null when none matches, which leaves the popup with no selection.
                for (nuint i = 0; i < locations.Count; i++)
                {
                    var item = locations.GetItem<EnumValueModel>(i);
                    if (item != null && (MyAccountSettingsSaveLocation)item.Value == saveLocation)
                    {
                        return item;
                    }
                }

                return null;
            }
            set
            {
                WillChangeValue("selectedSaveLocation");
                // A null selection or a value outside the enum falls back to Local instead of
                // keeping the previous location.
                saveLocation = value == null || !Enum.IsDefined(typeof(MyAccountSettingsSaveLocation), value.Value)
                    ? MyAccountSettingsSaveLocation.Local
                    : (MyAccountSettingsSaveLocation)value.Value;
                DidChangeValue("selectedSaveLocation");
            }
        }
        
        public override void LoadView()
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            var ds = engine.DataSource;

            base.LoadView();

            var headerView = new HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            var accountSettings = MyAccountSettingManager.Find(MyAccountSettingsType);
            headerView.Image = ImageResources.GetSvgLargeImage(accountSettings.SvgName, ImagePaletteType.White);
            headerView.Title = UIResources.gbMyAccountSettings + " - " + accountSettings.Text;

            View.TranslatesAutoresizingMaskIntoConstraints = false;
            View.AddSubview(headerView);
            
            headerView.AddConstraint(NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 75));
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
            });
            
            // With no data source, or one that cannot store account settings, the location is
            // forced to Local; otherwise the subclass reads its stored location.
            if (ds == null || !ds.SupportDatabaseAccountSettings)
            {
                saveLocation = MyAccountSettingsSaveLocation.Local;
            }
            else
            {
                saveLocation = LoadSettingsGeneral();
            }
            
            // Settings are fetched for the chosen location and loaded before the grid rows exist,
            // so the bindings created afterwards show the loaded values. A null result leaves the
            // subclass fields as they were.
            var userSettings = MyAccountSettingsManager.GetUserSettings(engine, saveLocation);

            if (userSettings != null)
            {
                LoadSettings(userSettings);
            }

            grid = new Daldevel.UIGrid.UIGrid(Class.Name);
            var box = grid.CreateBox();

            // The popup appears only when all of these hold: the data source supports database
            // account settings, the forced location is Default, the policy does not force local
            // settings, and the data source is an enterprise one. Otherwise saveLocation cannot be
            // changed here.
            if (ds != null && ds.SupportDatabaseAccountSettings && engine.DataSourceSettings?.ForcedMyAccountSettingsSaveLocation == MyAccountSettingsSaveLocation.Default && !PolicyManager.Policy.ForceLocalMyAccountSettings && DataSourceManager.IsEnterpriseDataSource(engine))
            {
                
                var combobox = new UIPopUpButtonCell(200);
                combobox.NativeButton.Bind("content", this, "availableSaveLocations", null);
                // The popup lists availableSaveLocations and shows each entry's text. The
                // selection round-trips through SelectedSaveLocation, which writes saveLocation.
                combobox.NativeButton.Bind("contentValues", this, "availableSaveLocations.text", null);
                combobox.NativeButton.Bind("selectedObject", this, "selectedSaveLocation", null);
                box.CreateStandardRow(new UILabelCell(UIResources.lblSaveLocation, 150), combobox);
            }

            AddAccountSpecificRowsToBox(box);
          
            grid.EmbedUnder( View, headerView);

            SetMinimumViewHeight();

            butClear.Title = UIResources.lblClear;
            butClear.BezelStyle = NSBezelStyle.Rounded;
            butClear.Bordered = true;
            butClear.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            butClear.SetButtonType(NSButtonType.MomentaryPushIn);
            butClear.Activated += ButClear_Activated;
        }

        public override bool OnBeforeOKClick()
        {
            // If the base class rejects the click, nothing is saved.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            SaveDataFromControls();

            return true;
        }
      
        public void SetEngine(ConnectionEngine engine)
        {
            this.engine = engine;
        }

        protected void SetMinimumViewHeight()
        {
            var minimumSize = grid.GetMinimumSize();

            // Adds 20 to the width and 75, the header height, to the height; a grid minimum of 400
            // by 200 gives a preferred size of 420 by 275.
            View.PreferredSize =  new CGSize(minimumSize.Width + 20, minimumSize.Height + 75);
        }
        private void ButClear_Activated(object sender, EventArgs e)
        {
            ClearFields();
        }

        private void SaveDataFromControls()
        {
            var engine = Engine;

            // Follows the same rule as LoadView: with no data source or no support for database
            // account settings, the values are saved locally.
            if (engine?.DataSource == null || !engine.DataSource.SupportDatabaseAccountSettings)
            {
                saveLocation = MyAccountSettingsSaveLocation.Local;
            }

            // The location is written into DataSourceManager.UserSettings before the branch, so
            // the SaveUserSettings calls below store it along with the values.
            SaveSettingsGeneral();
            
            // Branches on the location that MyAccountSettingsManager.GetSaveLocation returns. Each
            // branch writes the values to one store and clears them from the other, so the
            // credentials are kept in one place.
            if (MyAccountSettingsManager.GetSaveLocation(Engine, saveLocation) == MyAccountSettingsSaveLocation.Local)
            {
                // The data-source copy is emptied even when SupportSaveInDatabase is false, but it
                // is persisted only when that flag is true.
                ClearSettings(DataSourceManager.UserSettings);

                if (MyAccountSettingsManager.LocalUserSettings is not null)
                {
                    SaveSettings(MyAccountSettingsManager.LocalUserSettings);
                }

                if (SupportSaveInDatabase)
                {
                    DataSourceManager.SaveUserSettings(engine);
                }
            }
            else
            {
                if (MyAccountSettingsManager.LocalUserSettings is not null)
                {
                    ClearSettings(MyAccountSettingsManager.LocalUserSettings);
                }

                if (SupportSaveInDatabase)
                {
                    SaveSettings(DataSourceManager.UserSettings);
                    DataSourceManager.SaveUserSettings(engine);
                }
            }
        }
    }
}
