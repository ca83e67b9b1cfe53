/*
 * A labelled grid row for editing one named value. The value appears in a plain entry, or in a
 * password entry with a reveal button when marked sensitive. The sensitivity chosen at
 * construction decides which widget is visible and which one Value uses, and edits in either entry
 * raise ValueChanged.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Controls
{
    public class InMemoryFieldPanel : Grid
    {
        [UI] private readonly Label lblName = null;
        [UI] private readonly Entry txtValue = null;
        [UI] private readonly Button butViewValue = null;
        private readonly PasswordEntry txtValueSensitive;

        private bool isSensitive;

        public InMemoryFieldPanel(Guid id, string propertyName, bool isSensitive) :
            this(id, propertyName, isSensitive, BuilderHelper.CreateBuilder())
        {
        }

        private InMemoryFieldPanel(Guid id, string propertyName, bool isSensitive, Builder builder) 
            : base(builder.GetRawOwnedObject("InMemoryFieldPanel"))
        {
            builder.Autoconnect(this);
            this.Translate();

            // Both wrappers are built over the builder's widgets, and the password entry is given
            // the same reveal button.
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butViewValue"));
            txtValueSensitive =
                new PasswordEntry(builder.GetRawOwnedObject("txtValueSensitive"), builder.GetObject("butViewValue") as Button);
            ID = id;
            this.isSensitive = isSensitive;
            lblName.Text = propertyName;
            txtValue.Visible = !this.isSensitive;
            txtValueSensitive.Visible = this.isSensitive;
            butViewValue.Visible = this.isSensitive;
        }

        public Guid ID { get; private set; }

        public string Value
        {
            // Reads and writes only the entry that matches isSensitive; the other one is not kept
            // in sync.
            get => !isSensitive ? txtValue.Text : txtValueSensitive.Password;

            set
            {
                if (isSensitive)
                    txtValueSensitive.Password = value;
                else
                    txtValue.Text = value;
            }
        }

        public event EventHandler ValueChanged;

        private void OnValueChanged(object sender, EventArgs args)
        {
            // The inner entry, not this panel, is passed as sender; use ID to tell panels apart.
            ValueChanged?.Invoke(sender, args);
        }

        private void OnValueSensitiveChanged(object sender, EventArgs args)
        {
            ValueChanged?.Invoke(sender, args);
        }
    }
}
