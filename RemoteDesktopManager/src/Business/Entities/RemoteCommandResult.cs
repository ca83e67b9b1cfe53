/*
 * Records the outcome of one remote command: a text result, a status, the elapsed time and, on
 * failure, an error message, an exception type name and an HRESULT. The constructor sets every
 * member to the value in its DefaultValue attribute, so a result that was never filled in
 * serializes to an element with no children.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class RemoteCommandResult
    {
        public RemoteCommandResult()
        {
            Duration = TimeSpan.Zero;

            ErrorMessage = string.Empty;
            ExceptionHResult = 0;
            ExceptionType = string.Empty;

            Result = string.Empty;
            Status = RemoteCommandStatus.Unknown;
        }

        /// <summary>
        /// Excluded from XML; DurationTicks carries the same value as a tick count.
        /// </summary>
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
                // Non-positive tick counts are clamped to TimeSpan.Zero, so reading either 0 or -1
                // gives a zero duration.
                this.Duration = value > 0 ? TimeSpan.FromTicks(value) : TimeSpan.Zero;
            }
        }
        
        [DefaultValue("")]
        public string ErrorMessage
        {
            get; 
            set;        
        }
        
        [DefaultValue((int)0)]
        public int ExceptionHResult
        {
            get; 
            set;
        }
        
        [DefaultValue("")]
        public string ExceptionType
        {
            get;
            set;          
        }
        
        [DefaultValue("")]
        public string Result
        {
            get;
            set;
        }

        [DefaultValue(RemoteCommandStatus.Unknown)]
        public RemoteCommandStatus Status
        {
            get;
            set;
        }
    }
}
