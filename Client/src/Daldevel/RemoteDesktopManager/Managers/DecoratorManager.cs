/*
 * Lazily creates the main-menu or ribbon decorator and keeps at most one of them cached. Reading
 * either property clears the other's instance, so switching back builds a new one.
 */
using Avalonia.Controls;
using Client.Views.Controls.Decorators;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class DecoratorManager
{
    private static MainMenuControlDecorator? mainMenuControlDecorator = null;
    private static RibbonControlDecorator? ribbonControlDecorator = null;

    public static MainMenuControlDecorator MainMenuControlDecorator
    {
        get
        {
            if (mainMenuControlDecorator == null)
            {
                // Clearing the ribbon instance forces a later RibbonControlDecorator read to
                // construct a fresh one.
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
