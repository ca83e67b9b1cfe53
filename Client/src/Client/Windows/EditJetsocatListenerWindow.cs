using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    /// <summary>
    /// Dialog for one gateway tunnel listener; on OK the edited values are returned through Listener
    /// as a new object, the listener passed in is never modified. Only a Tcp listener has a target.
    /// </summary>
    public class EditJetsocatListenerWindow : BaseModalDialog
    {
        [Builder.Object] private readonly ComboBox cbMode = null;
        [Builder.Object] private readonly Entry txtBindAddress = null;
        [Builder.Object] private readonly SpinButton sbBindPort = null;
        [Builder.Object] private readonly Entry txtTarget = null;
        [Builder.Object] private readonly SpinButton sbTargetPort = null;
        [Builder.Object] private readonly Entry txtDescription = null;

        public EditJetsocatListenerWindow(JetsocatListener listener) : this(listener, BuilderHelper.CreateBuilder())
        {
        }

        private EditJetsocatListenerWindow(JetsocatListener listener, Builder builder) : base(builder.GetRawOwnedObject("EditJetsocatListenerWindow"))
        {
            builder.Autoconnect((object)this);
            BuilderHelper.Translate(this);
            Title = UIResources.gbEditJetsocatListener;

            // A null listener is replaced by an empty one, so a new listener can be created with
            // the same dialog.
            listener ??= JetsocatListener.Empty();

            // A mode that is no longer defined falls back to Tcp.
            var mode = Enum.IsDefined(typeof(JetsocatListenerMode), listener.Mode) ? listener.Mode : JetsocatListenerMode.Tcp;
            cbMode.PopulateLocalized(mode);
            txtBindAddress.Text = listener.BindAddrHost;
            sbBindPort.Value = listener.BindAddrPort;

            // The target is loaded only for Tcp and only if it parses. Otherwise the target
            // fields stay empty.
            if (!IsDynamicListener && HostPort.TryParse(listener.Target, out var destinationHost))
            {
                txtTarget.Text = destinationHost.Host;
                sbTargetPort.Value = destinationHost.Port;
            }

            txtDescription.Text = listener.Description;
            SetControlStates();
        }

        /// <summary>
        /// Set only on OK after validation passes; stays null if the dialog is cancelled.
        /// </summary>
        public JetsocatListener Listener { get; private set; }

        private JetsocatListenerMode SelectedMode => cbMode.GetSelectedValue<JetsocatListenerMode>();

        private bool IsDynamicListener => SelectedMode != JetsocatListenerMode.Tcp;

        private void SetControlStates()
        {
            txtTarget.Sensitive = sbTargetPort.Sensitive = !IsDynamicListener;
        }

        /// <summary>
        /// Zero passes for the bind port, but a target port must be at least 1. Target checks are
        /// made only for a Tcp listener.
        /// </summary>
        private bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(txtBindAddress.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheBindAddressIsInvalid);
                return false;
            }

            if (sbBindPort.ValueAsInt < 0)
            {
                UIManager.ShowErrorMessage(MsgResources.TheBindPortIsInvalid);
                return false;
            }

            if (!IsDynamicListener)
            {
                if (string.IsNullOrEmpty(txtTarget.Text))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheTargetAddressIsInvalid);
                    return false;
                }

                if (sbTargetPort.ValueAsInt <= 0)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheTargetPortIsInvalid);
                    return false;
                }
            }

            return true;
        }

        private void OnModeChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
        }

        private void OnBtnOkClicked(object sender, EventArgs args)
        {
            if (!CanSaveFromControls())
            {
                return;
            }

            var bindAddress = HostPort.Combine(txtBindAddress.Text, sbBindPort.ValueAsInt);

            // A dynamic listener is saved without a target even if the target fields hold text.
            Listener = IsDynamicListener
                ? new JetsocatListener(SelectedMode, bindAddress)
                : new JetsocatListener(SelectedMode, bindAddress, HostPort.Combine(txtTarget.Text, sbTargetPort.ValueAsInt));
            Listener.Description = txtDescription.Text;

            Respond(ResponseType.Ok);
        }
    }
}
