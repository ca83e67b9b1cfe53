/*
 * Holds the box properties used to lay out and draw a block-like element: margin, border thickness
 * and brush, padding and corner radius. Create reads them for Block, TableCell and ListItem
 * elements and replaces any NaN side of the margin or padding with 0. Every other element gets one
 * shared instance with zero thicknesses. The Mirror methods swap the left and right sides in
 * place.
 */
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Media;

internal class RenderProperties
{
	private Thickness _margin;

	private Thickness _borderThickness;

	private Thickness _padding;

	private IBrush _borderBrush;

	private CornerRadius _cornerRadius;

	private static RenderProperties s_default;

	internal static RenderProperties Create(AvaloniaObject element)
	{
		object obj = element;
		// Other element types all get the same s_default object, so changing it through Margin,
		// Padding or the Mirror methods would change it for every one of them.
		if (!(obj is Block || obj is TableCell || obj is ListItem))
		{
			return s_default;
		}
		RenderProperties properties = new RenderProperties((RichTextElement)element);
		double lineHeight = TypefaceResolver.GetLineHeight(element);
		
        // Only a margin or padding with a NaN side is rebuilt; for example, a margin of (NaN, 4,
        // 8, NaN) becomes (0, 4, 8, 0).
        if(properties.HasUnsetMargin)
            ResolveMargin(properties, element, lineHeight);
        if(properties.HasUnsetPadding)
            ResolvePadding(properties, element, lineHeight);

		return properties;
	}

	internal void MirrorMargin()
	{
		Mirror(ref _margin);
	}

	internal void MirrorBorderAndPadding()
	{
		Mirror(ref _borderThickness);
		Mirror(ref _padding);
	}

	/// <summary>
	/// Swaps Left and Right and keeps Top and Bottom, so (1, 2, 3, 4) becomes (3, 2, 1, 4).
	/// </summary>
	private static void Mirror(ref Thickness thickness)
	{
		double left = thickness.Left;
		thickness = new Thickness(thickness.Right, thickness.Top, left, thickness.Bottom);
	}

	static RenderProperties()
	{
		s_default = new RenderProperties();
	}

	public RenderProperties()
	{
		_margin = default(Thickness);
		_borderThickness = default(Thickness);
		_padding = default(Thickness);
		_borderBrush = new SolidColorBrush();
	}

	private RenderProperties(RichTextElement rte)
	{
		// All five values are read through Block's properties, including for TableCell and
		// ListItem elements.
		_margin = rte.GetValue(Block.MarginProperty);
		_borderThickness = rte.GetValue(Block.BorderThicknessProperty);
		_padding = rte.GetValue(Block.PaddingProperty);
		_borderBrush = rte.GetValue(Block.BorderBrushProperty);
		_cornerRadius = rte.GetValue(Block.CornerRadiusProperty);
	}

	private static void ResolveMargin(RenderProperties properties, AvaloniaObject element, double lineHeight)
	{
		Thickness thickness = new Thickness(0.0);
		properties.Margin = new Thickness(double.IsNaN(properties.Margin.Left) ? thickness.Left : properties.Margin.Left, double.IsNaN(properties.Margin.Top) ? thickness.Top : properties.Margin.Top, double.IsNaN(properties.Margin.Right) ? thickness.Right : properties.Margin.Right, double.IsNaN(properties.Margin.Bottom) ? thickness.Bottom : properties.Margin.Bottom);
	}

	private static void ResolvePadding(RenderProperties properties, AvaloniaObject element, double lineHeight)
	{
		Thickness thickness = new Thickness(0.0);
		properties.Padding = new Thickness(double.IsNaN(properties.Padding.Left) ? thickness.Left : properties.Padding.Left, double.IsNaN(properties.Padding.Top) ? thickness.Top : properties.Padding.Top, double.IsNaN(properties.Padding.Right) ? thickness.Right : properties.Padding.Right, double.IsNaN(properties.Padding.Bottom) ? thickness.Bottom : properties.Padding.Bottom);
	}

	internal Thickness Margin
	{
		get
		{
			return _margin;
		}
		set
		{
			_margin = value;
		}
	}

	internal Thickness BorderThickness
	{
		get
		{
			return _borderThickness;
		}
		set
		{
			_borderThickness = value;
		}
	}

	internal Thickness Padding
	{
		get
		{
			return _padding;
		}
		set
		{
			_padding = value;
		}
	}

	internal IBrush BorderBrush => _borderBrush;

	internal CornerRadius CornerRadius => _cornerRadius;

	/// <summary>
	/// True when any of the four sides is NaN.
	/// </summary>
	private bool HasUnsetPadding
	{
		get
		{
			if (!double.IsNaN(_padding.Left) && !double.IsNaN(_padding.Right) && !double.IsNaN(_padding.Top))
			{
				return double.IsNaN(_padding.Bottom);
			}
			return true;
		}
	}

	private bool HasUnsetMargin
	{
		get
		{
			if (!double.IsNaN(_margin.Left) && !double.IsNaN(_margin.Right) && !double.IsNaN(_margin.Top))
			{
				return double.IsNaN(_margin.Bottom);
			}
			return true;
		}
	}
}
