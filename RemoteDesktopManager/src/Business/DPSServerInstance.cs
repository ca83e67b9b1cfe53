/*
 * Server-instance class that adds no members to DPSServerInstanceBase; its constructor only calls
 * the base constructor.
 */
using System.Security.Cryptography;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class DPSServerInstance: DPSServerInstanceBase
	{
		public DPSServerInstance() : base()
		{

		}

	}
}
