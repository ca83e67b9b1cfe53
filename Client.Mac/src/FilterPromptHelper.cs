/*
 * Keeps a single lazily created filter prompt controller and decides, on each request, whether to
 * refresh it, focus it, open it as a sheet, or fall back to the main window's search. The
 * FrmFilterPrompt getter creates the controller on first read, while FrmFilterPromptCreated and
 * the private field let code check for it without creating it. ShowFilterPrompt copies
 * FilterManager.Filter into the prompt before its data is reloaded.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    public static class FilterPromptHelper
    {
        private static ConnectionFilterPromptViewController _frmFilterPrompt;
        
        public static ConnectionFilterPromptViewController FrmFilterPrompt
        {
            get
            {
                if (_frmFilterPrompt == null)
                {
                    _frmFilterPrompt = new ConnectionFilterPromptViewController();
                }

                return _frmFilterPrompt;
            }
        }

        public static bool FrmFilterPromptCreated
        {
            get
            {
                return _frmFilterPrompt != null;
            }
        }
        
        public static void ShowFilterPrompt(bool forceShow)
		{
			if (!forceShow)
			{
				if (Kernel.OptionService.Options.FilterLocation != FilterLocation.Prompt)
				{
					// The field is tested first so that the getter does not create a controller
					// just to inspect its view; if the prompt is not the configured location and
					// is not shown in a window, the main form's search is used instead.
					if (_frmFilterPrompt == null || FrmFilterPrompt.View == null || !FrmFilterPrompt.View.InWindow())
                    {
	                    UIManager.FrmMain.ShowSearch(false);
                        return;
                    }
				}
			}

            // A prompt that was never created is created only when forced; the filter is assigned
            // only when it differs from the current one.
            if ((forceShow || _frmFilterPrompt != null) && FrmFilterPrompt.Filter != FilterManager.Filter)
            {
                FrmFilterPrompt.Filter = FilterManager.Filter;
            }

			if (!forceShow)
            {
                // An unforced call never creates the controller; it only reloads one that already
                // exists.
                if (_frmFilterPrompt == null)
                {
                    return;
                }

                FrmFilterPrompt.LoadData();
                return;
            }
            
            // When forced, a prompt already in a window is reloaded and focused rather than opened
            // a second time.
            if (FrmFilterPrompt.View.InWindow())
            {
                FrmFilterPrompt.LoadData();
                FrmFilterPrompt.FocusFilter();
            }
            else
            {
	            var dlgRes = DialogHelper.RunSheetForController(FrmFilterPrompt);
        	}
        }
    }
}
