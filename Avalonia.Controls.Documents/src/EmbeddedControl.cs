/*
 * Sizes and draws the image of its RichImage owner. Measuring calls UpdateSource, which starts
 * resolving the owner's Source whenever that reference changes. A result that is already available
 * is applied at once; otherwise the result is awaited and then triggers a new measure and render.
 * The natural size comes from the decoded image, the source's intrinsic pixel size, or a
 * placeholder square. MeasureOverride fits that size to the owner's Width and Height and to the
 * available width, and until an image exists, Render draws an outline instead.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Media;

/// <summary>
/// Lightweight content-area control owned by a <see cref="RichImage"/>. Holds the
/// decoded <see cref="IImage"/>, paints it to fit the assigned size, and keeps its
/// natural size in sync with the decode. Not exposed as a public API.
/// </summary>
internal sealed class EmbeddedControl : Control
{
    private const double PlaceholderSize = 24;

    private static readonly Pen s_placeholderPen = new Pen(
        new SolidColorBrush(Color.FromArgb(96, 128, 128, 128)));

    private readonly RichImage _owner;

    private RichImageSource? _source;
    private IImage? _image;
    private bool _resolved;

    public EmbeddedControl(RichImage owner)
    {
        _owner = owner ?? throw new ArgumentNullException(nameof(owner));
    }

    internal void InvalidateLayout()
    {
        InvalidateMeasure();
        InvalidateVisual();
    }

    protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
        base.OnAttachedToLogicalTree(e);
        if (this.FindLogicalAncestorOfType<RichHyperlink>() != null)
            SetCurrentValue(Control.CursorProperty, new Cursor(StandardCursorType.Hand));
    }

    public override void Render(DrawingContext context)
    {
        RenderContent(context, new Rect(Bounds.Size));
    }

    internal void RenderContent(DrawingContext context, Rect dest)
    {
        if (dest.Width <= 0.0 || dest.Height <= 0.0)
            return;

        var image = _image;

        if (image != null)
        {
            context.DrawImage(image, new Rect(image.Size), dest);
        }
        else
        {
            // Deflating by half a pixel keeps the outline inside dest.
            context.DrawRectangle(null, s_placeholderPen, dest.Deflate(0.5));
        }
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        UpdateSource();

        var size = GetNaturalSize();
        // With no usable natural size, the control takes up no space.
        if (size.Width <= 0 || size.Height <= 0)
            return default;

        var ratio = size.Width / size.Height;

        var width = _owner.Width;
        var height = _owner.Height;

        // Missing dimensions follow the aspect ratio. For example, a 200x100 image whose owner has
        // Width 100 and no Height measures 100x50.
        if (double.IsNaN(width) && double.IsNaN(height))
        {
            width = size.Width;
            height = size.Height;
        }
        else if (double.IsNaN(height))
        {
            height = width / ratio;
        }
        else if (double.IsNaN(width))
        {
            width = height * ratio;
        }

        // When the result is wider than a finite available width, both sides shrink by the same
        // factor, so 100x50 in a width of 80 becomes 80x40.
        if (!double.IsInfinity(availableSize.Width) && width > availableSize.Width && width > 0)
        {
            var scale = availableSize.Width / width;
            width *= scale;
            height *= scale;
        }

        return new Size(width, height);
    }

    private void UpdateSource()
    {
        var source = _owner.Source;
        if (ReferenceEquals(source, _source))
            return;

        _image = null;
        _source = source;
        _resolved = false;

        if (source is null)
            return;

        // A task that has already completed, whether it succeeded, faulted or was cancelled, is
        // applied here, so the current measure sees the result.
        var task = source.ResolveAsync();
        if (task.IsCompleted)
        {
            ApplyResult(task);
            return;
        }

        AwaitResolveAsync(source, task);
    }

    private async void AwaitResolveAsync(RichImageSource source, Task<IImage?> task)
    {
        // Exceptions are swallowed here. ApplyResult then sees a status other than RanToCompletion
        // and stores no image.
        try
        {
            await task.ConfigureAwait(true);
        }
        catch
        {
        }

        // If the owner's source changed while this task was pending, the result is stale and is
        // dropped.
        if (!ReferenceEquals(source, _source))
            return;

        ApplyResult(task);
        InvalidateMeasure();
        InvalidateVisual();
    }

    private void ApplyResult(Task<IImage?> task)
    {
        _image = task.Status == TaskStatus.RanToCompletion ? task.Result : null;
        _resolved = true;
    }

    private Size GetNaturalSize()
    {
        if (_image != null)
            return _image.Size;

        var source = _source;
        if (source != null && source.TryGetIntrinsicPixelSize(out var w, out var h) && w > 0 && h > 0)
            return new Size(w, h);

        // A resolved source that has bytes but gave no image still reserves a 24x24 box, so the
        // outline is visible.
        if (_resolved && source != null && !source.EncodedBytes.IsEmpty)
            return new Size(PlaceholderSize, PlaceholderSize);

        return default;
    }

    /// <summary>
    /// Clears the cached source, so the next measure resolves again even when the owner's Source
    /// reference is unchanged.
    /// </summary>
    internal void Reset()
    {
        _image = null;
        _source = null;
        _resolved = false;
    }
}
