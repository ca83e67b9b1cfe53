namespace Daldevel.SpiceworksManagement.Business
{
	/// <summary>
	/// The element types of a group record in the Spiceworks API's XML (see <see cref="SpiceworksGroup"/>).
	/// Nothing reads their content, so they hold no members.
	/// </summary>
	public class SpiceworksGroupBuiltIn { }
	public class SpiceworksGroupCounterConditions { }
	public class SpiceworksGroupIcon { }
	public class SpiceworksGroupLiveUpdate { }
}
