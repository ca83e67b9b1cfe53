/*
 * Maps three password validation policies of a data source onto three combo boxes. LoadSettings
 * fills each box through PopulateLocalized, with a predicate that matches the value stored in the
 * edit settings, and Save reads each box's active row back into the settings. Each getter reads
 * the enum from model column 1 and has its own default for when no row is active. The
 * pwned-password box receives a different values array depending on whether the data source's
 * security reports support for the required pwned usage.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client.Utils;
using Builder = Gtk.Builder;

namespace Client.Views.DataSourceSettings.PasswordManagementDataSourceSettings
{
    /// <summary>
    /// Settings page for how forbidden, weak and breached passwords are handled.
    /// </summary>
    public class PasswordValidationDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
        /// <summary>
        /// Shared by all three getters. Each one unboxes the object in this column to its own enum
        /// type.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        /// <summary>
        /// Bound by builder.Autoconnect in the constructor and populated only in LoadSettings.
        /// </summary>
        [Builder.Object] private readonly Gtk.ComboBox cbForbiddenPasswordUsage;
        [Builder.Object] private readonly Gtk.ComboBox cbPasswordComplexityUsage;
        [Builder.Object] private readonly Gtk.ComboBox cbPasswordPwnedUsage;

        /// <summary>
        /// Delegates to the private constructor, so one builder serves both the base widget and
        /// Autoconnect.
        /// </summary>
        public PasswordValidationDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/DataSourceSettings/PasswordManagementDataSourceSettings/PasswordValidationDataSourceSettingsView.cs"))
        {

        }

        private PasswordValidationDataSourceSettingsView(BaseConnectionDataSource dataSource, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Binds the fields before LoadSettings populates the combo boxes.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            LoadSettings(dataSource);
        }

        /// <summary>
        /// When a row is active, its column 1 object is unboxed to ForbiddenPasswordUsage. A value
        /// of another type would throw InvalidCastException.
        /// </summary>
        private ForbiddenPasswordUsage CurrentForbiddenPasswordUsage
        {
            get 
            {
                if (cbForbiddenPasswordUsage.GetActiveIter(out var iter))
                    return (ForbiddenPasswordUsage)cbForbiddenPasswordUsage.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                // Each getter has its own fallback for when no row is active: Discourage, None,
                // then Discourage.
                return ForbiddenPasswordUsage.Discourage;
            }
        }

        private PasswordComplexityUsage CurrentPasswordComplexityUsage
        {
            get 
            {
                if (cbPasswordComplexityUsage.GetActiveIter(out var iter))
                    return (PasswordComplexityUsage)cbPasswordComplexityUsage.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                return PasswordComplexityUsage.None;
            }
        }

        /// <summary>
        /// Read by Save. The contents of its combo box depend on the support check in LoadSettings.
        /// </summary>
        private PasswordPwnedUsage CurrentPasswordPwnedUsage
        {
            get
            {
                if (cbPasswordPwnedUsage.GetActiveIter(out var iter))
                    return (PasswordPwnedUsage)cbPasswordPwnedUsage.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                return PasswordPwnedUsage.Discourage;
            }
        }

        /// <summary>
        /// Always returns true. The three values come straight from the combo boxes without further
        /// checks.
        /// </summary>
        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.ForbiddenPasswordUsage = CurrentForbiddenPasswordUsage;
            dataSourceSettings.PasswordComplexityUsage = CurrentPasswordComplexityUsage;
            dataSourceSettings.PasswordPwnedUsage = CurrentPasswordPwnedUsage;
            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var dataSourceSettings = dataSource.GetEditDataSourceSettings();

            // The values array passed to PopulateLocalized differs per combo box.
            cbForbiddenPasswordUsage.PopulateLocalized(value => value == dataSourceSettings.ForbiddenPasswordUsage, new[] { ForbiddenPasswordUsage.Allow });
            // As with the first box, the predicate compares each candidate value with the stored
            // setting for this box.
            cbPasswordComplexityUsage.PopulateLocalized(value => value == dataSourceSettings.PasswordComplexityUsage, new[] { PasswordComplexityUsage.None, PasswordComplexityUsage.Allow });

            // The Required option is passed in the values array only when the data source does not
            // report IsPasswordPwnedUsageRequiredSupported. The null check comes after dataSource
            // has already been dereferenced above.
            if (dataSource != null && dataSource.Security.IsPasswordPwnedUsageRequiredSupported)
                cbPasswordPwnedUsage.PopulateLocalized(value => value == dataSourceSettings.PasswordPwnedUsage, new[] { PasswordPwnedUsage.Allow });
            else
                cbPasswordPwnedUsage.PopulateLocalized(value => value == dataSourceSettings.PasswordPwnedUsage, new[] { PasswordPwnedUsage.Allow, PasswordPwnedUsage.Required });
        }
    }
}
