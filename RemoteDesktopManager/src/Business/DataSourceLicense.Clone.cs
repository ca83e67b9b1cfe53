using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public partial class DataSourceLicense : ICloneable
    {
        /// <summary>
        /// A member-by-member copy, which the licence dialog edits so that cancelling leaves the listed licence as it was.
        /// </summary>
        public object Clone() => this.MemberwiseClone();
    }
}
