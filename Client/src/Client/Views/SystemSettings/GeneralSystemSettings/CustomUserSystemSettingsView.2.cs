/*
 * Edits the custom-user password policy held in a data source's edit settings, using a complexity
 * mode combo, a template combo, five check/spin pairs for minimum counts and a pwned-password
 * usage combo. The constructor wires the widgets from a builder. LoadSettings fills the combos and
 * restores the stored values. SetControlStates then shows or disables controls for the chosen mode
 * and refreshes the displayed counts, and OnChanged reruns it after each change. Save reads the
 * same widgets back and writes the mode, template ID and five counts; the mode fixes the counts in
 * every case except Constraints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.Licensing.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Gtk;

namespace Client.Views.SystemSettings.GeneralSystemSettings
{
    public class CustomUserSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Index of the model column that holds the value behind each combo row;
        /// LoadPasswordTemplates stores the display name in column 0 and the PasswordConfiguration
        /// here.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Objects

        [Builder.Object]
        private readonly Grid gridConstraints;
        [Builder.Object]
        private readonly CheckButton chkMinimumLength;
        [Builder.Object]
        private readonly CheckButton chkMinimumLowercaseCharacters;
        [Builder.Object]
        private readonly CheckButton chkMinimumUppercaseCharacters;
        [Builder.Object]
        private readonly CheckButton chkMinimumNumericCharacters;
        [Builder.Object]
        private readonly CheckButton chkMinimumSymbols;
        [Builder.Object]
        private readonly SpinButton sbMinimumLength;
        [Builder.Object]
        private readonly SpinButton sbMinimumLowercase;
        [Builder.Object]
        private readonly SpinButton sbMinimumUppercase;
        [Builder.Object]
        private readonly SpinButton sbMinimumNumeric;
        [Builder.Object]
        private readonly SpinButton sbMinimumSymbol;
        [Builder.Object]
        private readonly ComboBox cbComplexity;
        [Builder.Object]
        private readonly ComboBox cbComplexityList;
        [Builder.Object]
        private readonly ComboBox cbCustomUserPasswordPwnedUsage;

        #endregion
        
        /// <summary>
        /// Order matters: Autoconnect fills the [Builder.Object] fields, which are null before it
        /// runs, and LoadSettings must populate the combos before SetControlStates reads the
        /// selected mode from them.
        /// </summary>
        private CustomUserSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("CustomUserSystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            LoadSettings(dataSource);
            SetControlStates();
        }
        
        public CustomUserSystemSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/SystemSettings/GeneralSystemSettings/CustomUserSystemSettingsView.cs"))
        { }

        /// <summary>
        /// Mode read from the active combo row; with no row active it counts as PasswordGenerator,
        /// so the constraint fields show and save as zero.
        /// </summary>
        private PasswordComplexityTemplateUsage CurrentComplexity =>
            cbComplexity.GetActiveIter(out var iter) ? (PasswordComplexityTemplateUsage)cbComplexity.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : PasswordComplexityTemplateUsage.PasswordGenerator;

        /// <summary>
        /// Template stored in the active row, or null when no row is active or the stored value is
        /// not a PasswordConfiguration.
        /// </summary>
        private PasswordConfiguration CurrentComplexityList =>
            cbComplexityList.GetActiveIter(out var iter) ? cbComplexityList.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as PasswordConfiguration : null;

        /// <summary>
        /// With nothing selected the pwned usage falls back to RDMValidateOnly.
        /// </summary>
        private PasswordPwnedUsage CurrentCustomUserPasswordPwnedUsage =>
            cbCustomUserPasswordPwnedUsage.GetActiveIter(out var iter) ? (PasswordPwnedUsage)cbCustomUserPasswordPwnedUsage.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : PasswordPwnedUsage.RDMValidateOnly;

        /// <summary>
        /// Always returns true. The mode and pwned usage are written first, then the switch sets
        /// the template ID and counts. Modes with no case here, Default, UserDefined and Inherit
        /// among them, leave the existing template ID and counts untouched.
        /// </summary>
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.CustomUserPasswordPwnedUsage = CurrentCustomUserPasswordPwnedUsage;
            dataSourceSettings.CustomUserPasswordTemplateUsage = CurrentComplexity;

            switch (CurrentComplexity)
            {
                case PasswordComplexityTemplateUsage.PredefinedTemplate:
                    // Only the template ID is kept and the counts are zeroed, because the
                    // displayed limits are read from the template itself. A null selection saves
                    // an empty ID.
                    dataSourceSettings.CustomUserPasswordTemplateID = CurrentComplexityList != null ? CurrentComplexityList.ID : string.Empty;
                    dataSourceSettings.CustomUserPasswordMinimumLength = 0;
                    dataSourceSettings.CustomUserPasswordMinimumLowercase = 0;
                    dataSourceSettings.CustomUserPasswordMinimumUppercase = 0;
                    dataSourceSettings.CustomUserPasswordMinimumNumeric = 0;
                    dataSourceSettings.CustomUserPasswordMinimumSymbols = 0;
                    break;
                case PasswordComplexityTemplateUsage.Constraints:
                    dataSourceSettings.CustomUserPasswordTemplateID = string.Empty;
                    // An unchecked box saves 0 whatever its spin shows, and a checked box
                    // truncates the spin's double value, so 12.0 becomes 12. LoadSettings turns a
                    // 0 back into an unchecked box.
                    dataSourceSettings.CustomUserPasswordMinimumLength = chkMinimumLength.Active ? (int)sbMinimumLength.Value : 0;
                    dataSourceSettings.CustomUserPasswordMinimumLowercase = chkMinimumLowercaseCharacters.Active ? (int)sbMinimumLowercase.Value : 0;
                    dataSourceSettings.CustomUserPasswordMinimumUppercase = chkMinimumUppercaseCharacters.Active ? (int)sbMinimumUppercase.Value : 0;
                    dataSourceSettings.CustomUserPasswordMinimumNumeric = chkMinimumNumericCharacters.Active ? (int)sbMinimumNumeric.Value : 0;
                    dataSourceSettings.CustomUserPasswordMinimumSymbols = chkMinimumSymbols.Active ? (int)sbMinimumSymbol.Value : 0;
                    break;
                case PasswordComplexityTemplateUsage.RDM:
                    dataSourceSettings.CustomUserPasswordTemplateID = string.Empty;
                    // Fixed limits, the same 8/1/1/1/1 that LoadCustomUserPasswordComplexity
                    // displays for this mode.
                    dataSourceSettings.CustomUserPasswordMinimumLength = 8;
                    dataSourceSettings.CustomUserPasswordMinimumLowercase = 1;
                    dataSourceSettings.CustomUserPasswordMinimumUppercase = 1;
                    dataSourceSettings.CustomUserPasswordMinimumNumeric = 1;
                    dataSourceSettings.CustomUserPasswordMinimumSymbols = 1;
                    break;
                case PasswordComplexityTemplateUsage.PasswordGenerator:
                    dataSourceSettings.CustomUserPasswordTemplateID = string.Empty;
                    dataSourceSettings.CustomUserPasswordMinimumLength = 0;
                    dataSourceSettings.CustomUserPasswordMinimumLowercase = 0;
                    dataSourceSettings.CustomUserPasswordMinimumUppercase = 0;
                    dataSourceSettings.CustomUserPasswordMinimumNumeric = 0;
                    dataSourceSettings.CustomUserPasswordMinimumSymbols = 0;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Overwrites the check and spin widgets to match the selected mode. Constraints has no
        /// case, so in that mode the user's own entries stay as they are.
        /// </summary>
        private void LoadCustomUserPasswordComplexity()
        {
            switch (CurrentComplexity)
            {
                case PasswordComplexityTemplateUsage.PredefinedTemplate:
                {
                    var db = CurrentComplexityList;

                    // When no template is selected, because none is stored or the stored ID was
                    // not found, every constraint is shown cleared.
                    if (db == null)
                    {
                        chkMinimumLength.Active = false;
                        chkMinimumLowercaseCharacters.Active = false;
                        chkMinimumUppercaseCharacters.Active = false;
                        chkMinimumNumericCharacters.Active = false;
                        chkMinimumSymbols.Active = false;
                        sbMinimumLength.Value = 0;
                        sbMinimumLowercase.Value = 0;
                        sbMinimumUppercase.Value = 0;
                        sbMinimumNumeric.Value = 0;
                        sbMinimumSymbol.Value = 0;

                        return;
                    }

                    // A check box is ticked only when its limit is positive. For example, a
                    // template with Length 16 and LowerCaseMin 0 shows length ticked at 16 and
                    // lowercase unticked at 0. The symbol count comes from the derived complexity
                    // object rather than from a direct template field.
                    var complexity = db.ToComplexity();
                    chkMinimumLength.Active = db.Length > 0;
                    sbMinimumLength.Value = db.Length;
                    chkMinimumLowercaseCharacters.Active = db.LowerCaseMin > 0;
                    sbMinimumLowercase.Value = db.LowerCaseMin;
                    chkMinimumUppercaseCharacters.Active = db.UpperCaseMin > 0;
                    sbMinimumUppercase.Value = db.UpperCaseMin;
                    chkMinimumNumericCharacters.Active = db.DigitsMin > 0;
                    sbMinimumNumeric.Value = db.DigitsMin;
                    chkMinimumSymbols.Active = complexity.MinimumSymbolCount > 0;
                    sbMinimumSymbol.Value = complexity.MinimumSymbolCount;
                    break;
                }
                case PasswordComplexityTemplateUsage.RDM:
                    chkMinimumLength.Active = true;
                    chkMinimumLowercaseCharacters.Active = true;
                    chkMinimumUppercaseCharacters.Active = true;
                    chkMinimumNumericCharacters.Active = true;
                    chkMinimumSymbols.Active = true;
                    sbMinimumLength.Value = 8;
                    sbMinimumLowercase.Value = 1;
                    sbMinimumUppercase.Value = 1;
                    sbMinimumNumeric.Value = 1;
                    sbMinimumSymbol.Value = 1;
                    break;
                case PasswordComplexityTemplateUsage.PasswordGenerator:
                    chkMinimumLength.Active = false;
                    chkMinimumLowercaseCharacters.Active = false;
                    chkMinimumUppercaseCharacters.Active = false;
                    chkMinimumNumericCharacters.Active = false;
                    chkMinimumSymbols.Active = false;
                    sbMinimumLength.Value = 0;
                    sbMinimumLowercase.Value = 0;
                    sbMinimumUppercase.Value = 0;
                    sbMinimumNumeric.Value = 0;
                    sbMinimumSymbol.Value = 0;
                    break;
            }
        }

        /// <summary>
        /// Fills the template combo from the settings' template list, sorted by name. If the
        /// combo's model is not a ListStore, nothing is loaded. Clearing first keeps repeated calls
        /// from adding duplicate rows.
        /// </summary>
        private void LoadPasswordTemplates(DataSourceSettings dataSourceSettings)
        {
            if (!(cbComplexityList.Model is ListStore model))
                return;

            model.Clear();
            var list = new List<PasswordConfiguration>();
            list.AddRange(dataSourceSettings.PasswordConfigurationTemplates);

            // OrderBy is stable, so templates with equal names keep their source order.
            foreach (var item in list.OrderBy(o => o.Name))
            {
                // Column 0 holds the name shown and column 1 holds the object that
                // CurrentComplexityList and LoadSettings read back.
                model.AppendValues(item.Name, item);
            }
        }

        /// <summary>
        /// Loads from the edit copy of the settings. Templates come first so that the stored
        /// template can be selected, then the two enum combos with their stored values preselected,
        /// then the widgets for the stored mode.
        /// </summary>
        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
            LoadPasswordTemplates(dataSourceSettings);

            WidgetUtils.PopulateLocalized(cbComplexity, (value) => value == dataSourceSettings.CustomUserPasswordTemplateUsage, 
                new[] { PasswordComplexityTemplateUsage.Default, PasswordComplexityTemplateUsage.UserDefined, PasswordComplexityTemplateUsage.Inherit }, null);
            
            WidgetUtils.PopulateLocalized(cbCustomUserPasswordPwnedUsage, (value) => value == dataSourceSettings.CustomUserPasswordPwnedUsage, 
                new[] { PasswordPwnedUsage.UserDefined, PasswordPwnedUsage.Custom, PasswordPwnedUsage.Inherit }, null);

            switch (dataSourceSettings.CustomUserPasswordTemplateUsage)
            {
                case PasswordComplexityTemplateUsage.PredefinedTemplate:
                    var selectedTemplate =
                        dataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(x =>
                            x.ID == dataSourceSettings.CustomUserPasswordTemplateID);

                    // An ID with no matching template leaves the template combo unselected, so the
                    // view shows cleared constraints and Save stores an empty ID.
                    if (selectedTemplate == null)
                        return;

                    // Walks the rows and selects the one whose stored template has the same ID;
                    // returning true stops the walk at the first match. Column 1 is the same value
                    // column that COMBOBOX_COLUMN_VALUE names.
                    cbComplexityList.Model.Foreach((model, path, iter) =>
                    {
                        var db = cbComplexityList.Model.GetValue(iter, 1) as PasswordConfiguration;

                        if (selectedTemplate.ID != db?.ID)
                            return false;

                        cbComplexityList.SetActiveIter(iter);
                        return true;
                    });
                    break;
                // Restores the custom limits, mirroring Save: a positive stored value ticks its
                // box, so MinimumSymbols 2 gives a ticked box showing 2, while 0 leaves the box
                // unticked.
                case PasswordComplexityTemplateUsage.Constraints:
                    chkMinimumLength.Active = dataSourceSettings.CustomUserPasswordMinimumLength > 0;
                    sbMinimumLength.Value = dataSourceSettings.CustomUserPasswordMinimumLength;
                    chkMinimumLowercaseCharacters.Active = dataSourceSettings.CustomUserPasswordMinimumLowercase > 0;
                    sbMinimumLowercase.Value = dataSourceSettings.CustomUserPasswordMinimumLowercase;
                    chkMinimumUppercaseCharacters.Active = dataSourceSettings.CustomUserPasswordMinimumUppercase > 0;
                    sbMinimumUppercase.Value = dataSourceSettings.CustomUserPasswordMinimumUppercase;
                    chkMinimumSymbols.Active = dataSourceSettings.CustomUserPasswordMinimumSymbols > 0;
                    sbMinimumSymbol.Value = dataSourceSettings.CustomUserPasswordMinimumSymbols;
                    chkMinimumNumericCharacters.Active = dataSourceSettings.CustomUserPasswordMinimumNumeric > 0;
                    sbMinimumNumeric.Value = dataSourceSettings.CustomUserPasswordMinimumNumeric;
                    break;
            }
        }

        /// <summary>
        /// Shows the template combo only in PredefinedTemplate mode and enables the constraint grid
        /// only in Constraints mode. Each spin is enabled only while its box is ticked. That
        /// matters only in Constraints, where the grid is enabled and the final reload leaves the
        /// boxes alone.
        /// </summary>
        private void SetControlStates()
        {
            PasswordComplexityTemplateUsage dscs = CurrentComplexity;

            cbComplexityList.Visible = dscs == PasswordComplexityTemplateUsage.PredefinedTemplate;
            gridConstraints.Sensitive = dscs == PasswordComplexityTemplateUsage.Constraints;

            sbMinimumLength.Sensitive = chkMinimumLength.Active;
            sbMinimumLowercase.Sensitive = chkMinimumLowercaseCharacters.Active;
            sbMinimumUppercase.Sensitive = chkMinimumUppercaseCharacters.Active;
            sbMinimumNumeric.Sensitive = chkMinimumNumericCharacters.Active;
            sbMinimumSymbol.Sensitive = chkMinimumSymbols.Active;

            LoadCustomUserPasswordComplexity();
        }
        
        /// <summary>
        /// Rebuilds visibility, sensitivity and displayed values from the current widget state; its
        /// signature fits a signal handler that Autoconnect can attach.
        /// </summary>
        private void OnChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
