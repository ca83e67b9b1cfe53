/*
 * Shows one selectable connection type as a row with an image, a name label, a radio button and a
 * sub-mode combo, built from the Builder file located through the caller file path. Its properties
 * map directly onto these widgets, and a sub-mode change is reported through the SelectedChanged
 * callback under the key ConnectionType.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gdk;
using Gtk;
using Action = System.Action;

namespace Client.Views.Connections
{
    public class ConnectionTypeSelectionView : Grid, ITypeDescriptorSelection<BaseConnectionSettingsView>, ITypeDescriptorSelection
    {

        public Action<Object, String, Object> SelectedChanged { get; set; }
        /// <summary>
        /// Returns null when FrameUserControl holds a widget that is not a
        /// BaseConnectionSettingsView.
        /// </summary>
        public BaseConnectionSettingsView Frame { get => this.FrameUserControl as BaseConnectionSettingsView; set => this.FrameUserControl = value; }
        public Widget FrameUserControl { get; set; }

        public Daldevel.Drawing.Image Image
        {
            get { return (Daldevel.Drawing.Image)this.image.Pixbuf; }
            set { this.image.Pixbuf = (Pixbuf)value; }
        }

        public Boolean Selected
        {
            get { return this.rbSelected.Active; }
            set { this.rbSelected.Active = value; }
        }

        public Int32 SubMode
        {
            get
            {
                return this.cbSubMode.Active;
            }
            // Walks the store counting rows and activates the row whose index equals value. If no
            // row matches, the first row is chosen; for example, value 5 with three rows selects
            // row 0.
            set
            {
                Int32 count = 0;

                storeSubMode.Foreach((model, path, iter) =>
                {
                    if (value != count++)
                        return false;

                    cbSubMode.SetActiveIter(iter);
                    return true;
                });

                if (value != cbSubMode.Active)
                {
                    cbSubMode.Active = 0;
                }
            }
        }
        public String Text
        {
            get { return this.lblConnectionName.Text; }
            set { this.lblConnectionName.Text = value; }
        }

        [Builder.Object] private readonly Gtk.Image image;
        [Builder.Object] private readonly ComboBox cbSubMode;
        [Builder.Object] private readonly ListStore storeSubMode;
        [Builder.Object] private readonly RadioButton rbSelected;
        [Builder.Object] private readonly Label lblConnectionName;
        private Boolean disableChangeTypes = false;
        private ITypeDescriptor connectionTypeDescriptor;

        public ITypeDescriptor TypeDescriptor
        {
            get
            { 
                return connectionTypeDescriptor; 
            }
        }


        public ConnectionTypeSelectionView() : this(BuilderHelper.CreateBuilder(CallerFilePath()))
        {
		}

        /// <summary>
        /// The root Grid is the builder object named ConnectionTypeSelectionView, and Autoconnect
        /// binds the Builder.Object fields and handlers before the labels are translated.
        /// </summary>
        private ConnectionTypeSelectionView(Builder builder) : base(builder.GetRawOwnedObject("ConnectionTypeSelectionView"))
        {
            builder.Autoconnect(this);
            this.Translate();
        }

        public Boolean DisableChangeTypes
        {
            get { return disableChangeTypes; }
            // Disabling also makes the radio button insensitive, and OnSelectedClick ignores
            // clicks while this is set.
            set
            {
                this.disableChangeTypes = value; 
                this.rbSelected.Sensitive = !value;
            }
        }

        public void SetControlStates()
        {
        }

        public void SetActiveTypeDescriptor(IConnectionTypeDescriptor descriptor)
        {
            
        }

        public void OnSelectedChanged(Object sender, EventArgs args)
        {
            // Nothing is reported when no sub-mode is active or its column 0 does not hold a
            // string.
            if (this.cbSubMode.GetActiveIter(out TreeIter iter))
            {
                if (this.storeSubMode.GetValue(iter, 0) is not String subMode)
                    return;

                this.SelectedChanged?.Invoke(sender, "ConnectionType", subMode);
            }
        }

        /// <summary>
        /// Clicking the row selects its radio button unless type changes are disabled.
        /// </summary>
        public void OnSelectedClick(Object sender, ButtonReleaseEventArgs args)
        {
            if (DisableChangeTypes)
                return;

            this.rbSelected.Active = true;
        }

        private void AppendSubMode(String value)
        {
            this.storeSubMode.AppendValues(value);
        }
    }
}
