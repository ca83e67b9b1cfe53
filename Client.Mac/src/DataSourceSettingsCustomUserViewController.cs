/*
 * Backs the custom user password part of the data source settings, where the user picks no rules,
 * a stored password template, or custom minimums. AwakeFromNib reads the saved template usage,
 * sets the two flags that bindings use to enable the custom fields and show the template list,
 * restores the saved template, and then observes the usage key so later changes update those
 * flags. Picking a template through the bound selection copies its minimums into the settings
 * model. On OK the chosen template Id is saved only for the specific template usage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(DataSourceSettingsCustomUserViewController))]
    public partial class DataSourceSettingsCustomUserViewController : BgalvoTecSourceSettingsViewController
    {
        /// <summary>
        /// Built on first read and then cached, so templates added later do not appear. A
        /// placeholder with Id "0" and an empty name comes first, followed by one entry per stored
        /// template in stored order. Index 0 is what the selection falls back to.
        /// </summary>
        [Export("availablePasswordTemplateConfigurations")]
        public NSArray AvailablePasswordTemplateConfigurations
        {
            get
            {
                if (_availablePasswordTemplateConfigurations == null)
                {
                    var tempArray = new List<PasswordConfigurationModel>();
                    tempArray.Add(new PasswordConfigurationModel(0.ToString(), string.Empty));
                    foreach (var item in ConnectionManager.DataSourceSettings.PasswordConfigurationTemplates)
                    {
                        tempArray.Add(new PasswordConfigurationModel(item.ID, item.Name));
                    }
                    _availablePasswordTemplateConfigurations = NSArray.FromNSObjects(tempArray.ToArray());
                }
                return _availablePasswordTemplateConfigurations;
            }
        }

        NSArray _availablePasswordTemplateConfigurations;

        /// <summary>
        /// True only for the Custom usage. Both flag setters wrap the assignment in
        /// WillChangeValue/DidChangeValue so bindings on the exported key are notified.
        /// </summary>
        [Export("enableCustomUserPasswordOptions")]
        public bool EnableCustomUserPasswordOptions
        {
            get { return _enableCustomUserPasswordOptions; }
            set
            {
                this.WillChangeValue(nameof(EnableCustomUserPasswordOptions));
                _enableCustomUserPasswordOptions = value;
                this.DidChangeValue(nameof(EnableCustomUserPasswordOptions));
            }
        }

        /// <summary>
        /// Set true for the SpecificTemplate usage and false by the observer for the other usages.
        /// </summary>
        [Export("showPasswordTemplateList")]
        public bool ShowPasswordTemplateList
        {
            get { return _showPasswordTemplateList; }
            set
            {
                this.WillChangeValue(nameof(ShowPasswordTemplateList));
                _showPasswordTemplateList = value;
                this.DidChangeValue(nameof(ShowPasswordTemplateList));
            }
        }

        /// <summary>
        /// The bound selection of the template list. When nothing is selected yet, the getter first
        /// selects the placeholder through the setter, which also runs the template copy. It then
        /// returns the cached entry whose Id matches, or null if none does.
        /// </summary>
        [Export("selectedPasswordTemplateConfiguration")]
        private PasswordConfigurationModel SelectedPasswordTemplateConfiguration
        {
            get
            {
                var availableTemplates = this.AvailablePasswordTemplateConfigurations.ToManagedArray<PasswordConfigurationModel>();
                if (_selectedPasswordTemplateConfiguration == null)
                {
                    SelectedPasswordTemplateConfiguration = AvailablePasswordTemplateConfigurations.GetItem<PasswordConfigurationModel>(0);
                }
                return availableTemplates.FirstOrDefault(entry => entry.Id == _selectedPasswordTemplateConfiguration.Id);
            }

            set
            {
                this.WillChangeValue(nameof(SelectedPasswordTemplateConfiguration));
                // A value that is null, of another type, or not an object of the cached array is
                // replaced by the placeholder at index 0.
                if (value == null || value.GetType() != typeof(PasswordConfigurationModel) || !AvailablePasswordTemplateConfigurations.Contains(value))
                {
                    _selectedPasswordTemplateConfiguration = AvailablePasswordTemplateConfigurations.GetItem<PasswordConfigurationModel>(0);
                }
                else
                {
                    _selectedPasswordTemplateConfiguration = value;
                }
                UpdateCurrentPasswordWithTemplateValues();
                this.DidChangeValue(nameof(SelectedPasswordTemplateConfiguration));
            }
        }

        /// <summary>
        /// Finds the stored template with the selected Id and copies its length and its digit,
        /// lowercase and uppercase minimums into the settings model. The symbol minimum comes from
        /// its computed complexity instead. If no stored template has that Id, or its name is
        /// empty, the model is left unchanged.
        /// </summary>
        void UpdateCurrentPasswordWithTemplateValues()
        {
            var pwConf = ConnectionManager.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(entry => entry.ID == _selectedPasswordTemplateConfiguration.Id);
            if (pwConf == null) return;

            var complexity = pwConf.ToComplexity();
            if (pwConf != null)
            {
                if (pwConf.Name != string.Empty)
                {
                    this.DataSourceSettingsModel.CustomUserPasswordMinimumLength = pwConf.Length;
                    this.DataSourceSettingsModel.CustomUserPasswordMinimumSymbols = complexity.MinimumSymbolCount;
                    this.DataSourceSettingsModel.CustomUserPasswordMinimumNumeric = pwConf.DigitsMin;
                    this.DataSourceSettingsModel.CustomUserPasswordMinimumLowercase = pwConf.LowerCaseMin;
                    this.DataSourceSettingsModel.CustomUserPasswordMinimumUppercase = pwConf.UpperCaseMin;
                }
            }
        }

        private bool _enableCustomUserPasswordOptions = false;
        /// <summary>
        /// Null until the first selection. AwakeFromNib may assign it directly, which skips both
        /// the change notification and the template copy.
        /// </summary>
        private PasswordConfigurationModel _selectedPasswordTemplateConfiguration;
        private bool _showPasswordTemplateList = false;

        #region Constructors

        // Called when created from unmanaged code
        public DataSourceSettingsCustomUserViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DataSourceSettingsCustomUserViewController(NSCoder coder) : base(coder)
        {
        }


        public DataSourceSettingsCustomUserViewController() : base("DataSourceSettingsCustomUserViewController", NSBundle.MainBundle)
        {
        }

        public new DataSourceSettingsCustomUserView View
        {
            get { return (DataSourceSettingsCustomUserView)base.View; }
        }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The stored usage is cast to the enum. A value outside its three members matches no
            // case and leaves both flags at false.
            switch ((PasswordComplexityTemplateUsage)this.DataSourceSettingsModel.DataSourceSettings.CustomUserPasswordTemplateUsage)
            {
                case PasswordComplexityTemplateUsage.None:
                    EnableCustomUserPasswordOptions = false;
                    break;
                case PasswordComplexityTemplateUsage.SpecificTemplate:
                    EnableCustomUserPasswordOptions = false;
                    ShowPasswordTemplateList = true;
                    // Assigning the field rather than the property means opening the dialog does
                    // not copy the template's values over the saved minimums. If the saved Id is
                    // not in the list, the field stays null and the getter later falls back to the
                    // placeholder.
                    _selectedPasswordTemplateConfiguration = AvailablePasswordTemplateConfigurations.ToManagedArray<PasswordConfigurationModel>().FirstOrDefault(entry => entry.Id == this.DataSourceSettingsModel.CustomUserPasswordTemplateID);
                    break;
                case PasswordComplexityTemplateUsage.Custom:
                    EnableCustomUserPasswordOptions = true;
                    break;
            }

            // From here on, every change of the usage key on the model runs the handler below.
            this.ObservingHandler.StartObserving(this.DataSourceSettingsModel, nameof(DataSourceSettings.CustomUserPasswordTemplateUsage), NSKeyValueObservingOptions.New, ObserveValueEventHandler);
        }

        /// <summary>
        /// Stops if the base check fails. With the SpecificTemplate usage, the Id of the current
        /// selection is saved; reading the selection picks the placeholder if none was made. Any
        /// other usage saves an empty Id.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick()) return false;

            if (this.DataSourceSettingsModel.SelectedCustomUserPasswordTemplate.Value == (int)PasswordComplexityTemplateUsage.SpecificTemplate)
            {
                this.DataSourceSettingsModel.CustomUserPasswordTemplateID = SelectedPasswordTemplateConfiguration.Id;
            }
            else
            {
                this.DataSourceSettingsModel.CustomUserPasswordTemplateID = string.Empty;
            }
            return true;
        }

        /// <summary>
        /// Ignores its arguments and reads the usage from the model's settings. None zeroes all
        /// five minimums and hides both controls. SpecificTemplate shows the list and Custom
        /// enables the editable minimums; neither of these resets the minimums, so earlier values
        /// stay until edited or replaced by a template.
        /// </summary>
        void ObserveValueEventHandler(string keyPath, NSObject ofObject, NSDictionary change)
        {
            switch ((PasswordComplexityTemplateUsage)this.DataSourceSettingsModel.DataSourceSettings.CustomUserPasswordTemplateUsage)
            {
                case PasswordComplexityTemplateUsage.None:
                    this.DataSourceSettingsModel.CustomUserPasswordMinimumLength = 0;
                    this.DataSourceSettingsModel.CustomUserPasswordMinimumSymbols = 0;
                    this.DataSourceSettingsModel.CustomUserPasswordMinimumNumeric = 0;
                    this.DataSourceSettingsModel.CustomUserPasswordMinimumLowercase = 0;
                    this.DataSourceSettingsModel.CustomUserPasswordMinimumUppercase = 0;
                    EnableCustomUserPasswordOptions = false;
                    ShowPasswordTemplateList = false;
                    break;
                case PasswordComplexityTemplateUsage.SpecificTemplate:
                    EnableCustomUserPasswordOptions = false;
                    ShowPasswordTemplateList = true;
                    break;
                case PasswordComplexityTemplateUsage.Custom:
                    EnableCustomUserPasswordOptions = true;
                    ShowPasswordTemplateList = false;
                    break;
            }
        }

        /// <summary>
        /// A list entry for a template. Id is matched against stored templates and the saved Id,
        /// and name is exported so the list can display it.
        /// </summary>
        class PasswordConfigurationModel : NSObject
        {
            public string Id { get; private set; }
            [Export("name")]
            private string Name { get { return _name; } set { this.WillChangeValue("name"); _name = value; this.DidChangeValue("name"); } }
            private string _name;

            public PasswordConfigurationModel(string localizedKeyname, string name)
            {
                Id = localizedKeyname;
                _name = name;
            }
        }
    }
}
