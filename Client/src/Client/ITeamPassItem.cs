/*
 * Lets an implementer carry a settable TeamPassManagement.TeamPassItem instance.
 */
namespace Client
{
	public interface ITeamPassItem
	{
		TeamPassManagement.TeamPassItem Item { get; set; }
	}
}
