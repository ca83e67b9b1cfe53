using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// The descriptor of a VPN kind that an add-on provides: it carries the add-on, whose opener (the
    /// factory's OpenerForAddOnVPNTypeDescriptor) connects; the credentials live in the entry's VPN block.
    /// </summary>
    public class AddOnVPNTypeDescriptor : VPNTypeDescriptor
    {
        public AddOnVPNTypeDescriptor(string name, IAddOn addOn, string svgName) : base(name, svgName)
        {
            AddOn = addOn;
        }

        public IAddOn AddOn { get; }

        public override VPNApplication Application => VPNApplication.AddOn;

        public override void SetPassword(Connection connection, string password)
        {
            if (connection != null)
            {
                connection.VPN.Password = password;
            }
        }

        public override void SetUserName(Connection connection, string userName)
        {
            if (connection != null)
            {
                connection.VPN.UserName = userName;
            }
        }
    }
}
