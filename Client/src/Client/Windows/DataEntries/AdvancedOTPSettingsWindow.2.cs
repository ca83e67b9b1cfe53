/*
 * Shows a modal dialog for the advanced one-time-password settings: code size, hash algorithm and
 * time step. The constructor loads the dialog from the builder, binds the widget fields and fills
 * both combo boxes with localized enum rows. Callers then read or write the three properties,
 * which map straight onto the widgets' current state.
 */
using Daldevel.RemoteDesktopManager;
using Gtk;
using Client.Helpers;
using Client.Utils;

namespace Client.Windows.DataEntries;

public class AdvancedOTPSettingsWindow : BaseModalDialog
{
    /// <summary>
    /// Index of the model column that holds the enum value for each combo row; both getters and
    /// setters read this column.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE = 1;

    #region Widgets
    [Builder.Object]
    private readonly ComboBox cbCodeSize;
    [Builder.Object]
    private readonly ComboBox cbHashAlgorithm;
    [Builder.Object]
    private readonly SpinButton sbTimeStep;
    #endregion

    public AdvancedOTPSettingsWindow()
        : this(BuilderHelper.CreateBuilder())
    {
    }

    private AdvancedOTPSettingsWindow(Builder builder)
        : base(builder.GetRawOwnedObject("AdvancedOTPSettingsWindow"))
    {
        // Must run before the combo boxes are populated, since it is what assigns the widget
        // fields.
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        // The predicates flag SIX and SHA1, the same values the getters return when no row is
        // active.
        cbCodeSize.PopulateLocalized<OTPCodeSize>(code => code == OTPCodeSize.SIX);

        cbHashAlgorithm.PopulateLocalized<OTPHashAlgorithm>(algorithm => algorithm == OTPHashAlgorithm.SHA1);
    }

    public OTPCodeSize OTPCodeSize
    {
        get
        {
            // With no active row the getter falls back to SIX rather than failing.
            if (cbCodeSize.GetActiveIter(out TreeIter iter))
            {
                return (OTPCodeSize)cbCodeSize.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            return OTPCodeSize.SIX;
        }
        set
        {
            // In a GTK model walk, returning true stops it and false moves to the next row, so
            // only the first matching row gets selected.
            cbCodeSize.Model.Foreach((model, path, iter) =>
            {
                if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is not OTPCodeSize currentValue)
                {
                    // A row whose value column is not an OTPCodeSize ends the walk without
                    // changing the selection.
                    return true;
                }

                if (currentValue != value)
                {
                    return false;
                }

                cbCodeSize.SetActiveIter(iter);
                return true;
            });
        }
    }

    public OTPHashAlgorithm OTPHashAlgorithm
    {
        get
        {
            if (cbHashAlgorithm.GetActiveIter(out TreeIter iter))
            {
                return (OTPHashAlgorithm)cbHashAlgorithm.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            return OTPHashAlgorithm.SHA1;
        }
        set
        {
            cbHashAlgorithm.Model.Foreach((model, path, iter) =>
            {
                if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is not OTPHashAlgorithm currentValue)
                {
                    return true;
                }

                if (currentValue != value)
                {
                    return false;
                }

                cbHashAlgorithm.SetActiveIter(iter);
                return true;
            });
        }
    }

    /// <summary>
    /// ValueAsInt rounds the spin button's value, and assigned values are limited by the spin
    /// button's adjustment range.
    /// </summary>
    public int OTPTimeStep
    {
        get => sbTimeStep.ValueAsInt;
        set => sbTimeStep.Value = value;
    }
}
