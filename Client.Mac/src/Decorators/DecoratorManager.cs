/*
 * Keeps one shared instance of each of six control decorator types, built once by static field
 * initializers and handed out through read-only static properties, so every caller gets the same
 * object. A separate list backs the Decorators property, and the static constructor puts only the
 * toolbar decorator into it.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Decorators
{
    public static class DecoratorManager
    {
        private static readonly List<BaseControlDecorator> s_decorators = new List<BaseControlDecorator>();
        private static readonly FilterControlDecorator s_filterControlDecorator = new FilterControlDecorator();
        private static readonly MainMenuControlDecorator s_mainMenuControlDecorator = new MainMenuControlDecorator();
        private static readonly RibbonControlDecorator s_ribbonControlDecorator = new RibbonControlDecorator();
        private static readonly StatusBarControlDecorator s_statusBarControlDecorator = new StatusBarControlDecorator();
        private static readonly ToolbarControlDecorator s_toolbarControlDecorator = new ToolbarControlDecorator();
        private static readonly NavBarControlDecorator s_navigationViewControlDecorator = new NavBarControlDecorator();

        /// <summary>
        /// Static field initializers run before this body, so the toolbar decorator already exists
        /// when it is added.
        /// </summary>
        static DecoratorManager()
        {
            s_decorators.Add(s_toolbarControlDecorator);
        }

        /// <summary>
        /// ToArray builds a new array on each read, so changes to the returned array never reach
        /// the internal list.
        /// </summary>
        public static BaseControlDecorator[] Decorators => s_decorators.ToArray();
        public static FilterControlDecorator FilterControlDecorator => s_filterControlDecorator;
        public static MainMenuControlDecorator MainMenuControlDecorator => s_mainMenuControlDecorator;
        public static NavBarControlDecorator NavBarControlDecorator => s_navigationViewControlDecorator;
        public static RibbonControlDecorator RibbonControlDecorator => s_ribbonControlDecorator;
        public static StatusBarControlDecorator StatusBarControlDecorator => s_statusBarControlDecorator;
        public static ToolbarControlDecorator ToolbarControlDecorator => s_toolbarControlDecorator;
    }
}
