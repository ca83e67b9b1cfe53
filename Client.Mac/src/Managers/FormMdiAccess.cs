using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The tabs of a main or undocked window under the names the shared code uses for them: the
	/// tab views of the window's split tab container, the selected tab of its focused container,
	/// and the selection of a tab.
	/// </summary>
	public static class FormMdiAccess
	{
		extension(IForm form)
		{
			public NSViewController[] MdiChildren => (form as ISplitableForm)?.SplitableTabContainer?.TabViews.ToArray() ?? [];

			public NSViewController ActiveMdiChild => (form as ISplitableForm)?.SplitableTabContainer?.ActiveTabContainer?.ActiveTabView;

			public void ActivateMdiChild(NSViewController child) => (form as ISplitableForm)?.SplitableTabContainer?.SelectTab(child);
		}
	}
}
