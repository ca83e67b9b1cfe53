/*
 * Holds the outcome of a batch of remote commands, with the total elapsed time, in a shape
 * XmlSerializer can write and read. XmlSerializer does not write TimeSpan values usefully, so
 * Duration is excluded and mirrored by DurationTicks, which travels under the element name
 * Duration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class RemoteCommandBatchResult
    {
        public RemoteCommandBatchResult()
        {
            CommandNames = new List<string>();
            CommandResults = new List<RemoteCommandResult>();
            Duration = TimeSpan.Zero;
        }

        public List<string> CommandNames
        {
            get;
            set;
        }

        public List<RemoteCommandResult> CommandResults
        {
            get;
            set;
        }

        [XmlIgnore]
        public TimeSpan Duration
        {
            get;
            set;
        }

        [XmlElement("Duration")]
        [DefaultValue((long)0)]
        public long DurationTicks
        {
            get
            {
                return this.Duration.Ticks;
            }
            set
            {
                // Zero or negative tick counts become TimeSpan.Zero, so a value of -5 read from
                // XML yields a zero duration.
                this.Duration = value > 0 ? TimeSpan.FromTicks(value) : TimeSpan.Zero;
            }
        }

        #region ShouldSerialize

        /// <summary>
        /// Null or empty lists are omitted from the XML by these convention-named methods.
        /// </summary>
        public bool ShouldSerializeCommandNames()
        {
            return CommandNames != null && CommandNames.Count > 0;
        }

        public bool ShouldSerializeCommandResults()
        {
            return CommandResults != null && CommandResults.Count > 0;
        }

        #endregion
    }
}
