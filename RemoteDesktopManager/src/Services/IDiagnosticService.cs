/*
 * Declares a duplicate-group analysis returning connections and a diagnostic report returned as a
 * string.
 */
using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IDiagnosticService : IService
	{
		IEnumerable<Connection> AnalyseDuplicateGroups();
		string CreateDiagnosticReport();
	}
}
