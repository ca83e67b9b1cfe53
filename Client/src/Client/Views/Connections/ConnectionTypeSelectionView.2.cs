/*
 * A GTK grid, loaded from a builder definition, shows one connection type as a radio-button choice
 * with an icon, a name label and a sub-mode combo box. Most properties read and write the bound
 * widgets directly, so they hold no state of their own apart from the descriptor and the disable
 * flag. When the combo selection changes, the chosen sub-mode string goes out through the
 * SelectedChanged callback. A click activates the radio button unless type changes are disabled.
 */
using System;
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

#nullable disable
namespace Client.Views.Connections
{
    public class ConnectionTypeSelectionView : Grid, ITypeDescriptorSelection<BaseConnectionSettingsView>, ITypeDescriptorSelection
    {
        [Builder.Object]
        #pragma warning disable 169, 649
        private readonly Gtk.Image image;
        [Builder.Object]
        private readonly ComboBox cbSubMode;
        [Builder.Object]
        private readonly ListStore storeSubMode;
        [Builder.Object]
        private readonly RadioButton rbSelected;
        [Builder.Object]
        private readonly Label lblConnectionName;
        #pragma warning restore 169, 649
        private bool disableChangeTypes;
        private ITypeDescriptor connectionTypeDescriptor;

        public ConnectionTypeSelectionView()
          : this(BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionTypeSelectionView.cs"))
        {
        }

        private ConnectionTypeSelectionView(Builder builder)
          : base(builder.GetRawOwnedObject("ConnectionTypeSelectionView"))
        {
            // Until Autoconnect binds the fields they are null, so every widget-backed property
            // below depends on this call having run.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public Action<object, string, object> SelectedChanged { get; set; }

        public BaseConnectionSettingsView Frame
        {
            // The 'as' cast yields null when FrameUserControl holds a widget that does not derive
            // from BaseConnectionSettingsView.
            get => this.FrameUserControl as BaseConnectionSettingsView;
            set => this.FrameUserControl = value;
        }

        public Widget FrameUserControl { get; set; }

        public Daldevel.Drawing.Image Image
        {
            get => (Daldevel.Drawing.Image)this.image.Pixbuf;
            set => this.image.Pixbuf = (Gdk.Pixbuf)value;
        }

        public bool Selected
        {
            get => this.rbSelected.Active;
            set => this.rbSelected.Active = value;
        }

        public int SubMode
        {
            get => this.cbSubMode.Active;
            set
            {
                int index = 0;
                // Foreach stops once the callback returns true; for value 2, rows 0 and 1 return
                // false and row 2 becomes active.
                this.storeSubMode.Foreach((model, path, iter) =>
                {
                    if (index++ != value)
                    {
                        return false;
                    }

                    this.cbSubMode.SetActiveIter(iter);
                    return true;
                });

                // A negative value or one past the last row matches no row (e.g. 5 with three
                // rows), so the first row is chosen instead.
                if (value != this.cbSubMode.Active)
                {
                    this.cbSubMode.Active = 0;
                }
            }
        }

        public string Text
        {
            get => this.lblConnectionName.Text;
            set => this.lblConnectionName.Text = value;
        }

        public ITypeDescriptor TypeDescriptor
        {
            get => this.connectionTypeDescriptor;
            set => this.connectionTypeDescriptor = value;
        }

        public bool DisableChangeTypes
        {
            get => this.disableChangeTypes;
            set
            {
                this.disableChangeTypes = value;
                // The radio button is also made insensitive, so the user cannot toggle it;
                // OnSelectedClick checks the same flag.
                this.rbSelected.Sensitive = !value;
            }
        }

        public void SetControlStates()
        {
        }

        public void SetActiveTypeDescriptor(IConnectionTypeDescriptor descriptor)
        {
        }

        public void OnSelectedChanged(object sender, EventArgs args)
        {
            // No callback is raised when no row is active or when column 0 does not hold a string.
            if (!this.cbSubMode.GetActiveIter(out TreeIter iter))
            {
                return;
            }

            if (!(this.storeSubMode.GetValue(iter, 0) is string subMode))
            {
                return;
            }

            this.SelectedChanged?.Invoke(sender, "ConnectionType", subMode);
        }

        public void OnSelectedClick(object sender, ButtonReleaseEventArgs args)
        {
            if (this.DisableChangeTypes)
            {
                return;
            }

            this.rbSelected.Active = true;
        }

        private void AddSubMode(string value)
        {
            // Each row has one value, in column 0, and that is the column OnSelectedChanged reads.
            this.storeSubMode.AppendValues(value);
        }
    }
}
