/*
 * Modal dialog whose spin button sets the iteration count for the application password, with the
 * count read back as an integer.
 */
using System;
using Client.Helpers;
using Client.Utility.FontAwesome;
using Client.Windows;
using GLib;
using Gtk;

namespace Client.Views.Preferences.SecurityPreferences
{
    public class AdvancedApplicationPasswordWindow : BaseModalDialog
    {
        [Builder.Object] private readonly SpinButton numIterations;

        public AdvancedApplicationPasswordWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private AdvancedApplicationPasswordWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();
        }

        public int Iterations
        {
            get => this.numIterations.ValueAsInt;
            // Values outside the spin button's adjustment range are ignored and the previous value
            // stays. For example, with a range of 1 to 10, setting 20 changes nothing.
            set
            {
                if (value >= this.numIterations.Adjustment.Lower && value <= this.numIterations.Adjustment.Upper)
                {
                    this.numIterations.Value = value;
                }
            }
        }
    }
}
