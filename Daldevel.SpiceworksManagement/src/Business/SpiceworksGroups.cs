using System;
using System.Xml.Serialization;

namespace Daldevel.SpiceworksManagement.Business
{
	/// <summary>
	/// The group list of the Spiceworks API: a "records" element holding one "record" per group.
	/// </summary>
	[XmlRoot(ElementName = "records")]
	public class SpiceworksGroups
	{
		private SpiceworksGroup[] _groupList = Array.Empty<SpiceworksGroup>();

		/// <summary>
		/// Empty, not null, when the list holds no group: the serializer sets null then.
		/// </summary>
		[XmlElement("record")]
		public SpiceworksGroup[] SpiceworksGroupList
		{
			get { return _groupList; }
			set { _groupList = value ?? Array.Empty<SpiceworksGroup>(); }
		}
	}
}
