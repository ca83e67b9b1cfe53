using System;
using Daldevel.Drawing;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// Base of the VPN add-ons: a VPN kind an entry opens before its session. BaseVPNAddOn2 and 3 add credentials and
    /// the host.
    /// </summary>
    public abstract class BaseVPNAddOn : IAddOn
    {
        public abstract Guid AddOnID { get; }

        /// <summary>
        /// The version of this base's assembly; the later bases report the concrete add-on's assembly instead.
        /// </summary>
        public virtual string AddOnVersion => typeof(BaseVPNAddOn).Assembly.GetName().Version.ToString();

        public abstract Image LargeImage { get; }

        public abstract string Name { get; }

        public abstract Image SmallImage { get; }

        public abstract string SvgName { get; }
    }
}
