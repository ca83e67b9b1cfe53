using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
#region DiagnosticService
	/// <summary>
	/// Service to access the instance of the diagnostic manager.
	/// </summary>
	public class DiagnosticService : IDiagnosticService
	{
		#region Constructor

		public DiagnosticService()
		{
		}
		#endregion

		#region IService Implementation

		public string ServiceName
		{
			get { return "DiagnosticService"; }
		}

		#endregion

		#region IDiagnosticService Implementation

		/// <summary>
		/// Analyses the duplicate groups. (The same credential in multiple connections)
		/// </summary>
		/// <returns>A collection of connection.</returns>
		public IEnumerable<Business.Connection> AnalyseDuplicateGroups()
		{
			return DiagnosticManager.AnalyseDuplicateGroups();
		}


		/// <summary>
		/// Creates the diagnostic report.
		/// </summary>
		public string CreateDiagnosticReport()
		{
			return DiagnosticManager.CreateDiagnosticReport();
		}
		#endregion
	}
#endregion
}
