/*
 * Holds the outcome of a group fetch: on success the group array with an empty Message, and on
 * failure a null array with a message and, from the two-argument constructor, XML text.
 */
using Daldevel.SpiceworksManagement.Business;

namespace Daldevel.SpiceworksManagement
{
	/// <summary>
	/// Spiceworks groups result.
	/// </summary>
	public class SpiceworksGroupsResult	
    {
		public SpiceworksGroupsResult(SpiceworksGroups spiceworksGroups)
		{
			// Reads the list directly, so a null argument throws NullReferenceException here.
			SpiceworksGroups = spiceworksGroups.SpiceworksGroupList;
			Message = string.Empty;
		}

		public SpiceworksGroupsResult(string message)
        {
			SpiceworksGroups = null;
			Message = message;
        }

		public SpiceworksGroupsResult(string message, string xml)
		{
			SpiceworksGroups = null;
			Message = message;
			Xml = xml;
		}

		public string Message { get; set; }
		public SpiceworksGroup[] SpiceworksGroups { get; set; }
		public string Xml { get; set; }
    }
}
