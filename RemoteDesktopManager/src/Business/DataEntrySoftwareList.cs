/*
 * Holds two string lists, Languages and Softwares, with no logic.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class DataEntrySoftwareList
	{
		public List<string> Languages { get; set; }
		public List<string> Softwares { get; set; }
	}
	
}
