/// <summary>
/// Caches one resource, keyed by the reference identity of the render data it was built from. When
/// Allocate gets that same reference again, it returns the cached frame. Otherwise it clears the
/// cache, creates a new frame, and releases the previous frame in a finally block, so the old frame
/// is freed even if creation throws and the cache is then left empty.
/// </summary>
internal abstract class FramePool<TRendererFrame, TRenderData>
{
    private TRendererFrame? _frame;
    private TRenderData? _arg;

    protected abstract TRendererFrame CreateResource(TRenderData renderData);
    protected abstract void ReleaseResource(TRendererFrame frame);

    public TRendererFrame Allocate(TRenderData renderData)
    {
        if (ReferenceEquals(renderData, _arg))
            return _frame!;

        var oldFrame = _frame;
        _frame = default;
        _arg = default;
        try
        {
            var newFrame = CreateResource(renderData);
            _frame = newFrame;
            _arg = renderData;
            return newFrame;
        }
        finally
        {
            if (oldFrame is not null)
                ReleaseResource(oldFrame);
        }
    }
}
