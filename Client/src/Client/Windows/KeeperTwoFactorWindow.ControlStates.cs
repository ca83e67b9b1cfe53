using System;
using System.Linq;
using KeeperSecurity.Authentication;

namespace Client.Windows
{
    public partial class KeeperTwoFactorWindow
    {
        /// <summary>
        /// Shows the push buttons the selected channel supports; the code entry only for an app-code
        /// channel without push actions (with the invalid-code notice after a rejected code), and
        /// the duration only for a channel that takes one.
        /// </summary>
        private void SetControlStates()
        {
            var supported = supportedPushActions ?? Array.Empty<TwoFactorPushAction>();
            butDuoPush.Visible = supported.Contains(TwoFactorPushAction.DuoPush);
            butDuoSMS.Visible = supported.Contains(TwoFactorPushAction.DuoTextMessage);
            butDuoVoiceCall.Visible = supported.Contains(TwoFactorPushAction.DuoVoiceCall);
            butSMS.Visible = supported.Contains(TwoFactorPushAction.TextMessage);
            butKeeperDNA.Visible = supported.Contains(TwoFactorPushAction.KeeperDna);
            butEmail.Visible = supported.Contains(TwoFactorPushAction.Email);
            butSecurityKey.Visible = supported.Contains(TwoFactorPushAction.SecurityKey);

            var showCode = ChannelInfo is ITwoFactorAppCodeInfo && supported.Length == 0;
            lblCode.Visible = txtCode.Visible = showCode;
            lblInvalidCode.Visible = showCode && invalidCode;
            lblDuration.Visible = cbDuration.Visible = ChannelInfo is ITwoFactorDurationInfo;
        }
    }
}
