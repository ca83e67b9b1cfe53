/*
 * Asks for a host name in a modal dialog. A HostEntry is added at runtime into the builder's box,
 * and its text is exposed through Host.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Helpers;
using Client.Views.Controls;
using Gtk;
using Client.Helpers;

namespace Client.Windows
{
    public class EnterHostNameWindow : BaseModalDialog
    {
        [UI] private readonly Box box = null;
        [UI] private readonly Button butOk = null;

        private readonly HostEntry hostEntry;

        public EnterHostNameWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private EnterHostNameWindow(Builder builder) : base(builder.GetRawOwnedObject("EnterHostNameWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            hostEntry = new HostEntry
            {
                Expand = true
            };
            hostEntry.Changed += OnTextChanged;

            box.Add(hostEntry);
        }

        public string Host
        {
            get => hostEntry.Text;
            set => hostEntry.Text = value;
        }

        private void SetControlStates()
        {
            // Runs on each entry change, so OK is enabled only while some host text is present.
            butOk.Sensitive = !String.IsNullOrEmpty(hostEntry.Text);
        }

        private void OnTextChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
