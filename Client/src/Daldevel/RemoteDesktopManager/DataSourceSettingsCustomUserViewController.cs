/*
 * Backs a data source settings panel that picks how custom-user password rules are set: zeroed
 * minimums, values from a stored template, or values entered by hand. A cached array of template
 * entries, led by an empty placeholder, is exposed to bindings, and setting the selected entry
 * copies that template's minimums into DataSourceSettingsModel. PasswordChanged maps the current
 * usage mode to which controls are enabled or shown, and OnBeforeOKClick stores the chosen
 * template ID in the model only when the mode is CreateDynamic. The two bool flags and the
 * selection raise key-value notifications so bound controls refresh.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsCustomUserViewController")]
    public class DataSourceSettingsCustomUserViewController : BgalvoTecSourceSettingsViewController
    {
        #region Fields

        /// <summary>
        /// Built lazily by AvailablePasswordTemplateConfigurations and then kept, so templates
        /// added to ConnectionManager.DataSourceSettings afterwards are not listed by this
        /// controller.
        /// </summary>
        private NSArray _availablePasswordTemplateConfigurations;
        private bool _enableCustomUserPasswordOptions;
        /// <summary>
        /// Once set, holds an entry from the available array, because the setter falls back to the
        /// placeholder at index 0 for anything else.
        /// </summary>
        private PasswordTemplateConfiguration _selectedPasswordTemplateConfiguration;
        private bool _showPasswordTemplateList;

        #endregion

        #region Inherited Methods

        public DataSourceSettingsCustomUserViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsCustomUserViewController(NSCoder coder) : base(coder)
        {
        }

        public DataSourceSettingsCustomUserViewController() : base(nameof(DataSourceSettingsCustomUserViewController), NSBundle.MainBundle)
        {
        }

        [Export("availablePasswordTemplateConfigurations")]
        public NSArray AvailablePasswordTemplateConfigurations
        {
            get
            {
                // Built once: entry 0 is a placeholder with id "0" and an empty name, then one
                // entry per stored template in source order; two stored templates give three
                // entries.
                if (_availablePasswordTemplateConfigurations == null)
                {
                    List<PasswordTemplateConfiguration> configs = new List<PasswordTemplateConfiguration>();

                    configs.Add(new PasswordTemplateConfiguration(0.ToString(), string.Empty));

                    foreach (PasswordConfiguration c in ConnectionManager.DataSourceSettings.PasswordConfigurationTemplates)
                    {
                        configs.Add(new PasswordTemplateConfiguration(c.ID, c.Name));
                    }

                    _availablePasswordTemplateConfigurations = NSArray.FromNSObjects(configs.ToArray());
                }

                return _availablePasswordTemplateConfigurations;

            }
        }

        [Export("enableCustomUserPasswordOptions")]
        public bool EnableCustomUserPasswordOptions
        {
            get
            {
                return _enableCustomUserPasswordOptions;
            }

            set
            {
                // The Will/DidChangeValue pair around the write is what lets bound controls see
                // the new enabled state; a bare field write would not notify observers.
                WillChangeValue("enableCustomUserPasswordOptions");
                _enableCustomUserPasswordOptions = value;
                DidChangeValue("enableCustomUserPasswordOptions");
            }
        }

        [Export("showPasswordTemplateList")]
        public bool ShowPasswordTemplateList
        {
            get
            {
                return _showPasswordTemplateList;
            }

            set
            {
                // Same notification bracket as above, so the template list's visibility binding
                // updates.
                WillChangeValue("showPasswordTemplateList");
                _showPasswordTemplateList = value;
                DidChangeValue("showPasswordTemplateList");
            }
        }

        /// <summary>
        /// Casts base.View; throws InvalidCastException if the loaded view is not a
        /// DataSourceSettingsCustomUserView.
        /// </summary>
        public new DataSourceSettingsCustomUserView View => (DataSourceSettingsCustomUserView)base.View;
        
        /// <summary>
        /// Write-only; exported so a binding can push the chosen entry into the controller.
        /// </summary>
        [Export("selectedPasswordTemplateConfiguration")]
        PasswordTemplateConfiguration SelectedPasswordTemplateConfiguration
        {
            set
            {
                WillChangeValue("selectedPasswordTemplateConfiguration");

                // Null, a value of another type, or an object not in the available array
                // (containsObject: uses isEqual:, which this class leaves as NSObject's default)
                // falls back to the placeholder at index 0.
                if (value == null || value.GetType() != typeof(PasswordTemplateConfiguration) || !AvailablePasswordTemplateConfigurations.Contains(value))
                {
                    _selectedPasswordTemplateConfiguration = _availablePasswordTemplateConfigurations.GetItem<PasswordTemplateConfiguration>(0);
                }
                else
                {
                    _selectedPasswordTemplateConfiguration = value;
                }

                // The model's minimums are copied between Will and DidChangeValue, so observers of
                // the selection see it change after the model fields already hold the new values.
                UpdateCustomUserPasswordProperties();
                
                DidChangeValue("selectedPasswordTemplateConfiguration");
            }
        }

        public override bool OnBeforeOKClick()
        {
            // A failed base validation keeps the dialog open before anything is written to the
            // model.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            
            // Only CreateDynamic keeps a template ID; any other mode clears it to an empty string.
            // If no entry was ever selected, the model's existing ID is left as it was.
            if (DataSourceSettingsModel.SelectedCustomUserPasswordTemplate.Value == (int)PasswordComplexityTemplateUsage.CreateDynamic)
            {
                if (_selectedPasswordTemplateConfiguration != null)
                {
                    DataSourceSettingsModel.CustomUserPasswordTemplateID = _selectedPasswordTemplateConfiguration.Id;
                }
            }
            else
            {
                DataSourceSettingsModel.CustomUserPasswordTemplateID = string.Empty;
            }

            return true;
        }

        #region Private Methods

        /// <summary>
        /// Parameters match a key-value observer callback; they are ignored and the current usage
        /// is read from the model instead.
        /// </summary>
        void PasswordChanged(string propertyName, NSObject value, NSDictionary change)
        {
            switch (DataSourceSettingsModel.DataSourceSettings.CustomUserPasswordTemplateUsage)
            {
                // Anonymous resets all five minimums to 0 and hides both the editable fields and
                // the template list.
                case PasswordComplexityTemplateUsage.Anonymous:
                    DataSourceSettingsModel.CustomUserPasswordMinimumLength = 0;
                    DataSourceSettingsModel.CustomUserPasswordMinimumSymbols = 0;
                    DataSourceSettingsModel.CustomUserPasswordMinimumNumeric = 0;
                    DataSourceSettingsModel.CustomUserPasswordMinimumLowercase = 0;
                    DataSourceSettingsModel.CustomUserPasswordMinimumUppercase = 0;
                    EnableCustomUserPasswordOptions = false;
                    ShowPasswordTemplateList = false;
                    break;

                // CreateDynamic shows the template list but keeps the minimum fields read-only, as
                // they are filled from the chosen template; Custom does the reverse. Any other
                // usage value leaves both flags unchanged.
                case PasswordComplexityTemplateUsage.CreateDynamic:
                    EnableCustomUserPasswordOptions = false;
                    ShowPasswordTemplateList = true;
                    break;
                case PasswordComplexityTemplateUsage.Custom:
                    EnableCustomUserPasswordOptions = true;
                    ShowPasswordTemplateList = false;
                    break;
            }
        }

        void UpdateCustomUserPasswordProperties()
        {
            // Finds the stored template whose ID equals the selected entry's Id; the placeholder
            // matches nothing unless a template has ID "0", in which case the model is left
            // untouched.
            PasswordConfiguration selectedPasswordConfig = ConnectionManager.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(c => c.ID == _selectedPasswordTemplateConfiguration.Id);

            if (selectedPasswordConfig == null)
            {
                return;
            }

            // Only the symbol minimum comes from the derived PasswordComplexity; length, digit,
            // lowercase and uppercase minimums are read straight from the template.
            PasswordComplexity complexity = selectedPasswordConfig.ToComplexity();

            if (selectedPasswordConfig != null)
            {
                // A template with an empty name is skipped, leaving the previous minimums in
                // place.
                if (selectedPasswordConfig.Name != string.Empty)
                {
                    DataSourceSettingsModel.CustomUserPasswordMinimumLength = selectedPasswordConfig.Length;
                    DataSourceSettingsModel.CustomUserPasswordMinimumSymbols = complexity.MinimumSymbolCount;
                    DataSourceSettingsModel.CustomUserPasswordMinimumNumeric = selectedPasswordConfig.DigitsMin;
                    DataSourceSettingsModel.CustomUserPasswordMinimumLowercase = selectedPasswordConfig.LowerCaseMin;
                    DataSourceSettingsModel.CustomUserPasswordMinimumUppercase = selectedPasswordConfig.UpperCaseMin;
                }
            }

        }
        #endregion

        /// <summary>
        /// NSObject wrapper so entries can sit in an NSArray and be read by bindings through the
        /// exported name key; Id is reachable from C# only.
        /// </summary>
        class PasswordTemplateConfiguration : NSObject
        {
            private string _name;
            private string _id;

            public PasswordTemplateConfiguration(string id, string name)
            {
                Id = id;
                _name = name;
            }

            public string Id
            {
                get
                {
                    return _id;

                }

                private set
                {

                    _id = value;
                }
            }

            /// <summary>
            /// Private in C#, yet the Export makes it readable through key-value coding under the
            /// key name.
            /// </summary>
            [Export("name")]
            private string Name
            {
                get
                {
                    return _name;
                }

                set
                {
                    WillChangeValue("name");
                    _name = value;
                    DidChangeValue("name");
                }
            }
        }
        #endregion
    }
}
