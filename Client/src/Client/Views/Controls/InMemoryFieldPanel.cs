/*
 * A grid row that shows a named value, either in a plain entry or, for sensitive values, in a
 * password entry with a show/hide button. The isSensitive flag, fixed at construction, decides
 * which entry is visible and which one Value reads and writes. Both change handlers raise the same
 * ValueChanged event.
 */
using System;
using Client.Helpers;
using Client.Utils;
using GLib;
using Gtk;

namespace Client.Views.Controls
{
    public class InMemoryFieldPanel : Grid
    {
        [Builder.ObjectAttribute] private readonly Label lblName = default;

        [Builder.ObjectAttribute] private readonly Entry txtValue = default;

        [Builder.ObjectAttribute] private readonly Button butViewValue = default;

        private readonly PasswordEntry txtValueSensitive;

        public event EventHandler ValueChanged;

        public Guid ID { get; private set; }

        public string Value {
            // The hidden entry is never read or written through Value.
            get => isSensitive ? txtValueSensitive.Password : txtValue.Text;
            set { if (isSensitive) txtValueSensitive.Password = value; else txtValue.Text = value; }
        }

        private bool isSensitive;

        public InMemoryFieldPanel(Guid id, string propertyName, bool isSensitive) : this(id, propertyName, isSensitive, BuilderHelper.CreateBuilder()) { }
        private InMemoryFieldPanel(Guid id, string propertyName, bool isSensitive, Builder builder) : base(builder.GetRawOwnedObject("InMemoryFieldPanel"))
        {
            builder.Autoconnect(this);

            this.Translate();

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butViewValue"));
            // The password entry is tied to the same view button, which is shown only for
            // sensitive values.
            txtValueSensitive = new PasswordEntry(builder.GetRawOwnedObject("txtValueSensitive"), builder.GetObject("butViewValue") as Button);

            this.ID = id;
            this.isSensitive = isSensitive;

            lblName.Text = propertyName;

            txtValue.Visible = !this.isSensitive;
            txtValueSensitive.Visible = this.isSensitive;

            butViewValue.Visible = this.isSensitive;
        }

        /// <summary>
        /// Both handlers pass the original sender and arguments on unchanged.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs args)
        {
            this.ValueChanged?.Invoke(sender, args);
        }

        private void OnValueSensitiveChanged(object sender, EventArgs args)
        {
            this.ValueChanged?.Invoke(sender, args);
        }
    }
}
