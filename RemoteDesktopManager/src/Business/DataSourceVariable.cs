/*
 * Holds one named variable of a data source. The name is written as an XML attribute. An empty
 * description or value matches the declared default, though a new instance starts with both null.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataSourceVariable
    {
        public DataSourceVariable() { }

        public DataSourceVariable(string name, string description, string value)
        {
            this.Name = name;
            this.Description = description;
            this.Value = value;
        }

        [System.ComponentModel.DefaultValue("")]
        public string Description { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public string Name { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Value { get; set; }
    }
}
