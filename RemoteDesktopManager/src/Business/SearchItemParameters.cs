/*
 * Saved definition of an advanced search: its name, description, export format, how conditions
 * combine, display options, and the Data array of conditions. It is persisted with XmlSerializer,
 * so members equal to their DefaultValue are omitted and unrecognised elements are kept in
 * UnknownProperties.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class SearchItemParameters
    {
        [DefaultValue("")]
        public string Description { get; set; } = string.Empty;

        [DefaultValue(ConnectionExportType.CSV)]
        public ConnectionExportType ExportType { get; set; }

        [DefaultValue(SearchItemLogicalOperator.And)]
        public SearchItemLogicalOperator ExpressionLogicalOperator { get; set; }

        [DefaultValue(false)]
        public bool HideDuplicates { get; set; }

        [DefaultValue(false)]
        public bool OverrideLogicalOperator { get; set; }

        [DefaultValue(false)]
        public bool ShowParentConnection { get; set; }

        [DefaultValue(false)]
        public bool ShowSubConnections { get; set; }

        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        [DefaultValue(SearchItemSubConnectionMode.AnyMatch)]
        public SearchItemSubConnectionMode SubConnectionMode { get; set; }

        [DefaultValue("")]
        public string UserCondition { get; set; } = string.Empty;
        /// <summary>
        /// Collects unmatched XML elements so that saving a loaded search writes them back out.
        /// </summary>
        [XmlAnyElement]
        public System.Xml.XmlElement[] UnknownProperties { get; set; }

        /// <summary>
        /// It starts as an empty array rather than null, so a new search enumerates zero
        /// conditions. With no DefaultValue attribute, it is always written.
        /// </summary>
        public SearchItemData[] Data { get; set; } = Array.Empty<SearchItemData>();
    }
}
