/*
 * Fixed float sizes for laying out the ribbon: the overall, tab and footer heights, button and
 * image sizes, and group margins and spacing.
 */
namespace Daldevel.RemoteDesktopManager
{
    public static class RibbonConsts
    {
        public const float BUTTON_NORMAL_HEIGHT = 60F;
        public const float BUTTON_NORMAL_IMAGE_DIMENSION = 28F;
        public const float BUTTON_NORMAL_WIDTH = 60F;
        public const float RIBBON_BUTTON_PADDING = 2F;
        public const float RIBBON_FOOTER_HEIGHT = 24F;
        public const float RIBBON_HEIGHT = 94F;
        public const float RIBBON_PAGE_GROUP_BUTTON_SPACING = 5F;
        public const float RIBBON_PAGE_GROUP_RIGHT_MARGIN = 6F;
        public const float RIBBON_PAGE_GROUP_SEPARATOR_WIDTH = 1F;
        public const float RIBBON_PAGE_GROUP_TOP_MARGIN = 5F;
        /// <summary>
        /// This is 94 − 24 = 70, written from literals, so changing RIBBON_HEIGHT or a 24 constant
        /// leaves it at 70.
        /// </summary>
        public const float RIBBON_PAGES_HEIGHT = 94F - 24F;
        public const float RIBBON_TABS_HEIGHT = 24F;
    }
}
