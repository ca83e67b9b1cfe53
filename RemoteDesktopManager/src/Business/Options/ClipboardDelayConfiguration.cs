/*
 * A clipboard rule that adds a delay in milliseconds, 100 by default, on top of the inherited
 * process matching. The second constructor presets the name and description.
 */
namespace Daldevel.RemoteDesktopManager.Business.Options
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlSerializerAssembly("Core.XmlSerializers")]
    [Serializable]
    public class ClipboardDelayConfiguration : ClipboardConfigurationBase
    {
        [DefaultValue(100)]
        public int DelayInMilliseconds { get; set; } = 100;

        public ClipboardDelayConfiguration()
        {
        }

        public ClipboardDelayConfiguration(string processName, string description)
        {
            this.ProcessName = processName;
            this.Description = description;
        }


        /// <summary>
        /// XmlIgnore keeps this flag out of the saved XML, so it is false after every load.
        /// </summary>
        [XmlIgnore]
        public bool ShouldSerialize { get; set; }
    }
}
