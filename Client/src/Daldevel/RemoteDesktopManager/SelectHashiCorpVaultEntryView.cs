/*
 * Registers a BaseView subclass under an Objective-C name, with the handle and coder constructors
 * the runtime needs to create it.
 */
using Client;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectHashiCorpVaultEntryView")]
	public class SelectHashiCorpVaultEntryView : BaseView
	{
		public SelectHashiCorpVaultEntryView (NativeHandle handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SelectHashiCorpVaultEntryView (NSCoder coder) : base (coder)
		{
		}
	}
}
