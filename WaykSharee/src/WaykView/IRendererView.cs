/*
 * A view that is set up with a memory buffer and dimensions, then told which regions were updated.
 */
namespace WaykView
{
    public interface IRendererView
    {
        IMemoryBuffer MemoryBuffer { get; }

        void Initialize(IMemoryBuffer memoryBuffer, int newWidth, int newHeight);

        void RegionUpdated(CoreGraphics.CGRect rect);
    }
}
