using Avalonia.Platform;

/// <summary>
/// Adapts a GpuHandle to the BaseFarme frame type without adding any behaviour.
/// </summary>
internal class GpuHandleWrapper : BaseFarme
{
    public GpuHandleWrapper(GpuHandle pb) : base(pb)
    {
    }
}
