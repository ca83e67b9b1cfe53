/*
 * Lets a view report its preferred size as a CGSize.
 */
using CoreGraphics;

namespace Client
{
    public interface IFittedView
    {
        CGSize PreferredSize { get; }
    }
}
