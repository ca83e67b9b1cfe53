using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Window that allows user to select a value in any enum type.
    /// </summary>
    public class PromptComboWindow<T> : BaseModalDialog
    {
        /// <summary>
        /// Index of the model column that holds the typed value; column 0 is left to the displayed
        /// text, so ComboValue reads this one and casts it back to T.
        /// </summary>
        const int COMBOBOX_COLUMN_VALUE = 1;
        #region Design Field
      [Builder.Object] readonly Gtk.Image imgTitle;
      [Builder.Object] readonly Gtk.Label lblTitle;
      [Builder.Object] readonly Gtk.Label lblName;
      [Builder.Object] readonly Gtk.ComboBox cbComboBox;
        #endregion

        /// <summary>
        /// Creates window that allows user to select a value in a enum type from a combobox.
        /// </summary>
        /// <typeparam name="T">The enum type from which you want to display its value to the user.</typeparam>
        /// <param name="isDefault">Function that validates what enum value will be selected when the window is shown.</param>
        /// <param name="excluded">List of enum values that will not be displayed by the combobox.</param>
        public PromptComboWindow(Predicate<T> isDefault, T[] excluded = null) : this(isDefault, excluded, BuilderHelper.CreateBuilder())
        {
          
        }

        /// <summary>
        /// The builder is created by the public constructor so the dialog's top-level object can be
        /// taken from it before the base constructor runs.
        /// </summary>
        private PromptComboWindow(Predicate<T> isDefault, T[] excluded, Builder builder) : base(builder.GetRawOwnedObject("PromptComboWindow"))
        {
            // Autoconnect must run first: it fills the Builder.Object fields and wires handlers,
            // and every later line uses those fields.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // Filling the combo and choosing the default entry happens here, so ComboValue has a
            // selection to read as soon as the window is shown.
            cbComboBox.PopulateLocalized(isDefault, excluded);
            HeaderImage = ImageResources.GetSvgLargeImage(SvgNames.RDM).ToPixbuf();
        }

        /// <summary>
        /// Change the title of the window.
        /// </summary>
        public string HeaderTitle
        {
            set
            {
                this.lblTitle.Text = value;
            }
        }

        /// <summary>
        /// Change the title image of the window.
        /// </summary>
        public Pixbuf HeaderImage
        {
            set
            {
                this.imgTitle.Pixbuf = value;
            }
        }

        /// <summary>
        /// Change the text which is displayed before the combobox.
        /// </summary>
        public string Label
        {
            set
            {
                this.lblName.Text = value;
            }
        }

        /// <summary>
        /// Returns value which user have selected.
        /// </summary>
        public T ComboValue
        {
            get
            {
                // If nothing is active the iterator is invalid, and the cast below fails for value
                // types when the model returns null.
                this.cbComboBox.GetActiveIter(out var iter);
                return (T)this.cbComboBox.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
        }
    }
}
