/*
 * Lazily creates either a main-menu or a ribbon decorator and keeps at most one of them: creating
 * either one drops the other.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Controls.Decorators;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class DecoratorManager
{
    private static MainMenuControlDecorator mainMenuControlDecorator = null;
    private static RibbonControlDecorator ribbonControlDecorator = null;

    public static MainMenuControlDecorator MainMenuControlDecorator
    {
        get
        {
            // For example, reading RibbonControlDecorator after MainMenuControlDecorator clears
            // the menu decorator, so switching back builds a fresh instance rather than reusing
            // the earlier one.
            if (mainMenuControlDecorator == null)
            {
                ribbonControlDecorator = null;
                mainMenuControlDecorator = new MainMenuControlDecorator();
            }

            return mainMenuControlDecorator;
        }
    }

    public static RibbonControlDecorator RibbonControlDecorator
    {
        get
        {
            if (ribbonControlDecorator == null)
            {
                mainMenuControlDecorator = null;
                ribbonControlDecorator = new RibbonControlDecorator();
            }            

            return ribbonControlDecorator;
        }
    }
}
