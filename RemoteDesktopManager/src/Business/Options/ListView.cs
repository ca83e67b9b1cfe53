/*
 * Stores the column layout of a list view for XML serialization, each column with its name, width
 * and visibility. Elements the serializer does not recognize are captured in UnknownProperties so
 * they are written back out.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    public class GridColumnInfo
    {
        public GridColumnInfo()
        {

        }

        public GridColumnInfo(string name, int width, bool visible)
        {
            this.Name = name;
            this.Visible = visible;
            this.Width = width;
        }

        public string Name
        { get; set; }

        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }

        public bool Visible
        { get; set; }

        public int Width
        { get; set; }
    }

    [Serializable()]
    public class ListViewInfo
    {
        private GridColumnInfo[] infos = Array.Empty<GridColumnInfo>();

        public GridColumnInfo[] Infos
        {
            get { return infos; }
            set
            {
                infos = value;
                // Entries that are null or have an empty name are dropped on assignment, so each
                // stored column has a name. ShouldSerializeInfos then keeps an empty set from
                // being written.
                if (!infos.IsNullOrEmpty())
                {
                    //Remove invalid and null columns
                    infos = infos.Where(i => !string.IsNullOrEmpty(i?.Name)).ToArray();
                }
            }
        }

        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }

        public bool IsEmpty()
        {
            return infos.IsNullOrEmpty();
        }

        public bool ShouldSerializeInfos()
        {
            return !infos.IsNullOrEmpty();
        }
    }
}
