/*
 * Manages one lazily created filter-prompt controller. ShowFilterPrompt copies
 * FilterManager.Filter into it. It then defers to the main window's search bar, reloads an
 * existing prompt, or, when forced, refocuses an on-screen prompt or presents it as a sheet.
 */
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using UIKit;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Enums;

namespace Daldevel.RemoteDesktopManager
{
    public static class FilterPromptHelper
	{
        /// <summary>
        /// Reading this property creates the controller, so the checks below test _FrmFilterPrompt
        /// directly when creation must be avoided.
        /// </summary>
        public static Client.ConnectionFilterPromptViewController FrmFilterPrompt { get { if (_FrmFilterPrompt == null) { _FrmFilterPrompt = new Client.ConnectionFilterPromptViewController(); } return _FrmFilterPrompt; }  }
		public static bool FrmFilterPromptCreated { get { return _FrmFilterPrompt != null; } }

		static Client.ConnectionFilterPromptViewController _FrmFilterPrompt = null;
		
		
		public static void ShowFilterPrompt(bool forceShow)
		{
            if (!forceShow)
            {
                var filterLocation = Kernel.OptionService.Options.FilterLocation;
                // When the call is not forced, the location is the top bar and no prompt is on
                // screen, the main search is shown instead and nothing else changes.
                if (filterLocation == FilterLocation.TopBar && (_FrmFilterPrompt == null || FrmFilterPrompt.View == null || FrmFilterPrompt.View.InWindow() == false))
                {
                    UIManager.FrmMain.ShowSearch(false);
                    return;
                }
            }

			// Unforced calls update the filter only in a prompt that already exists.
			if ((forceShow || _FrmFilterPrompt != null) && FrmFilterPrompt.Filter != FilterManager.Filter)
			{
				FrmFilterPrompt.Filter = FilterManager.Filter;                
			}

            if (!forceShow)
            {
                if (_FrmFilterPrompt == null)
                {
                    return;
                }
				FrmFilterPrompt.LoadData();
            }
            else
            {
                // If the prompt is already on screen, it is reloaded and focused rather than run
                // as a second sheet.
                if (FrmFilterPrompt.View.InWindow())
                {
					FrmFilterPrompt.LoadData();
                    FrmFilterPrompt.FocusFilter();
                    return;
                }

                DialogHelper.RunSheetForController(FrmFilterPrompt);
            }
        }
    }
}
