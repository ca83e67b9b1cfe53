using System.Xml.Serialization;

namespace Core.Importers
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
	public class Connections
	{
		private string blockCipherModeField;

		private string confVersionField;

		private string encryptionEngineField;

		private string exportField;

		private string kdfIterationsField;

		private string nameField;

		private Node[] nodeField;

		private string protectedField;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string BlockCipherMode
		{
			get
			{
				return this.blockCipherModeField;
			}
			set
			{
				this.blockCipherModeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string ConfVersion
		{
			get
			{
				return this.confVersionField;
			}
			set
			{
				this.confVersionField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string EncryptionEngine
		{
			get
			{
				return this.encryptionEngineField;
			}
			set
			{
				this.encryptionEngineField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Export
		{
			get
			{
				return this.exportField;
			}
			set
			{
				this.exportField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string KdfIterations
		{
			get
			{
				return this.kdfIterationsField;
			}
			set
			{
				this.kdfIterationsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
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
		
		[System.Xml.Serialization.XmlElementAttribute("Node")]
		public Node[] Node
		{
			get
			{
				return this.nodeField;
			}
			set
			{
				this.nodeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Protected
		{
			get
			{
				return this.protectedField;
			}
			set
			{
				this.protectedField = value;
			}
		}
	}
}
