/*
 * Describes a display: its bounds, working area, caption height and whether it is primary.
 */
namespace Core
{
    public interface IScreen
    {
        double CaptionHeight { get; }
        IRectangle Bounds { get; }
        bool Primary { get; }
        IRectangle WorkingArea { get; }
    }
}
