/*
 * Edits the password rules for custom user passwords on the current data source, as a view loaded
 * from a GTK builder definition. The constructor fills the combo boxes and constraint widgets from
 * the data source's edit settings. SetControlStates then works out visibility and sensitivity from
 * the selected complexity mode and refreshes the constraint widgets for that mode. The three
 * Current* properties read the value stored in column 1 of each combo box's active row. Save
 * writes those values, plus the per-rule minimums, back into a DataSourceSettings object. The
 * widget fields can only be used after Autoconnect has bound them in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using TD;
using UI = Gtk.Builder.ObjectAttribute;
using Utils = Daldevel.RemoteDesktopManager.Utils;

namespace Client.Views.SystemSettings.GeneralSystemSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class CustomUserSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Model column that holds each row's underlying value; in the template list, column 0
        /// holds the display name, because LoadPasswordTemplates appends (Name, configuration)
        /// pairs.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Builder widgets

        /// <summary>
        /// Holds the five checkbox and spin button pairs; SetControlStates makes it sensitive only
        /// in CustomUser mode.
        /// </summary>
        [UI] private readonly Grid gridConstraints = default!;
        /// <summary>
        /// Each checkbox gates the spin button next to it: an unchecked box disables that spin
        /// button and makes Save store 0 for that rule.
        /// </summary>
        [UI] private readonly CheckButton chkMinimumLength = default!;
        [UI] private readonly CheckButton chkMinimumLowercaseCharacters = default!;
        [UI] private readonly CheckButton chkMinimumUppercaseCharacters = default!;
        [UI] private readonly CheckButton chkMinimumNumericCharacters = default!;
        [UI] private readonly CheckButton chkMinimumSymbols = default!;
        [UI] private readonly SpinButton sbMinimumLength = default!;
        [UI] private readonly SpinButton sbMinimumLowercase = default!;
        [UI] private readonly SpinButton sbMinimumUppercase = default!;
        [UI] private readonly SpinButton sbMinimumNumeric = default!;
        [UI] private readonly SpinButton sbMinimumSymbol = default!;

        /// <summary>
        /// Selects the complexity mode, which decides the fields Save writes and the values
        /// LoadCustomUserPasswordComplexity shows.
        /// </summary>
        [UI] private readonly ComboBox cbComplexity = default!;
        /// <summary>
        /// Rows are (name, PasswordConfiguration) pairs built by LoadPasswordTemplates;
        /// SetControlStates shows this combo only in Template mode.
        /// </summary>
        [UI] private readonly ComboBox cbComplexityList = default!;
        [UI] private readonly ComboBox cbCustomUserPasswordPwnedUsage = default!;

        #endregion Builder widgets

        #region Properties

        /// <summary>
        /// Falls back to Default when no row is active, so Save and SetControlStates still get a
        /// usable mode.
        /// </summary>
        private PasswordComplexityTemplateUsage CurrentComplexity
        {
            get
            {
                if (cbComplexity.GetActiveIter(out var currentSelectedIter))
                {
                    return (PasswordComplexityTemplateUsage) cbComplexity.Model.GetValue(currentSelectedIter, COMBOBOX_COLUMN_VALUE);
                }

                return PasswordComplexityTemplateUsage.Default;
            }
        }

        /// <summary>
        /// Null when no row is active or the stored value is not a PasswordConfiguration; in that
        /// case Save stores an empty template ID.
        /// </summary>
        private PasswordConfiguration? CurrentComplexityList
        {
            get
            {
                if (cbComplexityList.GetActiveIter(out var currentSelectedIter))
                {
                    return cbComplexityList.Model.GetValue(currentSelectedIter, COMBOBOX_COLUMN_VALUE) as PasswordConfiguration;
                }

                return null;
            }
        }
        
        /// <summary>
        /// Falls back to Enabled, not Default, when no row is active.
        /// </summary>
        private PasswordPwnedUsage CurrentCustomUserPasswordPwnedUsage
        {
            get
            {
                if (cbCustomUserPasswordPwnedUsage.GetActiveIter(out var currentSelectedIter))
                {
                    return (PasswordPwnedUsage)cbCustomUserPasswordPwnedUsage.Model.GetValue(currentSelectedIter, COMBOBOX_COLUMN_VALUE);
                }

                return PasswordPwnedUsage.Enabled;
            }
        }

        #endregion Properties

        #region Constructor

        public CustomUserSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        /// <summary>
        /// Autoconnect must run first, because every [UI] field stays null until the builder binds
        /// it. LoadSettings must run before SetControlStates, because SetControlStates reads the
        /// combo selections that LoadSettings makes.
        /// </summary>
        private CustomUserSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(CustomUserSystemSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.LoadSettings(Engine.DataSource);
            this.SetControlStates();
        }

        #endregion Constructor
        
        #region Methods

        /// <summary>
        /// Always returns true. Only the CustomUser and UseCheckupReport modes can store non-zero
        /// minimums. A mode with no case here leaves the template ID and minimums already in
        /// dataSourceSettings unchanged.
        /// </summary>
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.CustomUserPasswordPwnedUsage = CurrentCustomUserPasswordPwnedUsage;
            dataSourceSettings.CustomUserPasswordTemplateUsage = CurrentComplexity;
            switch (CurrentComplexity)
            {
                case PasswordComplexityTemplateUsage.Default:
                    dataSourceSettings.CustomUserPasswordTemplateID = string.Empty;
                    dataSourceSettings.CustomUserPasswordMinimumLength = 0;
                    dataSourceSettings.CustomUserPasswordMinimumLowercase = 0;
                    dataSourceSettings.CustomUserPasswordMinimumUppercase = 0;
                    dataSourceSettings.CustomUserPasswordMinimumNumeric = 0;
                    dataSourceSettings.CustomUserPasswordMinimumSymbols = 0;
                    break;
                case PasswordComplexityTemplateUsage.Template:
                    // Stores the ID of the selected template, or an empty ID when none is
                    // selected; the minimums are zeroed because the template supplies them.
                    dataSourceSettings.CustomUserPasswordTemplateID = CurrentComplexityList != null ? CurrentComplexityList.ID : string.Empty;
                    dataSourceSettings.CustomUserPasswordMinimumLength = 0;
                    dataSourceSettings.CustomUserPasswordMinimumLowercase = 0;
                    dataSourceSettings.CustomUserPasswordMinimumUppercase = 0;
                    dataSourceSettings.CustomUserPasswordMinimumNumeric = 0;
                    dataSourceSettings.CustomUserPasswordMinimumSymbols = 0;
                    break;
                case PasswordComplexityTemplateUsage.CustomUser:
                    dataSourceSettings.CustomUserPasswordTemplateID = string.Empty;
                    // The spin value is a double and the cast truncates it. An unchecked box
                    // stores 0 whatever the spin shows: an unchecked length with 12 displayed
                    // saves 0.
                    dataSourceSettings.CustomUserPasswordMinimumLength = chkMinimumLength.Active ? (int)this.sbMinimumLength.Value : 0;
                    dataSourceSettings.CustomUserPasswordMinimumLowercase = chkMinimumLowercaseCharacters.Active ? (int)this.sbMinimumLowercase.Value : 0;
                    dataSourceSettings.CustomUserPasswordMinimumUppercase = chkMinimumUppercaseCharacters.Active ? (int)this.sbMinimumUppercase.Value : 0;
                    dataSourceSettings.CustomUserPasswordMinimumNumeric = chkMinimumNumericCharacters.Active ? (int)this.sbMinimumNumeric.Value : 0;
                    dataSourceSettings.CustomUserPasswordMinimumSymbols = chkMinimumSymbols.Active ? (int)this.sbMinimumSymbol.Value : 0;
                    break;
                case PasswordComplexityTemplateUsage.UseCheckupReport:
                    dataSourceSettings.CustomUserPasswordTemplateID = string.Empty;
                    // Fixed minimums, the same 8/1/1/1/1 that LoadCustomUserPasswordComplexity
                    // displays for this mode.
                    dataSourceSettings.CustomUserPasswordMinimumLength = 8;
                    dataSourceSettings.CustomUserPasswordMinimumLowercase = 1;
                    dataSourceSettings.CustomUserPasswordMinimumUppercase = 1;
                    dataSourceSettings.CustomUserPasswordMinimumNumeric = 1;
                    dataSourceSettings.CustomUserPasswordMinimumSymbols = 1;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Shows in the constraint widgets the rules implied by the selected mode. CustomUser has
        /// no case, so whatever the user or LoadSettings put there is kept.
        /// </summary>
        private void LoadCustomUserPasswordComplexity()
        {
            var complexityUsage = this.CurrentComplexity;
            switch (complexityUsage)
            {
                case PasswordComplexityTemplateUsage.Default:
                    chkMinimumLength.Active = false;
                    chkMinimumLowercaseCharacters.Active = false;
                    chkMinimumUppercaseCharacters.Active = false;
                    chkMinimumNumericCharacters.Active = false;
                    chkMinimumSymbols.Active = false;
                    this.sbMinimumLength.Value = 0;
                    this.sbMinimumLowercase.Value = 0;
                    this.sbMinimumUppercase.Value = 0;
                    this.sbMinimumNumeric.Value = 0;
                    this.sbMinimumSymbol.Value = 0;
                    break;
                case PasswordComplexityTemplateUsage.Template:
                    var passwordConfig = this.CurrentComplexityList;
                    if (passwordConfig == null)
                    {
                        chkMinimumLength.Active = false;
                        chkMinimumLowercaseCharacters.Active = false;
                        chkMinimumUppercaseCharacters.Active = false;
                        chkMinimumNumericCharacters.Active = false;
                        chkMinimumSymbols.Active = false;
                        this.sbMinimumLength.Value = 0;
                        this.sbMinimumLowercase.Value = 0;
                        this.sbMinimumUppercase.Value = 0;
                        this.sbMinimumNumeric.Value = 0;
                        this.sbMinimumSymbol.Value = 0;
                    }
                    else
                    {
                        // The symbol minimum comes from the converted complexity, while the other
                        // four are read directly from the configuration. Each checkbox is ticked
                        // only when its minimum is above 0.
                        var complexity = passwordConfig.ToComplexity();
                        chkMinimumLength.Active = passwordConfig.Length > 0;
                        this.sbMinimumLength.Value = passwordConfig.Length;
                        chkMinimumLowercaseCharacters.Active = passwordConfig.LowerCaseMin > 0;
                        this.sbMinimumLowercase.Value = passwordConfig.LowerCaseMin;
                        chkMinimumUppercaseCharacters.Active = passwordConfig.UpperCaseMin > 0;
                        this.sbMinimumUppercase.Value = passwordConfig.UpperCaseMin;
                        chkMinimumNumericCharacters.Active = passwordConfig.DigitsMin > 0;
                        this.sbMinimumNumeric.Value = passwordConfig.DigitsMin;
                        chkMinimumSymbols.Active = complexity.MinimumSymbolCount > 0;
                        this.sbMinimumSymbol.Value = complexity.MinimumSymbolCount;
                    }
                    break;
                case PasswordComplexityTemplateUsage.UseCheckupReport:
                    chkMinimumLength.Active = true;
                    chkMinimumLowercaseCharacters.Active = true;
                    chkMinimumUppercaseCharacters.Active = true;
                    chkMinimumNumericCharacters.Active = true;
                    chkMinimumSymbols.Active = true;
                    this.sbMinimumLength.Value = 8;
                    this.sbMinimumLowercase.Value = 1;
                    this.sbMinimumUppercase.Value = 1;
                    this.sbMinimumNumeric.Value = 1;
                    this.sbMinimumSymbol.Value = 1;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the template list sorted by name: templates named Strong and Basic appear as
        /// Basic, then Strong. Does nothing if the model is not a ListStore. Clearing first stops a
        /// repeated call from duplicating rows.
        /// </summary>
        private void LoadPasswordTemplates(DataSourceSettings dataSourceSettings)
        {

            var model = this.cbComplexityList.Model as ListStore;
            if (model == null)
            {
                return;
            }

            model.Clear();
            var passwordTemplates = new List<PasswordConfiguration>();
            passwordTemplates.AddRange(dataSourceSettings.PasswordConfigurationTemplates);
            foreach (var value in passwordTemplates.OrderBy(o => o.Name))
            {
                model.AppendValues(value.Name, value);
            }
        }

        /// <summary>
        /// Templates are loaded before the Template case searches the list, because that search
        /// walks the rows already in the model.
        /// </summary>
        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings settings = dataSource.GetEditDataSourceSettings();
            this.LoadPasswordTemplates(settings);
            // The predicate picks the stored mode as the active row.
            this.cbComplexity.PopulateLocalized(x => x == settings.CustomUserPasswordTemplateUsage, new[] { PasswordComplexityTemplateUsage.Inherited, PasswordComplexityTemplateUsage.Disabled, PasswordComplexityTemplateUsage.Enabled });
            cbCustomUserPasswordPwnedUsage.PopulateLocalized(x => x == settings.CustomUserPasswordPwnedUsage, new[] { PasswordPwnedUsage.Default, PasswordPwnedUsage.DisableVerification, PasswordPwnedUsage.Warning });

            switch (settings.CustomUserPasswordTemplateUsage)
            {
                case PasswordComplexityTemplateUsage.Template:
                    var selectedTemplate = settings.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == settings.CustomUserPasswordTemplateID);
                    // A stored ID that matches no template leaves the list with no active row, so
                    // CurrentComplexityList reads null.
                    if (selectedTemplate == null)
                        return;

                    this.cbComplexityList.Model.Foreach( delegate(ITreeModel model, TreePath path, TreeIter iter)
                    {
                        var item = (cbComplexityList.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as PasswordConfiguration);
                        if (selectedTemplate.ID == item?.ID)
                        {
                            this.cbComplexityList.SetActiveIter(iter);
                            // Returning true stops Foreach after the first match.
                            return true;
                        }
                        return false;
                    });
                    break;
                case PasswordComplexityTemplateUsage.CustomUser:
                    // Each checkbox is ticked only for a positive minimum: a stored length of 12
                    // gives a ticked box showing 12, and a stored 0 leaves it unticked.
                    chkMinimumLength.Active = settings.CustomUserPasswordMinimumLength > 0;
                    this.sbMinimumLength.Value = settings.CustomUserPasswordMinimumLength;
                    chkMinimumLowercaseCharacters.Active = settings.CustomUserPasswordMinimumLowercase > 0;
                    this.sbMinimumLowercase.Value = settings.CustomUserPasswordMinimumLowercase;
                    chkMinimumUppercaseCharacters.Active = settings.CustomUserPasswordMinimumUppercase > 0;
                    this.sbMinimumUppercase.Value = settings.CustomUserPasswordMinimumUppercase;
                    chkMinimumSymbols.Active = settings.CustomUserPasswordMinimumSymbols > 0;
                    this.sbMinimumSymbol.Value = settings.CustomUserPasswordMinimumSymbols;
                    chkMinimumNumericCharacters.Active = settings.CustomUserPasswordMinimumNumeric > 0;
                    this.sbMinimumNumeric.Value = settings.CustomUserPasswordMinimumNumeric;
                    break;
            }
        }

        /// <summary>
        /// Sensitivity is taken from the checkboxes before LoadCustomUserPasswordComplexity runs.
        /// That reload changes the checkboxes only in modes other than CustomUser, and in those
        /// modes the whole grid is insensitive anyway, so the order leaves no enabled control out
        /// of step.
        /// </summary>
        private void SetControlStates()
        {
            PasswordComplexityTemplateUsage complexityUsage = this.CurrentComplexity;
            this.cbComplexityList.Visible = complexityUsage == PasswordComplexityTemplateUsage.Template;
            this.gridConstraints.Sensitive = complexityUsage == PasswordComplexityTemplateUsage.CustomUser;
            this.sbMinimumLength.Sensitive = this.chkMinimumLength.Active;
            this.sbMinimumLowercase.Sensitive = this.chkMinimumLowercaseCharacters.Active;
            this.sbMinimumUppercase.Sensitive = this.chkMinimumUppercaseCharacters.Active;
            this.sbMinimumNumeric.Sensitive = this.chkMinimumNumericCharacters.Active;
            this.sbMinimumSymbol.Sensitive = this.chkMinimumSymbols.Active;
            this.LoadCustomUserPasswordComplexity();
        }
        
        #endregion Methods

        #region Events
        
        /// <summary>
        /// Not subscribed anywhere in this class's code; Autoconnect binds the handlers named in
        /// the builder definition by method name. Every change reapplies SetControlStates, which
        /// also reloads the constraint widgets.
        /// </summary>
        private void OnChanged(object sender, EventArgs args)
        {
            this.SetControlStates();

        }

        #endregion Events
    }
}
