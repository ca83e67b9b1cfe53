/*
 * Describes one entry in the My Account settings list: category, type, display text, icon and an
 * optional excluded type.
 */
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class MyAccountSettingsDescriptor
    {
        public MyAccountSettingsCategory Category { get; set; }

        public string ExcludedTypeID { get; set; } = null;

        /// <summary>
        /// False only for the two session-only types; every other type is treated as
        /// enterprise-data-source-only.
        /// </summary>
        public bool IsEnterpriseDataSourceOnly => this.MyAccountSettingsType != MyAccountSettingsType.SessionOnlyMemory && this.MyAccountSettingsType != MyAccountSettingsType.SessionOnlySecureString;

        public MyAccountSettingsType MyAccountSettingsType { get; set; }

        public string SvgName { get; set; } = null;

        public string Text { get; set; }
    }
}
