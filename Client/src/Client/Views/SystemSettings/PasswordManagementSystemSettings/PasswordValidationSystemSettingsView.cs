/*
 * Edits three data-source-wide password validation choices: the forbidden password rule, the
 * complexity rule and the pwned-password check. Each has its own combo box from a GTK builder
 * definition. The constructor binds the widgets and fills each combo with the stored value
 * selected. Save copies each combo's active value, read from column 1, into the settings object.
 * This view has no dependent widget state to refresh.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using TD;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.SystemSettings.PasswordManagementSystemSettings;
using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

public class PasswordValidationSystemSettingsView : BaseSystemSettingsView
{
    #region constants

    /// <summary>
    /// Model column holding the enum value that each Current* property reads.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE = 1;

    #endregion constants
    
    #region Gtk builder

    [UI] private readonly ComboBox cbForbiddenPasswordUsage = default!;
    [UI] private readonly ComboBox cbPasswordComplexityUsage = default!;
    [UI] private readonly ComboBox cbPasswordPwnedUsage = default!;

    #endregion Gtk builder

    #region Properties

    /// <summary>
    /// Falls back to the enum's zero value when no row is active, while the other two properties
    /// fall back to Default.
    /// </summary>
    private ForbiddenPasswordUsage CurrentForbiddenPasswordUsage
    {
        get
        {
            if (cbForbiddenPasswordUsage.GetActiveIter(out var currentSelectedIter))
            {
                return (ForbiddenPasswordUsage)cbForbiddenPasswordUsage.Model.GetValue(currentSelectedIter, COMBOBOX_COLUMN_VALUE);
            }

            return default;
        }
    }
    
    private PasswordComplexityUsage CurrentPasswordComplexityUsage
    {
        get
        {
            if (cbPasswordComplexityUsage.GetActiveIter(out var currentSelectedIter))
            {
                return (PasswordComplexityUsage)cbPasswordComplexityUsage.Model.GetValue(currentSelectedIter, COMBOBOX_COLUMN_VALUE);
            }

            return PasswordComplexityUsage.Default;
        }
    }
    
    private PasswordPwnedUsage CurrentPasswordPwnedUsage
    {
        get
        {
            if (cbPasswordPwnedUsage.GetActiveIter(out var currentSelectedIter))
            {
                return (PasswordPwnedUsage)cbPasswordPwnedUsage.Model.GetValue(currentSelectedIter, COMBOBOX_COLUMN_VALUE);
            }

            return PasswordPwnedUsage.Default;
        }
    }

    #endregion Properties

    #region Constructors

    public PasswordValidationSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
    {
    }

    /// <summary>
    /// Autoconnect must come before LoadSettings, because the combo fields are null until they are
    /// bound.
    /// </summary>
    private PasswordValidationSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(PasswordValidationSystemSettingsView)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        LoadSettings(Engine.DataSource);
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Always returns true, and checks none of the selections.
    /// </summary>
    public override bool Save(DataSourceSettings dataSourceSettings)
    {
        dataSourceSettings.ForbiddenPasswordUsage = CurrentForbiddenPasswordUsage;
        dataSourceSettings.PasswordComplexityUsage = CurrentPasswordComplexityUsage;
        dataSourceSettings.PasswordPwnedUsage = CurrentPasswordPwnedUsage;

        return true;
    }

    private void LoadSettings(BaseConnectionDataSource dataSource)
    {
        DataSourceSettings settings = dataSource.GetEditDataSourceSettings();

        cbForbiddenPasswordUsage.PopulateLocalized(x => x == settings.ForbiddenPasswordUsage,
            new[] { ForbiddenPasswordUsage.PasswordAndUserName });

        cbPasswordComplexityUsage.PopulateLocalized(x => x == settings.PasswordComplexityUsage,
            new[] { PasswordComplexityUsage.Default, PasswordComplexityUsage.MeetWindowsSecurityPolicy });

        // The property pattern is false when Security is null as well as when the flag is false,
        // so such data sources get the two-value array.
        if (dataSource is { Security.IsPasswordPwnedUsageRequiredSupported: true })
        {
            cbPasswordPwnedUsage.PopulateLocalized(x => x == settings.PasswordPwnedUsage, new[] { PasswordPwnedUsage.DisableVerification });
        }
        else
        {
            cbPasswordPwnedUsage.PopulateLocalized(x => x == settings.PasswordPwnedUsage, new[] { PasswordPwnedUsage.DisableVerification, PasswordPwnedUsage.Warning});
        }
    }

    #endregion Methods
}
