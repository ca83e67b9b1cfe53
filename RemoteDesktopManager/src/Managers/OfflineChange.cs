/*
 * Holds one entry's live and offline versions side by side, with an original XML text and the
 * repository it belongs to. LiveXml and OfflineXml build their XML on the first read and keep it.
 * OriginalXml reserializes its stored text once. All three go through GetXmlString, so they are
 * serialized the same way, in Offline mode.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class OfflineChange
    {
        public bool? Accept { get; set; }

		public ConnectionEngine Engine { get; set; }

        private Connection live = null;
        /// <summary>
        /// Stores value.Clone(true, true) rather than the object given; null is stored as is.
        /// </summary>
        public Connection Live
        {
            get { return live; }
            set
            {
                if (value == null)
                {
                    this.live = value;
                }
                else
                {
                    this.live = value.Clone(true, true);
                }
            }
        }

		private string liveXml;
        private string originalXml;
        private bool originalConverted = false;

		/// <summary>
		/// Built on the first read and kept after that. An empty result is recomputed on each read,
		/// and the Live setter does not clear the kept string.
		/// </summary>
		public string LiveXml
        {
            get {
                if (String.IsNullOrEmpty(this.liveXml))
                {
                    if (this.Live == null)
                    {
                        liveXml = String.Empty;
                    }
                    else
                    {
                        this.liveXml = OfflineChange.GetXmlString(this.Live);
                    }
                }

                return this.liveXml;
            }
        }

		public Connection Offline { get; set; }
        public BaseOfflineEngine OfflineEngine { get; set; }

		private string offlineXml;

		/// <summary>
		/// Works like LiveXml, but for Offline, which is stored without cloning.
		/// </summary>
		public string OfflineXml
        {
            get {
                if (String.IsNullOrEmpty(this.offlineXml))
                {
                    if (this.Offline == null)
                    {
                        this.offlineXml = String.Empty;
                    }
                    else
                    {
                        this.offlineXml = OfflineChange.GetXmlString(this.Offline);
                    }
                }

                return this.offlineXml;
            }
        }
		
		/// <summary>
		/// On the first read of a non-empty value, the stored text is loaded as a Connection and
		/// reserialized through GetXmlString. originalConverted limits that to once. A null or
		/// empty value is returned unchanged.
		/// </summary>
		public string OriginalXml
        {
            get {
                if (this.originalConverted)
                {
                    return this.originalXml;
                }
                else
                {
                    if (String.IsNullOrEmpty(this.originalXml))
                    {
                        return originalXml;
                    }
                    else
                    {
                        this.originalConverted = true;
                        var connection = SerializationManager.LoadObjectFromString<Connection>(this.originalXml, true);
                        this.originalXml = GetXmlString(connection);
                    }
                }

                return this.originalXml;
            }
            set
            {
                this.originalXml = value;
            }
        }
		
		/// <summary>
		/// Works on a clone, so the caller's connection keeps its SerializationMode. Null gives an
		/// empty string rather than XML.
		/// </summary>
		private static string GetXmlString(Connection connection)
        {
            if (connection == null)
            {
                return String.Empty;
            }

            connection = connection.Clone(true, true);
            connection.SerializationMode = SerializationMode.Offline;
            return OfflineChange.SerializeConnection(connection);
        }
		
		/// <summary>
		/// A None mode is switched to FullData for the save. The finally restores the previous mode
		/// even if serializing throws.
		/// </summary>
		private static string SerializeConnection(Connection connection)
        {
            var originalSerializatioForContext = connection.SerializationMode;
            try
            {
                if (connection.SerializationMode == SerializationMode.None)
                {
                    connection.SerializationMode = SerializationMode.FullData;
                }
                return SerializationManager.SaveObjectToString(connection);
            }
            finally
            {
                connection.SerializationMode = originalSerializatioForContext;
            }
        }

		public string RepositoryID { get; set; }
        public string RepositoryName { get; set; }
    }
}
