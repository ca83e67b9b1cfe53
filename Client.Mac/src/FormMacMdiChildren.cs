using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// IFormMac.MdiChildren: the tabs of the window controller behind a macOS form (ToForm).
	/// </summary>
	internal static class FormMacMdiChildren
	{
		extension(IFormMac form)
		{
			public IEnumerable<IForm> MdiChildren => form.ToForm()?.MdiChildren ?? Enumerable.Empty<IForm>();
		}
	}
}
