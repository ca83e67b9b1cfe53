/*
 * A single-method contract for saving modified search item parameters.
 */
namespace Client
{
	public interface IAdvancedSearch
	{
		void SaveSearchItemParametersModified();
	}
}
