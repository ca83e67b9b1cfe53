/*
 * Serializable name, description and value entry with a protection flag. The constructor turns the
 * three strings from null into empty strings, which matches their DefaultValue("") attributes.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataEntryOtherValue
    {
        public DataEntryOtherValue()
        {
            this.Name = string.Empty;
            this.Description = string.Empty;
            this.Value = string.Empty;
        }

        [DefaultValue("")]
        public string Description { get; set; }

        /// <summary>
        /// The constructor leaves this unset; the bool default of false already matches the
        /// attribute.
        /// </summary>
        [DefaultValue(false)]
        public bool IsProtected { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        [DefaultValue("")]
        public string Value { get; set; }
    }
}
