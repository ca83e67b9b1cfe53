/*
 * Contract for a macOS advanced search form that can be closed, refreshed and disposed.
 */
using System;
using Client;

namespace Daldevel.RemoteDesktopManager.Forms
{
	public interface IAdvancedSearchForm : IFormMac, IDisposable
	{
		void Close();

		void RefreshData();
	}
}
