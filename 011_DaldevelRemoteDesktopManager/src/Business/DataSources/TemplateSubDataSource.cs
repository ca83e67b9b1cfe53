using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	/// <summary>
	/// Adds nothing to GlobalSubDataSource yet; template support comes from subclasses.
	/// </summary>
	public class TemplateSubDataSource : GlobalSubDataSource
	{
		#region Constructor

		public TemplateSubDataSource()
		{
		}

		#endregion
	}
}
