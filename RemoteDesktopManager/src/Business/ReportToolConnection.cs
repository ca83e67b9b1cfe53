/*
 * Describes a custom report tool: a script with its mode and link ID, five script parameters each
 * with a display label, a timeout, the tool type and an array of header strings. The constructor
 * fills the labels from UIResources and starts Headers as an empty array, so a fresh object never
 * holds a null Headers. HeadersSpecified follows XmlSerializer's Specified convention, so Headers
 * is written only when it has entries.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ReportToolConnection : BaseConnection
    {
        public ReportToolConnection()
        {
            Script = string.Empty;
            ScriptLinkID = string.Empty;
            ScriptMode = CustomReportScriptMode.PowerShell;
            ScriptParameter1 = string.Empty;
            ScriptParameter2 = string.Empty;
            ScriptParameter3 = string.Empty;
            ScriptParameter4 = string.Empty;
            ScriptParameter5 = string.Empty;
            Parameter1Label = UIResources.lblParameter1;
            Parameter2Label = UIResources.lblParameter2;
            Parameter3Label = UIResources.lblParameter3;
            Parameter4Label = UIResources.lblParameter4;
            Parameter5Label = UIResources.lblParameter5;
            Timeout = 0;
            Headers = new string[0];
        }

        /// <summary>
        /// Carries no DefaultValue; whether it is written is decided by HeadersSpecified.
        /// </summary>
        public string[] Headers { get; set; }

        [DefaultValue("Parameter1")]
        public string Parameter1Label { get; set; }

        [DefaultValue("Parameter2")]
        public string Parameter2Label { get; set; }

        [DefaultValue("Parameter3")]
        public string Parameter3Label { get; set; }

        [DefaultValue("Parameter4")]
        public string Parameter4Label { get; set; }

        [DefaultValue("Parameter5")]
        public string Parameter5Label { get; set; }

        [DefaultValue(CustomReportToolType.ConnectionList)]
        public CustomReportToolType ReportToolType { get; set; }

        [DefaultValue("")]
        public string Script { get; set; }

        [DefaultValue("")]
        public string ScriptLinkID { get; set; }

        [DefaultValue(CustomReportScriptMode.PowerShell)]
        public CustomReportScriptMode ScriptMode { get; set; }

        [DefaultValue("")]
        public string ScriptParameter1 { get; set; }

        [DefaultValue("")]
        public string ScriptParameter2 { get; set; }

        [DefaultValue("")]
        public string ScriptParameter3 { get; set; }

        [DefaultValue("")]
        public string ScriptParameter4 { get; set; }

        [DefaultValue("")]
        public string ScriptParameter5 { get; set; }

        [DefaultValue(10000)]
        public int Timeout { get; set; }

        /// <summary>
        /// MemberwiseClone shares the Headers array between original and copy. Changing an element
        /// in place shows in both, while assigning a new array to one leaves the other alone.
        /// </summary>
        public ReportToolConnection ShallowCopy()
        {
            ReportToolConnection connection = (ReportToolConnection)this.MemberwiseClone();
            return connection;
        }

        /// <summary>
        /// Negates ArrayUtils.IsNullOrEmpty on Headers; HeadersSpecified relies on it to decide
        /// whether Headers is written.
        /// </summary>
        public bool isHeadersExist()
        {
            return !ArrayUtils.IsNullOrEmpty(Headers);
        }


        /// <summary>
        /// XmlSerializer treats a public bool named HeadersSpecified as the switch for writing
        /// Headers, and XmlIgnore keeps the switch itself out of the XML. The getter derives it
        /// from the array, and the empty setter discards whatever the serializer assigns on read. A
        /// document without a Headers element therefore leaves the constructor's empty array in
        /// place.
        /// </summary>
        [XmlIgnore]
        public bool HeadersSpecified
        {
            get
            {
                return isHeadersExist();
            }
            set
            {
                // Nothing to do
            }
        }
    }
}
