/*
 * Presents three one-time-password settings (code size, hash algorithm and time step) as typed
 * properties over two combo boxes and a spin button loaded from a builder definition. The
 * constructor binds the widgets, translates the dialog and fills both combo boxes with localized
 * enum rows. Each getter reads the enum stored in column 1 of the active row, and each setter
 * walks the rows to select the one holding the given value.
 */
using Daldevel.RemoteDesktopManager;
using Gtk;
using Client.Helpers;
using Client.Utils;

namespace Client.Windows.DataEntries
{
    public class AdvancedOTPSettingsWindow : BaseModalDialog
    {
        #region Ui Builder Objects

        [Builder.ObjectAttribute]
        private readonly ComboBox cbCodeSize;
        [Builder.ObjectAttribute]
        private readonly ComboBox cbHashAlgorithm;
        [Builder.ObjectAttribute]
        private readonly SpinButton sbTimeStep;

        #endregion

        private const int COMBOBOX_COLUMN_VALUE = 1;

        public AdvancedOTPSettingsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private AdvancedOTPSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("AdvancedOTPSettingsWindow"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Populate the code size combo box
            this.cbCodeSize.PopulateLocalized<OTPCodeSize>(value => value == 0);

            // Populate the cbHashAlgorithm combo box
            this.cbHashAlgorithm.PopulateLocalized<OTPHashAlgorithm>(value => value == 0);
        }

        public OTPCodeSize OTPCodeSize
        {
            get
            {
                // With no active row, for example before any value has been set or picked, the
                // getter falls back to Unknown instead of reading a missing iterator.
                if (this.cbCodeSize.GetActiveIter(out var iter))
                {
                    return (OTPCodeSize)this.cbCodeSize.Model.GetValue(iter, 1);
                }

                return OTPCodeSize.Unknown;
            }
            set
            {
                // Foreach stops as soon as the callback returns true. The walk therefore ends at
                // the first row whose column 1 is not an OTPCodeSize, or at the matching row. If
                // no row matches, the current selection is left as it was.
                this.cbCodeSize.Model.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, 1) is not OTPCodeSize code)
                    {
                        return true;
                    }

                    if (value != code)
                    {
                        return false;
                    }
                    
                    this.cbCodeSize.SetActiveIter(iter);

                    return true;
                });
            }
        }
        
        public OTPHashAlgorithm OTPHashAlgorithm
        {
            get
            {
                if (this.cbHashAlgorithm.GetActiveIter(out var iter))
                {
                    return (OTPHashAlgorithm)this.cbHashAlgorithm.Model.GetValue(iter, 1);
                }

                return OTPHashAlgorithm.Unknown;
            }
            set
            {
                this.cbHashAlgorithm.Model.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, 1) is not OTPHashAlgorithm algorithm)
                    {
                        return true;
                    }

                    if (value != algorithm)
                    {
                        return false;
                    }

                    this.cbHashAlgorithm.SetActiveIter(iter);

                    return true;
                });
            }
        }

        public int OTPTimeStep
        {
            get => this.sbTimeStep.ValueAsInt;
            set => this.sbTimeStep.Value = value;
        }
    }
}
