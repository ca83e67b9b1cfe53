using Daldevel.Pam.Core;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A PAM account lifecycle policy: what happens at check-in, how often the account is checked (heartbeat),
    /// when its password is reset, which password template it uses and where a new password is propagated.
    /// </summary>
    public class AccountLifecyclePolicy
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public bool IsBuiltIn { get; set; }

        public bool IsDefault { get; set; }

        public PamCheckInActionInfo CheckInAction { get; set; } = new PamCheckInActionInfo();

        public PamHeartbeatInfo Heartbeat { get; set; } = new PamHeartbeatInfo();

        public PamPasswordResetInfo PasswordReset { get; set; } = new PamPasswordResetInfo();

        public PamPasswordTemplateInfo PasswordTemplate { get; set; } = new PamPasswordTemplateInfo();

        public PamPropagationInfo Propagation { get; set; } = new PamPropagationInfo();
    }
}
