/*
 * Describes one connection log entry in a form XmlSerializer can write: its type, start and end
 * times, open and close modes, texts and ids. The constructor that takes a log type sets the ids
 * and texts to empty strings. These match their DefaultValue attributes, so the serializer leaves
 * them out while they stay unchanged. Comment and ConnectionUsername stay null. The Connection
 * itself is not stored: it is looked up by ConnectionID each time it is read.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class OfflineData
    {
        /// <summary>
        /// Leaves every string null; XmlSerializer uses this constructor when reading.
        /// </summary>
        public OfflineData()
        {
        }

        public OfflineData(LogConnectionInfoType LogType)
        {
            this.LogType = LogType;
            this.ConnectionID = String.Empty;
            this.DataSourceID = String.Empty;
            this.RepositoryID = String.Empty;
            this.Message = String.Empty;
            this.Notes = String.Empty;
            this.Prompt = String.Empty;
            this.ClosePrompt = String.Empty;
            this.ResultID = String.Empty;
        }

        /// <summary>
        /// A property whose value equals its DefaultValue is left out of the XML.
        /// </summary>
        [DefaultValue(null)]
        public int? ActiveTime { get; set; }
        [DefaultValue(LogConnectionClosedMode.Default)]
        public LogConnectionClosedMode CloseMode { get; set; }
        [DefaultValue("")]
        public string ClosePrompt { get; set; }
        [DefaultValue("")]
        public string Comment { get; set; }
        /// <summary>
        /// This is get-only, so it is not serialized. It is looked up again on every read and is
        /// null when no data source engine is current.
        /// </summary>
        public Connection Connection { get { return Managers.EngineCurrencyManager.DataSourceEngine?.FindConnection(ConnectionID); } }
        [DefaultValue("")]
        public string ConnectionID { get; set; }
        [DefaultValue("")]
        public string ConnectionUsername { get; set; }
        [DefaultValue(null)]
        public int? ProcessExitCode { get; set; }
        [DefaultValue("")]
        public string DataSourceID { get; set; }
        [DefaultValue("")]
        public string RepositoryID { get; set; }
        [DefaultValue(null)]
        public DateTime? EndDateTime { get; set; }
        [DefaultValue(null)]
        public DateTime? EndDateTimeUtc { get; set; }
        [DefaultValue(false)]
        public bool IsEmbedded { get; set; }
        /// <summary>
        /// There is no DefaultValue, so the log type is always written.
        /// </summary>
        public LogConnectionInfoType LogType { get; set; }
        [DefaultValue("")]
        public string Message { get; set; }
        [DefaultValue("")]
        public string Notes { get; set; }
        [DefaultValue(OpenConnectionMode.Default)]
        public OpenConnectionMode OpenConnectionMode { get; set; }
        [DefaultValue("")]
        public string Prompt { get; set; }
        [DefaultValue("")]
        public string ResultID { get; set; }
        /// <summary>
        /// An empty or null ResultID gives null; any other text must be in a GUID format, or the
        /// Guid constructor throws FormatException.
        /// </summary>
        public Guid? ResultIDAsGuid { get { return string.IsNullOrEmpty(ResultID) ? null : (Guid?)new Guid(ResultID); } }
        public DateTime StartDateTime { get; set; }
        public DateTime StartDateTimeUtc { get; set; }
        [DefaultValue(false)]
        public bool SupportClose { get; set; }

        public bool HasComment()
        {
            return !string.IsNullOrEmpty(Comment);
        }

    }
}
