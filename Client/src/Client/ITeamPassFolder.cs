/*
 * Lets an implementer carry a settable TeamPassManagement.TeamPassFolder instance.
 */
namespace Client
{
	public interface ITeamPassFolder
	{
		TeamPassManagement.TeamPassFolder Folder { get; set; }
	}
}
