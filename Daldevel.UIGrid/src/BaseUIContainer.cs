/*
 * Abstract contract for grid containers: embed a view under a parent between optional neighbour
 * views, and report a minimum size.
 */
using AppKit;
using CoreGraphics;

namespace Daldevel.UIGrid
{

    public abstract class BaseUIContainer
    {

        public abstract NSView EmbedUnder(NSView parentView, NSView topView = null, NSView bottomView = null);
        public abstract CGSize GetMinimumSize(bool excludeWidthPadding = false, bool includeHeightOfHidden = false);

    }

}
