/*
 * The serializable name, visible index and width of one tree-list column, with unknown XML
 * elements kept.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    [System.Xml.Serialization.XmlSerializerAssembly("Core.XmlSerializers")]
    [Serializable]
    public class TreeListColumnInfo
    {
        /// <summary>
        /// XmlSerializer needs this constructor. Name stays null until it is set.
        /// </summary>
        public TreeListColumnInfo()
        {
        }

        public TreeListColumnInfo(string name, int visibleIndex, int width)
        {
            Name = name;
            VisibleIndex = visibleIndex;
            Width = width;
        }

        public string Name { get; set; }

        [System.Xml.Serialization.XmlAnyElement]
        public System.Xml.XmlElement[] UnknownProperties { get; set; }

        /// <summary>
        /// VisibleIndex and Width have no DefaultValue, so both are always written to XML, even
        /// when they are zero.
        /// </summary>
        public int VisibleIndex { get; set; }

        public int Width { get; set; }
    }
}
