using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    /// <summary>
    /// Dialog for one gateway forwarding rule; on OK the edited values are returned through Rule as
    /// a new object, the rule passed in is never modified.
    /// </summary>
    public class EditJmuxRuleWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Entry txtTargetFilter = null;
        [Builder.Object] private readonly SpinButton sbPort = null;
        [Builder.Object] private readonly Entry txtDescription = null;

        public EditJmuxRuleWindow(JmuxRule rule) : this(rule, BuilderHelper.CreateBuilder())
        {
        }

        private EditJmuxRuleWindow(JmuxRule rule, Builder builder) : base(builder.GetRawOwnedObject("EditJmuxRuleWindow"))
        {
            builder.Autoconnect((object)this);
            BuilderHelper.Translate(this);
            Title = UIResources.gbEditJmuxRule;

            rule ??= new JmuxRule();

            // A target that doesn't parse leaves the address and port empty, so they must be
            // entered again before saving.
            if (HostPort.TryParse(rule.TargetFilter, out var hostPort))
            {
                txtTargetFilter.Text = hostPort.Host;
                sbPort.Value = hostPort.Port;
            }

            txtDescription.Text = rule.Description;
        }

        /// <summary>
        /// Set only on OK after validation passes; stays null if the dialog is cancelled.
        /// </summary>
        public JmuxRule Rule { get; private set; }

        /// <summary>
        /// Shows the first error found and stops; the address is checked before the port.
        /// </summary>
        private bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(txtTargetFilter.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheTargetAddressIsInvalid);
                return false;
            }

            if (sbPort.ValueAsInt <= 0)
            {
                UIManager.ShowErrorMessage(MsgResources.TheTargetPortIsInvalid);
                return false;
            }

            return true;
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

            Rule = new JmuxRule
            {
                TargetFilter = HostPort.Combine(txtTargetFilter.Text, sbPort.ValueAsInt),
                Description = txtDescription.Text,
            };

            Respond(ResponseType.Ok);
        }
    }
}
