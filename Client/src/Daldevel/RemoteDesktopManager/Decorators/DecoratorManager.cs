/*
 * Static registry that creates one instance of each control decorator when the type initializes
 * and exposes each through its own read-only property; only the toolbar decorator also joins the
 * list returned by Decorators.
 */
namespace Daldevel.RemoteDesktopManager.Decorators
{
    using System.Collections.Generic;
    using Foundation;

    public static class DecoratorManager
    {
        private static readonly List<BaseControlDecorator> decorators = new List<BaseControlDecorator>();

        static DecoratorManager()
        {
            // Property initializers run before this constructor body, so the toolbar instance
            // already exists here and the list never holds null.
            decorators.Add(ToolbarControlDecorator);
        }

        /// <summary>
        /// Returns a fresh array on each call, so callers cannot change the internal list.
        /// </summary>
        public static BaseControlDecorator[] Decorators => decorators.ToArray();
        public static FilterControlDecorator FilterControlDecorator { get; } = new FilterControlDecorator();
        public static MainMenuControlDecorator MainMenuControlDecorator { get; } = new MainMenuControlDecorator();
        public static NavBarControlDecorator NavBarControlDecorator { get; } = new NavBarControlDecorator();
        public static RibbonControlDecorator RibbonControlDecorator { get; } = new RibbonControlDecorator();
        public static StatusBarControlDecorator StatusBarControlDecorator { get; } = new StatusBarControlDecorator();
        public static ToolbarControlDecorator ToolbarControlDecorator { get; } = new ToolbarControlDecorator();
    }
}
