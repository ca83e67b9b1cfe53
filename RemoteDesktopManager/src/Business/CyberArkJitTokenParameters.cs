/*
 * Optional target details for a CyberArk just-in-time token request; any property left at its
 * default is dropped from the serialized JSON.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkJitTokenParameters
    { 
        /// <summary>
        /// False is the default, so "elevatedPrivileges" is written only when it is true.
        /// </summary>
        [DefaultValue(false), JsonProperty(PropertyName = "elevatedPrivileges", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool ElevatedPrivileges { get; set; }
        [DefaultValue(""), JsonProperty(PropertyName = "logicalName", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string LogicalName { get; set; } = string.Empty;
        /// <summary>
        /// The strings start empty to match DefaultValue(""), which keeps unset targets out of the
        /// JSON; a null value would be written.
        /// </summary>
        [DefaultValue(""), JsonProperty(PropertyName = "targetAddress", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string TargetAddress { get; set; } = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "targetDomain", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string TargetDomain { get; set; } = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "targetUser", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string TargetUser { get; set; } = string.Empty;
    }
}
