/*
 * Adds nothing to GlobalSubDataSource beyond a parameterless constructor.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public class TemplateSubDataSource : GlobalSubDataSource
	{
		#region Constructor

		public TemplateSubDataSource()
		{
		}

		#endregion
	}
}
