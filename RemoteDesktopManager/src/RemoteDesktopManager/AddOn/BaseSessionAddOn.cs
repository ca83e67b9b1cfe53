using System;
using System.Diagnostics;
using Daldevel.Drawing;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// Base of the session add-ons: an entry kind opened by an add-on, either as an external process or in an
    /// embedded frame. BaseSessionAddOn2 to 4 add what later add-on versions support.
    /// </summary>
    public abstract class BaseSessionAddOn : IAddOn
    {
        public abstract Guid AddOnID { get; }

        /// <summary>
        /// The version of this base's assembly; the later bases report the concrete add-on's assembly instead.
        /// </summary>
        public virtual string AddOnVersion => typeof(BaseSessionAddOn).Assembly.GetName().Version.ToString();

        public abstract Image LargeImage { get; }

        public abstract string Name { get; }

        public abstract Image SmallImage { get; }

        public abstract string SvgName { get; }

        public abstract Process ConnectExternal(string parameters);

        public abstract IEmbeddedSessionUserControl CreateEmbeddedFrame(string parameters);
    }
}
