using System;

namespace Daldevel.SpiceworksManagement.Business
{
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "record")]
    public class SpiceworksGroup
    {
        private SpiceworksGroupBuiltIn builtInField;

        private SpiceworksGroupCounterConditions counterConditionsField;

        private SpiceworksGroupIcon iconField;

        private int idField;

        private SpiceworksGroupLiveUpdate liveUpdateField;

        private string nameField;

        [System.Xml.Serialization.XmlElementAttribute("built-in")]
        public SpiceworksGroupBuiltIn BuiltIn
        {
            get
            {
                return this.builtInField;
            }
            set
            {
                this.builtInField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("counter-conditions")]
        public SpiceworksGroupCounterConditions CounterConditions
        {
            get
            {
                return this.counterConditionsField;
            }
            set
            {
                this.counterConditionsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("icon")]
        public SpiceworksGroupIcon Icon
        {
            get
            {
                return this.iconField;
            }
            set
            {
                this.iconField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("id")]
        public int Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("live-update")]
        public SpiceworksGroupLiveUpdate LiveUpdate
        {
            get
            {
                return this.liveUpdateField;
            }
            set
            {
                this.liveUpdateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("name")]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public SpiceworksGroup Clone()
        {
            return this.MemberwiseClone() as SpiceworksGroup;
        }
    }
}
