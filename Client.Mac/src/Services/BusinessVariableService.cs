/*
 * Gives the business layer variable expansion and ad-hoc or URI formatting by passing each call
 * unchanged to the static VariableManager and returning its string, with no state of its own.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Services
{
	class BusinessVariableService : IBusinessVariableService
	{
		public BusinessVariableService()
		{
		}
	
		public string ExpandVariables(string value)
		{
			return VariableManager.ExpandVariables(value);
		}

		public string FormatAddhoc(string str, bool isUri, Connection connection)
		{
			return VariableManager.FormatAddhoc(str, isUri, connection);
		}

		public string FormatUri(string str, Connection connection)
		{
			return VariableManager.FormatUri(str, connection);
		}
	}
}
