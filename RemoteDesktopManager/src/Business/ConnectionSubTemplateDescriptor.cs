/*
 * Describes a connection sub-template by its ID, name, sub mode and deprecation flag. Apply copies
 * the sub mode onto a connection and does nothing when given null; because Apply is virtual, a
 * subclass can apply more.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	public class ConnectionSubTemplateDescriptor
	{
		public ConnectionSubTemplateDescriptor(string subTemplateId, string name, bool isDeprecated)
		{
			this.SubTemplateID = subTemplateId;
			this.Name = name;
			this.IsDeprecated = isDeprecated;
		}

		public ConnectionSubTemplateDescriptor(string subTemplateId, string name, int subMode, bool isDeprecated) : this(subTemplateId, name, isDeprecated)
		{
			this.SubMode = subMode;
		}

		public string Name { get; set; }

		public int SubMode { get; set; }

		public bool IsDeprecated { get; set; }

		public string SubTemplateID { get; set; }

		public virtual void Apply(Connection connection)
		{
			if (connection == null)
				return;

			connection.SubMode = this.SubMode;
		}
	}
}
