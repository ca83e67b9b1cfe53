using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TrpPlayerWindowController")]
	partial class TrpPlayerWindowController
	{
		[Outlet]
		AppKit.NSBox boxTerminalContainer { get; set; }

		[Outlet]
		AppKit.NSButton butStopPlay { get; set; }

		[Outlet]
		AppKit.NSView cvContent { get; set; }

		[Outlet]
		AppKit.NSSlider sliderVideoLength { get; set; }

		[Action("butSearchFile_Click:")]
		partial void butSearchFile_Click(Foundation.NSObject sender);

		[Action("butStopPlay_Click:")]
		partial void butStopPlay_Click(Foundation.NSObject sender);

		void ReleaseDesignerOutlets()
		{
			if (cvContent != null)
			{
				cvContent.Dispose();
				cvContent = null;
			}

			if (boxTerminalContainer != null)
			{
				boxTerminalContainer.Dispose();
				boxTerminalContainer = null;
			}

			if (butStopPlay != null)
			{
				butStopPlay.Dispose();
				butStopPlay = null;
			}

			if (sliderVideoLength != null)
			{
				sliderVideoLength.Dispose();
				sliderVideoLength = null;
			}
		}
	}
}
