namespace Core
{
    /// <summary>
    /// A screen rectangle in device-independent units.
    /// </summary>
    public interface IRectangle
    {
        double Bottom { get; }
        double Height { get; }
        double Left { get; }
        double Right { get; }
        double Top { get; }
        double Width { get; }
        double X { get; }
        double Y { get; }
    }
}
