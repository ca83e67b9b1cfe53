/*
 * Contract for a tab-hosting form that can split its tab view. Both overloads split vertically by
 * default.
 */
namespace Daldevel.RemoteDesktopManager.Forms
{
	public interface ISplitableForm: Client.ITabHost, IForm
	{
		SplitableTabContainerViewController SplitableTabContainer { get; }

		void SplitTabView(EmbeddedContainerViewController embeddedView, bool vertically = true);
		void SplitTabView(bool vertically = true);
	}
}
