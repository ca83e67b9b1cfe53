using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// No two-factor method: the choice the configuration windows list for a data source and look up as the method of
    /// one that has none. There is nothing to configure.
    /// </summary>
    public class NoneTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        public NoneTwoFactorDescriptor()
        {
            this.Name = LocalizationManager.GetEnumText(TwoFactorAuthenticationType.None);
            this.AuthenticationType = TwoFactorAuthenticationType.None;
        }

        public override bool SupportDataSourceMode => true;

        public override bool Configure(TwoFactorInfo info)
        {
            return true;
        }
    }
}
