/*
 * Wraps a PAM team folder view model for AppKit binding, exposing its name and a 16-pixel
 * repository image looked up by that name once, at construction.
 */
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
	public class PamFolderModel : NSObject
	{
		public PamFolderModel(PamTeamFolderViewModel pamTeamFolder)
		{
			PamTeamFolder = pamTeamFolder;
			Image = BusinessManager.ImageService.GetRepositoryImage(pamTeamFolder.Name, 16).ToNSImage();
		}

		public PamTeamFolderViewModel PamTeamFolder { get; }

		[Export("image")]
		public NSImage Image { get; }

		[Export("name")]
		public string Name => PamTeamFolder.Name;
	}
}
